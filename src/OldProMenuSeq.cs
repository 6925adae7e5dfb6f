using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Menu intro: plays the Old Pro voice line on first view, a finish line after the demo, and
/// otherwise just delays menu input briefly.
/// </summary>
public class OldProMenuSeq : MonoBehaviour {
	
	public TMCNarrativeThread m_scriptedThread;
	public TMCNarrativeActionVO m_proVO;
	public SECTR_AudioCue m_DemoFinishAudio;
	public PromodeButton m_MenuButton;
	public GameObject m_ProButton;
	public Material m_proEyes;
	
	void Start () {

		m_ProButton.SetActive(false);
		
		

		if(!MenuButton.HiddenMenuButtons && !MenuButton.s_DemoFinished)
		{
		
			StartCoroutine("OldProMode");
		
		}
		
		else if(MenuButton.s_DemoFinished)
		{
			TMCVOManager.PlayAudioCue( m_DemoFinishAudio, transform, 0f, GlowAudio.OldPro, null, null );
		}
		
		else
		{
			StartCoroutine("InputDelay");
		}
		
		
	
	}
	
	/// <summary>
	/// Blocks menu input for one second of real time so a held press doesn't carry into the menu.
	/// </summary>
	IEnumerator InputDelay()
	{

		MenuInput.bTakingInput = false;
		
		float timer = 1f;
		while( timer > 0 )
		{
			timer -= UtilityMethods.GetSafeDeltaRealTime();	//do not pause the timer, because this needs to be synced with the vo
			yield return null;
		}
		
		MenuInput.bTakingInput = true;
	}

	
	IEnumerator OldProMode()
	{

		// get a unique reference to increment Old Pro's eye glow density
		Material proEyes = FXManager.ReplaceSharedMaterial( m_proEyes );

		NewGameButton.bNewGameAvailable = false;
		MenuInput.bTakingInput = false;
		// Waits 1.5 s of real time before the line; menu and new-game input stay off until all VO
		// ends.
		float timer = 1.5f;
		while( timer > 0 )
		{
			yield return null;
			timer -= UtilityMethods.GetSafeDeltaRealTime();	//do not pause the timer, because this needs to be synced with the vo
		}
		GlobalManagers.GetInstance().m_narrativeThreadManager.PlayNarrativeAction( m_scriptedThread, m_proVO, null, null, null );
		while( GlobalManagers.GetInstance().m_VOManager.IsAnyVOInProgress( true ) )
			yield return null;
		// Sets the eye copy made above to a fixed glow once the line has finished.
		proEyes.SetFloat("_Volume", 0.2f);
		m_ProButton.SetActive(true);
		
		NewGameButton.bNewGameAvailable = true;
		MenuInput.bTakingInput = true;
		MenuInput.s_instance.SetupNavigationMap();

	}
	
}
