/*
 * Runs a one-time animation sequence when the object named Player enters the trigger. The sequence
 * plays a speaking transition, then a speaking loop that holds until SpeechFinished is set, then a
 * death clip and an ending loop, and finally disables the blocker's collider. Player presence is
 * tracked separately, and it is cleared when the player body's collider is switched off. PauseAnim
 * and ResumeAnim freeze or restart the death and ending clips by setting their speed.
 */
using UnityEngine;
using System.Collections;

public class OpeningMotherSequence : MonoBehaviour 
{
	public Animation	MotherAnimation;
	public GameObject	Blocker;

	public bool			SpeechFinished;
	
	public bool			m_PlayerPresent;
	private bool		m_SequenceStarted;

	void OnTriggerEnter(Collider other)
	{
		if(other.name == "Player")
		{
			m_PlayerPresent = true;
			// The sequence can start only once; a later entry only updates m_PlayerPresent.
			if(!m_SequenceStarted)
			{
				StartCoroutine("RunSequence");
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if(other.name == "Player")
		{
			m_PlayerPresent = false;
		}
	}

	void Update()
	{
		// Check whether player body has been disabled to avoid getting stuck in a disabled state
		if ( m_PlayerPresent && WorldManager.s_PlayerBody.collider && !WorldManager.s_PlayerBody.collider.enabled)
		{
			OnTriggerExit( WorldManager.s_PlayerBody.collider );
		}
	}
	
	public void PauseAnim()
	{
		AnimationState	DeathAnim = MotherAnimation["Die"];
		AnimationState	EndLoop = MotherAnimation["EndingLoop"];
		DeathAnim.speed = 0;
		EndLoop.speed = 0;
	}
	
	public void ResumeAnim()
	{
		AnimationState	DeathAnim = MotherAnimation["Die"];
		AnimationState	EndLoop = MotherAnimation["EndingLoop"];
		DeathAnim.speed = 1;
		EndLoop.speed = 1;
	}
	
	IEnumerator RunSequence()
	{
		m_SequenceStarted = true;
		MotherAnimation.CrossFade("SpeakTransition", 0.25f);
		// Waits for the transition clip to finish, and keeps waiting while app execution is
		// paused.
		while(MotherAnimation.isPlaying || GlobalManagers.s_isAppExecutionPaused)
		{
			yield return null;
		}
		MotherAnimation.CrossFade("SpeakLoop", 0.1f);
		float timer = 2.0f;

		// Stays in the speaking loop until SpeechFinished becomes true.
		while(!SpeechFinished)
		{
			timer -= UtilityMethods.GetSafeDeltaScaledTime();
			yield return null;
		}

		MotherAnimation.CrossFade("Die", 0.2f);
		while(MotherAnimation.isPlaying || GlobalManagers.s_isAppExecutionPaused)
		{
			yield return null;
		}
		MotherAnimation.CrossFade("EndingLoop", 0.2f);

		// The blocker's collider is disabled only after the death clip has ended.
		Blocker.collider.enabled = false;
	}
}
