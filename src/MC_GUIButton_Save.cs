/*
 * Starts a save and leaves the options screen with a saved message, but only while options are
 * open.
 */
using UnityEngine;

public class MC_GUIButton_Save : MC_GUIButton
{
	public void InitializeSaveButton(string text, Transform inTransform, float size)
	{
		// put it in the game world
		base.Initialize(text, inTransform, ButtonContext.PlayerOwned, null, size);
		this.bShouldFlyUp = false;
	}
	
	public static GameObject SpawnSaveButton(string text, Transform inTransform)
	{
		GameObject newObject = new GameObject(text);
		newObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		newObject.transform.position = inTransform.position;
		newObject.transform.rotation = inTransform.rotation;
		MC_GUIButton_Save newButton = newObject.AddComponent<MC_GUIButton_Save>();
		
		newButton.InitializeSaveButton(text, inTransform, 0.1f);
		return newObject;
	}
	
	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		if (MindSpaceUIManager.bInOptions)
		{
			// No completion callback is passed, so ExitOptions and the saved message follow right
			// after the save is started, without waiting on any callback.
			GlobalManagers.GetInstance().m_SaveLoadManager.InitiateSave(true, false, null);
			MindSpaceUIManager.ExitOptions(TMCStrings.GAMESAVED);
		}
	}
}
