using UnityEngine;

/// <summary>
/// Clears everything through MindSpaceUIManager.RemoveAll.
/// </summary>
public class MC_GUIButton_RemoveAll : MC_GUIButton
{
	public void InitializeCopyAllButton(string text, Transform inTransform)
	{
		base.Initialize(text, inTransform, MC_GUIButton.ButtonContext.PlayerOwned, null, MindSpaceUIManager.kCreatureButtonSize);
		this.bShouldFlyUp = false;
	}
	
	void Update()
	{
		if (IsHighlighted())
		{
			GlobalManagers globalMgrs = GlobalManagers.GetInstance();

			// By passing an empty string here, we should suppress the default extra-tooltips
			// since this is NOT a tray button (but an editable button that has a very similar function)
			globalMgrs.m_screenManager.SetStatusMsg(string.Empty, 0.25f, gameObject);
		}
	}
	
	public static MC_GUIButton_RemoveAll SpawnRemoveAllButton(string text, Transform inTransform)
	{
		GameObject newObject = new GameObject(text);
		newObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		newObject.transform.position = inTransform.position;
		newObject.transform.rotation = inTransform.rotation;
		MC_GUIButton_RemoveAll newButton = newObject.AddComponent<MC_GUIButton_RemoveAll>();
		
		newButton.InitializeCopyAllButton(text, inTransform);
		return newButton;
	}
	
	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		MindSpaceUIManager.RemoveAll();
	}
}
