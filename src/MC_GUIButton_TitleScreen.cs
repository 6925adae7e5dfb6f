/*
 * Button that leaves the current game for a menu scene. When
 * s_invitationFromOldProBackToWhereWeMet is set, a click loads "5-MenuScreenRedux" at once and
 * unlocks an achievement. Otherwise it opens a modal query, which offers a save first only when
 * manual saving is allowed. Every confirmed path then ends in DoEeeeet, which picks the scene by
 * whether the player has finished the game.
 */
using UnityEngine;

#region HELPERS

#endregion

public class MC_GUIButton_TitleScreen : MC_GUIButton
{
	#region REUSABLE
	
	/// <summary>
	/// Static, so one value is shared by every title button; while it is true, clicks skip both
	/// dialogues.
	/// </summary>
	public static bool s_invitationFromOldProBackToWhereWeMet = false;
	
	#endregion

	#region SPAWNER
	public void InitializeTitleButton( string text, Transform inTransform, float size  )
	{
		Initialize( text, inTransform, ButtonContext.PlayerOwned, null, size );
		// With bShouldFlyUp false, MC_GUIInput calls ButtonClicked directly instead of flying the
		// camera to this button.
		bShouldFlyUp = false;
	}
	
	public static GameObject SpawnTitleButton( string text, Transform inTransform  )
	{
		GameObject newObject = new GameObject(text);
		newObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		newObject.transform.position = inTransform.position;
		newObject.transform.rotation = inTransform.rotation;
		
		MC_GUIButton_TitleScreen newButton = newObject.AddComponent< MC_GUIButton_TitleScreen >();
		newButton.InitializeTitleButton( text, inTransform, 0.1f );
		return(newObject);
	}
	#endregion

	#region Standard Button Accessors

	override public void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		GlobalManagers managers = GlobalManagers.GetInstance();
		if( s_invitationFromOldProBackToWhereWeMet )
		{
			string returningText = UtilityMethods.GetLocalizedString("LeavingVoid");
			MindSpaceUIManager.ExitOptions( returningText );
			managers.LoadLevelWithPROgress( "5-MenuScreenRedux", true, false );
			
			managers.m_steamManager.UnlockAchievement( TMCAchievementEnum.TMC_ACHIEVEMENT_BACKTOWHEREWEMET );
		}
		else if( managers.m_SaveLoadManager.IsManualSaveAllowed() )
		{
			managers.m_screenManager.ShowModalDialogue( TMCStrings.QUERY_SAVE_BEFORE_EXIT, TMCModalDialogueScreen.Purpose.Query, ConfirmedSaveBeforeExit );
		}
		else
		{
			managers.m_screenManager.ShowModalDialogue( TMCStrings.CONFIRM_EXIT_WITHOUT_SAVE, TMCModalDialogueScreen.Purpose.Query, ConfirmedExitWithoutSave );
		}
	}
	
	
	private void ConfirmedSaveBeforeExit( TMCModalDialogueScreen finishedModalDialog, bool wasCanceled )
	{
		GlobalManagers managers = GlobalManagers.GetInstance();
		if( wasCanceled )
		{
			// Cancelling the save offer does not abort the exit; it falls through to the
			// exit-without-save query.
			managers.m_screenManager.ShowModalDialogue( TMCStrings.CONFIRM_EXIT_WITHOUT_SAVE, TMCModalDialogueScreen.Purpose.Query, ConfirmedExitWithoutSave );
		}
		else
		{
			MindSpaceUIManager.ExitOptions(); 
			// The scene load waits for the save's completion callback, so the level is not left
			// before the save reports done.
			managers.m_SaveLoadManager.InitiateSave( true, false, OnSaveComplete );
		}
	}
	
	private void OnSaveComplete()
	{
		DoEeeeet();
	}

	private void ConfirmedExitWithoutSave( TMCModalDialogueScreen finishedModalDialog, bool wasCanceled  )
	{
		// Cancel leaves the player where they are.
		if( false == wasCanceled )
		{
			DoEeeeet();
		}
	}

	private void DoEeeeet()
	{
		GlobalManagers managers = GlobalManagers.GetInstance();
		string returningText = UtilityMethods.GetLocalizedString("ReturningToTitle");
		MindSpaceUIManager.ExitOptions( returningText );
		
		if( WorldManager.s_playerInventory.m_playerHasFinishedGame )
		{
			managers.LoadLevelWithPROgress( "5-MenuScreenRedux", true, false );
		}
		else
		{
			managers.LoadLevelWithPROgress( "0-TitleScreen", true, false );
		}
	}
	
	#endregion
}
