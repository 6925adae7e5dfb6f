/*
 * Exits the application through a chain of modal dialogs. When manual saving is allowed, the
 * player is first asked to save. Declining leads to the exit-without-save confirmation, while
 * accepting leaves the options screen, starts a save and exits only from the save's completion
 * callback. When saving is not allowed, only the exit-without-save confirmation is shown.
 */
using UnityEngine;

public class MC_GUIButton_Quit : MC_GUIButton {

	public void InitializeQuitButton(string text, Transform inTransform, float size)
	{
		// put it in the game world
		base.Initialize(text, inTransform, ButtonContext.PlayerOwned, null, size);
		this.bShouldFlyUp = false;
	}
	
	public static GameObject SpawnQuitButton(string text, Transform inTransform)
	{
		GameObject newObject = new GameObject(text);
		newObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		newObject.transform.position = inTransform.position;
		newObject.transform.rotation = inTransform.rotation;
		MC_GUIButton_Quit newButton = newObject.AddComponent<MC_GUIButton_Quit>();
		
		newButton.InitializeQuitButton(text, inTransform, 0.1f);
		return newObject;
	}
	
	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		GlobalManagers globalMgrs = GlobalManagers.GetInstance();
		if (globalMgrs.m_SaveLoadManager.IsManualSaveAllowed())
		{
			globalMgrs.m_screenManager.ShowModalDialogue(TMCStrings.QUERY_SAVE_BEFORE_EXIT, 
			                                             TMCModalDialogueScreen.Purpose.Query, 
			                                             ConfirmedSaveBeforeExit);
		}
		else
		{
			globalMgrs.m_screenManager.ShowModalDialogue(TMCStrings.CONFIRM_EXIT_WITHOUT_SAVE, 
			                                             TMCModalDialogueScreen.Purpose.Query, 
			                                             ConfirmedExitWithoutSave);
		}
	}
	
	private void ConfirmedSaveBeforeExit(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled)
	{
		GlobalManagers globalMgrs = GlobalManagers.GetInstance();
		// Canceling the save query does not abort quitting: it falls through to the second
		// confirmation, and only canceling that one keeps the game running.
		if (wasCanceled)
		{
			globalMgrs.m_screenManager.ShowModalDialogue(TMCStrings.CONFIRM_EXIT_WITHOUT_SAVE, 
			                                             TMCModalDialogueScreen.Purpose.Query, 
			                                             ConfirmedExitWithoutSave);
		}
		else
		{
            // Options are exited before the save begins, and the application closes from
            // OnSaveComplete rather than here.
            MindSpaceUIManager.ExitOptions();
			globalMgrs.m_SaveLoadManager.InitiateSave(true, false, OnSaveComplete);
		}
	}
	
	private void OnSaveComplete()
	{
		UtilityMethods.ExitApplication();
	}
	
	private void ConfirmedExitWithoutSave(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled)
	{
		if (!wasCanceled)
		{
			UtilityMethods.ExitApplication();
		}
	}
}
