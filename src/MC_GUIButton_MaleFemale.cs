/*
 * Sets the female flag on a given BehaviorComPro to the fixed value chosen at spawn, then has it
 * rebuild its mind-space text.
 */
using UnityEngine;

public class MC_GUIButton_MaleFemale : MC_GUIButton
{
	bool m_setFemale;
	
	// cached player script of the creature being inspected
	BehaviorComPro m_proScript;
	
	public void InitializeMaleFemaleButton(string text, Transform inTransform, float size, BehaviorComPro proScript, bool setFemale)
	{
		// put it in the game world
		base.Initialize(text, inTransform, ButtonContext.PlayerOwned, null, size);
		this.m_proScript = proScript;
		this.m_setFemale = setFemale;
		this.bShouldFlyUp = false;
	}
	
	public static GameObject SpawnMaleFemaleButton(string text, Transform inTransform, BehaviorComPro proScript, bool setFemale)
	{
		GameObject newObject = new GameObject(text);
		newObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		newObject.transform.position = inTransform.position;
		newObject.transform.rotation = inTransform.rotation;
		MC_GUIButton_MaleFemale newButton = newObject.AddComponent<MC_GUIButton_MaleFemale>();
		
		newButton.InitializeMaleFemaleButton(text, inTransform, 0.1f, proScript, setFemale);
		
		return newObject;
	}
	
	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		// The stored flag is copied as is, so repeated clicks write the same value; a null script
		// passed at spawn throws here.
		if(this.m_setFemale)
		{
			m_proScript.m_femalePro = true;
		}
		else
		{
			m_proScript.m_femalePro = false;
		}
		
		// Rebuilding after the flag is set lets the text reflect the new value.
		m_proScript.BuildMindspaceText(false);
	}
}
