using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using Steamworks;

// The trigger script that shows the message to the user if they're trying to finish a build
public class DemoEndScript : MonoBehaviour
{
	public TMCNarrativeThread m_narrativeThread;
	public TMCNarrativeAction m_narrativeAction;
	public GameObject m_demoFadeOut;
	
	// Tracks whether the trigger has been fired, because the trigger can fire many times.
	static bool s_triggered = false;

	void Start ()
	{
		s_triggered = false;
	}

	// Called when player crosses the trigger
	void OnTriggerEnter(Collider other)
	{
		// If the script has executed than it doesn't need to execute again.
		if (!s_triggered)
		{
			// The object has the player tag, so it's the player
			if (other.tag == "Player")
			{
				// Only objects tagged "Player" trigger the outro.
				DoDemoOutro();
			}
		}
	}

	public void DoDemoOutro()
	{
		// If the script has executed than it doesn't need to execute again.
		if (s_triggered)
		{
			return;
		}

		// The fact that we're in this function at all means it's being executed
		s_triggered = true;

		// Saves first; the cutscene, fade and narrative start only after the save completes.
		GlobalManagers.GetInstance().m_SaveLoadManager.InitiateSave(true, false, OnSaveCompletion);
	}
	
	void OnSaveCompletion()
	{
		// Puts the player in cutscene state for the rest of the demo; nothing here clears it.
		WorldManager.s_PlayerBody.m_InCutscene = true;
		FXManager.PlayEffect(WorldManager.s_PlayerBrain.gameObject, m_demoFadeOut);

		GlobalManagers.GetInstance().m_narrativeThreadManager.PlayNarrativeAction(m_narrativeThread, m_narrativeAction, null, null, DemoActionEnded);
	}

	void DemoActionEnded(TMCNarrativeAction endedAction)
	{
		// Print the message saying it's at the end of the demo and that it's time to buy the game
		// If Steam is initialized, offer the user the option to buy the game on Steam then either way bring the user back to the menu
		if (GlobalManagers.GetInstance().m_steamManager.IsSteamInitialized())
		{
			// The overlay store is used only when Steam is up and its overlay is on; otherwise a
			// query dialogue lets the player open the store page in a browser.
			if (SteamUtils.IsOverlayEnabled())
				GlobalManagers.GetInstance().m_screenManager.ShowModalDialogue(UtilityMethods.GetLocalizedString("DEMO_COMPLETE_STEAM"), TMCModalDialogueScreen.Purpose.Notification, OnDemoNotificationOverSteam);
			else
				GlobalManagers.GetInstance().m_screenManager.ShowModalDialogue(UtilityMethods.GetLocalizedString("DEMO_COMPLETE"), TMCModalDialogueScreen.Purpose.Query, OnDemoNotificationOver);
		}
		// If Steam is not initialized, just give them the message and bring them to the menu
		else
		{
			GlobalManagers.GetInstance().m_screenManager.ShowModalDialogue(UtilityMethods.GetLocalizedString("DEMO_COMPLETE"), TMCModalDialogueScreen.Purpose.Query, OnDemoNotificationOver);
		}
	}

	void OnDemoNotificationOver(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled)
	{
		// Cancelling skips the store but still shows the thanks dialogue and exits.
		if (!wasCanceled)
		{
			// Open the store page
			Application.OpenURL("http://store.steampowered.com/app/323380/");
		}
		GlobalManagers.GetInstance().m_screenManager.ShowModalDialogue(UtilityMethods.GetLocalizedString("THANKS_TXT"), TMCModalDialogueScreen.Purpose.Notification, ExitDemo);
	}

	void OnDemoNotificationOverSteam(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled)
	{
		// Must match the store page app ID used in OnDemoNotificationOver.
		AppId_t appID = new AppId_t(323380);
		SteamFriends.ActivateGameOverlayToStore(appID, EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
		GlobalManagers.GetInstance().m_screenManager.ShowModalDialogue(UtilityMethods.GetLocalizedString("THANKS_TXT"), TMCModalDialogueScreen.Purpose.Notification, ExitDemo);
	}

	void ExitDemo(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled)
	{
		UtilityMethods.ExitApplication();
	}
}
