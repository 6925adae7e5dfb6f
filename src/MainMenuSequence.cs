/*
 * Drives the title screen: on start it puts the player in cutscene mode and plays continue music
 * when the menu buttons are hidden and a save with a last location exists. StartTitleWalk releases
 * the player, and a coroutine waits for the first movement to play the screen-break effect and
 * switch music.
 */
using UnityEngine;
using System.Collections;

//mainly for playerwalk
public class MainMenuSequence : MonoBehaviour
{
	public SECTR_AudioCue m_loopMusic;
	public SECTR_AudioCue m_loopContinueMusic;
	public SECTR_AudioCue m_breakSound;
	public SECTR_AudioCue m_loopBreak;

	public GameObject m_screenBreak;

	void Start()
	{
		WorldManager.s_PlayerBody.m_InCutscene = true;

		bool newGameExists, lastLocExists;
		if( MenuButton.HiddenMenuButtons && SaveLoadManager.DoesValidSaveFileExist(out newGameExists, out lastLocExists) && lastLocExists == true)
		{
			SECTR_AudioSystem.PlayMusic(m_loopContinueMusic);
		}
		else
		{
			SECTR_AudioSystem.PlayMusic(m_loopMusic);
		}

		// Resets the global time scale to 1 so scaled time runs normally here.
		Time.timeScale = 1;
	}

	public void StopMusic()
	{
		SECTR_AudioSystem.StopMusic();
	}

	public void StartTitleWalk()
	{
		WorldManager.s_PlayerBody.m_InCutscene = false;
		TMCInputManager.InhibitInput(0.25f, false);
		WorldManager.m_PlayerCursorLocked = true;
		StartCoroutine("PlayerWalking");
	}

	IEnumerator PlayerWalking()
	{
		//Give it a moment to be sure.
		float timer = 0.1f;
		
		while(timer > 0f)
		{
			timer -= UtilityMethods.GetSafeDeltaRealTime();
			yield return null;
		}
		
		//need to trigger the game the moment the player moves
		Vector3 playerPos = WorldManager.s_PlayerBody.transform.position;
		// Compares against the position sampled after the 0.1 s delay; any change, however small,
		// counts as movement.
		while(WorldManager.s_PlayerBody.transform.position == playerPos)
		{
			yield return null;
		}

		FXManager.PlayEffect(WorldManager.s_PlayerObject, m_screenBreak);

		SECTR_AudioSystem.StopMusic( true );
		SECTR_AudioSystem.Play(m_breakSound, Vector3.zero, false);
		SECTR_AudioSystem.PlayMusic(m_loopBreak);
	}
}
