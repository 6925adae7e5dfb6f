/*
 * Shows the continue button only when menu buttons are in hidden mode and a valid save exists on
 * the menu path. Otherwise it deactivates itself, with debug-only notices when a save exists but
 * can't be continued. Clicking locks the cursor and hides every menu button and jittering graphic.
 * A coroutine then fades the screen and stops the music, and after one second of countdown it
 * loads the continue level.
 */
using System.Collections;
using UnityEngine;

public class ContinueButton : MenuButton {

	public string m_LevelLoad;
	public PostAnimationFX m_fadeScreen;
	public MainMenuSequence m_menuControl;

	void Start()
	{

		bool bValidSaveExists = false;
		bool bMenuPath = false;

		if( MenuButton.HiddenMenuButtons &&
			SaveLoadManager.DoesValidSaveFileExist( out bValidSaveExists, out bMenuPath ) &&
			bMenuPath )
		{
			this.gameObject.SetActive( true );
		}
		else
		{
			if( bValidSaveExists && DebugConsoleScript.IsDebuggingEnabled() )
			{
				if( bMenuPath )
				{
					GlobalManagers.GetInstance().m_screenManager.QueueInfo( "Incompatible save file detected. Sorry, Boss." );
				}
				else
				{
					GlobalManagers.GetInstance().m_screenManager.QueueInfo( "Save file detected, but map does not allow continue." );
				}
			}


			this.gameObject.SetActive( false );
		}
	}

	public override bool Clicked() 
	{

		Screen.lockCursor = true;

		WorldManager.m_PlayerCursorLocked = true;

		// Only renderers are disabled, not the objects, so this button stays active and the
		// FadeMenu coroutine it starts keeps running.
		MenuButton[] MenuButtons = FindObjectsOfType(typeof(MenuButton)) as MenuButton[];
		for(int i = 0; i < MenuButtons.Length; i++)
		{
			MenuButtons[i].renderer.enabled = false;
		}

		ButtonSpaz[] Graphics = FindObjectsOfType(typeof(ButtonSpaz)) as ButtonSpaz[];
		for(int i = 0; i < Graphics.Length; i++)
		{
			Graphics[i].renderer.enabled = false;
		}

		
		
		StartCoroutine("FadeMenu");
		
		return true;
	}

	IEnumerator FadeMenu()
	{
		float timer = 1.0f;

		FXManager.PlayScreenEffect( m_fadeScreen );

		m_menuControl.StopMusic();

		while( timer > 0.0f )
		{
			yield return null;
			timer -= UtilityMethods.GetSafeDeltaRealTime();
		}
		LoadGame();
	}

	void LoadGame()
	{
		Debug.Log("Load");

		GlobalManagers.GetInstance().LoadLevelWithPROgress("Utility-ContinueHoldingPen", true);
	}
}
