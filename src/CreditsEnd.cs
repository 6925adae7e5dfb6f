/*
 * Stops the music, then restarts the desktop ambient audio and re-enables the desktop buttons
 * through the global managers.
 */
using UnityEngine;

public class CreditsEnd : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	public void StopMusic()
	{
		GlobalManagers.GetInstance().m_VOManager.StopMusic();
		GlobalManagers.GetInstance().GetFinalShippingGame().StartDesktopAmbientAudio();
		GlobalManagers.GetInstance().GetFinalShippingGame().EnableDesktopButtons();
	}
}
