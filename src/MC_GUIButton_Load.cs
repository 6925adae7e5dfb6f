/*
 * Asks the player to confirm leaving without saving. If they confirm while the options screen is
 * open, it exits options with a localized loading message and loads the Utility-ContinueHoldingPen
 * level.
 */
using UnityEngine;

public class MC_GUIButton_Load : MC_GUIButton
{
	public void InitializeLoadButton(string text, Transform inTransform, float size)
	{
		// put it in the game world
		base.Initialize(text, inTransform, ButtonContext.PlayerOwned, null, size);
		this.bShouldFlyUp = false;
	}
	
	public static GameObject SpawnLoadButton(string text, Transform inTransform)
	{
		GameObject newObject = new GameObject(text);
		newObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		newObject.transform.position = inTransform.position;
		newObject.transform.rotation = inTransform.rotation;
		MC_GUIButton_Load newButton = newObject.AddComponent<MC_GUIButton_Load>();
		
		newButton.InitializeLoadButton(text, inTransform, 0.1f);
		return newObject;
	}
	
	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		// The dialog calls back into ConfirmedLoad with whether it was canceled, so nothing loads
		// from this click alone.
		GlobalManagers.GetInstance().m_screenManager.ShowModalDialogue(TMCStrings.CONFIRM_EXIT_WITHOUT_SAVE, 
		                                                               TMCModalDialogueScreen.Purpose.Query, 
		                                                               ConfirmedLoad);
	}
	
	private void ConfirmedLoad(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled)
	{
		// A canceled dialog, or one answered while bInOptions is false, does nothing; both checks
		// must pass before the level load starts.
		if (!wasCanceled &&
		    MindSpaceUIManager.bInOptions)
		{
			string statusMsg = UtilityMethods.GetLocalizedString("LoadingSaveFile");
			MindSpaceUIManager.ExitOptions(statusMsg);
			
			GlobalManagers.GetInstance().LoadLevelWithPROgress("Utility-ContinueHoldingPen", true, false);
		}
	}
}
