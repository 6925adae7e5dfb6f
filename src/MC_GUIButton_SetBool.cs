/*
 * Lets a button write a fixed bool into any field reached by reflection. FieldReference<T> pairs
 * an owner object with a FieldInfo and reads or writes that field through its Value property. The
 * button builds one at initialization, and each click stores its preset value through it.
 */
using UnityEngine;

public class FieldReference<T>
{
	private object m_ownerObject;
	private System.Reflection.FieldInfo m_fieldInfo;
	
	public FieldReference(object ownerObject, System.Reflection.FieldInfo fieldInfo)
	{
		this.m_ownerObject = ownerObject;
		this.m_fieldInfo = fieldInfo;
	}

	public T Value
	{
		get 
		{ 
			// The cast throws if the field's value is not a T, and for a static field reflection
			// ignores the owner object.
			return (T)this.m_fieldInfo.GetValue(this.m_ownerObject); 
		}
		
		set 
		{ 
			this.m_fieldInfo.SetValue(this.m_ownerObject, value); 
		}
	}
}

public class MC_GUIButton_SetBool : MC_GUIButton
{
	private FieldReference<bool> m_fieldReference = null;
	private bool m_buttonValue = false;
	
	public void InitializeSetBoolButton(string text, Transform inTransform, float size, 
	                                    System.Reflection.FieldInfo boolVariable,
	                                    object fieldOwner,
										bool boolValue)
	{
		base.Initialize(text, inTransform, ButtonContext.PlayerOwned, null, size);
		this.m_fieldReference = new FieldReference<bool>(fieldOwner, boolVariable);
		this.m_buttonValue = boolValue;

		this.bShouldFlyUp = false;
	}
	
	public static GameObject SpawnSetBoolButton(string text, Transform inTransform, 
	                                            System.Reflection.FieldInfo boolField,
	                                            object fieldOwner,
	                                            bool buttonValue)
	{
		GameObject newObject = new GameObject(text);
		newObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		newObject.transform.position = inTransform.position;
		newObject.transform.rotation = inTransform.rotation;
		MC_GUIButton_SetBool newButton = newObject.AddComponent<MC_GUIButton_SetBool>();
		
		newButton.InitializeSetBoolButton(text, inTransform, 0.1f, boolField, fieldOwner, buttonValue);
		return newObject;
	}
	
	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		// Every click writes the same preset value, so the field is set, not toggled.
		this.m_fieldReference.Value = this.m_buttonValue;
	}
}
