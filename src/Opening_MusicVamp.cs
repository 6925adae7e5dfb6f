/*
 * Alternates music cues and narrative voice lines after the puppet sequence finishes, until the
 * player enters this trigger. RunVampLines chooses the next step. While lines remain, PlayVampLine
 * plays the next music cue, waits m_musicDelay seconds, plays the next VO line, waits for its
 * longest clip and calls RunVampLines again. Once the lines run out, ContinuingMusic plays a cue
 * and waits for the player to reach the top. When the player is at the top, the music stops. The
 * enabled state and the triggered flag are saved and loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Opening_MusicVamp : MonoBehaviour, SaveLoadComponentInterface
{

	public SECTR_AudioCue[]				m_MusicCues;
	public TMCNarrativeThread			m_VampingLines;
	public TMCNarrativeActionVO[]		m_VOActions;
	public ScriptedSequenceTrigger		m_starfatherPuppet;
	public SECTR_AudioCue				m_ReachingTheTop;

	private SECTR_AudioCueInstance		m_curMusicInst;
	private SECTR_AudioCueInstance		m_curLineInst;


	public Transform					m_AudioLocation;


	public float						m_musicDelay = 7;

	private int							m_curMusicEntry;
	private int							m_curVampLine = 0;

	private bool						m_hasBeenTriggered = false;
	private bool						m_playerreachedTop = false;

	void Start()
	{
		m_starfatherPuppet.RegisterDelegateSequenceFinished(StartVamp);
	}

	void StartVamp()
	{
		// m_hasBeenTriggered keeps the puppet callback from starting the chain more than once;
		// DisableVamp sets it so the callback never starts the chain.
		if(!m_hasBeenTriggered)
			RunVampLines();
	}


	public void DisableVamp()
	{
		m_hasBeenTriggered = true;
	}


	public void RunVampLines()
	{
		m_hasBeenTriggered = true;
		// Once the player reaches the top, that branch wins whatever the line count is, and the
		// music stops.
		if(m_curVampLine < m_VOActions.Length && !m_playerreachedTop)
		{
			StartCoroutine("PlayVampLine");
		}
		else if(m_curVampLine >= m_VOActions.Length && (!m_playerreachedTop))
		{
			StartCoroutine("ContinuingMusic");
		}
		else if (m_playerreachedTop)
		{
			PlayTopVO();
		}
	}
	
	
	public void StopVampLines()
	{

	}

	public void PlayTopVO()
	{
		GlobalManagers.GetInstance().m_VOManager.StopMusic();
	}

	public void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			m_playerreachedTop = true;
		}
	}
	
	IEnumerator ContinuingMusic()
	{
		// m_curMusicEntry is not advanced here, so this cue is the one after the last vamp cue.
		// With 3 VO actions, index 3 is used, so m_MusicCues needs at least 4 entries.
		SECTR_AudioCue nextMusic = m_MusicCues[m_curMusicEntry];
		
		GlobalManagers.GetInstance().m_VOManager.PlayMusic(nextMusic);

		while(!m_playerreachedTop || GlobalManagers.s_isAppExecutionPaused)
		{
			yield return null;
		}
		RunVampLines();
	}

	IEnumerator PlayVampLine()
	{
		TMCVOManager vo = GlobalManagers.GetInstance().m_VOManager;
		SECTR_AudioCue nextMusic = m_MusicCues[m_curMusicEntry];
		
		vo.PlayMusic(nextMusic);
		
		m_curMusicEntry++;
		
		float timer = m_musicDelay;
		// Reaching the top cuts the music delay short and skips every remaining line.
		while (timer > 0.0f && !m_playerreachedTop)
		{
			timer -= UtilityMethods.GetSafeDeltaRealTime();
			yield return null; 
		}

		if(m_playerreachedTop)
		{
			RunVampLines();
			yield break;
		}

		TMCNarrativeActionVO nextLine = m_VOActions[m_curVampLine];
		
		// The wait after a line lasts as long as the cue's longest clip, and reaching the top does
		// not cut it short.
		timer = nextLine.m_audioCue.MaxClipLength();
		
		GlobalManagers.GetInstance().m_narrativeThreadManager.PlayNarrativeAction(m_VampingLines, nextLine, m_AudioLocation.gameObject);
		
		m_curVampLine++;
		
		while (timer > 0.0f)
		{
			timer -= UtilityMethods.GetSafeDeltaRealTime();
			yield return null;
		}

		RunVampLines();
	}

	public bool ShouldSaveLoadTheTransform()
	{
		return false;
	}
	
	public string CreateSaveTag(string savedInstanceID , string propertyName)
	{
		// For example, the ID "abc" with the property "enabled" gives
		// "abc.OpeningVampMusic.enabled".
		string myTag = savedInstanceID+".OpeningVampMusic."+propertyName ;
		return myTag;
	}
	
	public void SaveComponent(ES2Writer activeWriter , string savedInstanceID)
	{
		activeWriter.Write<bool>(enabled , CreateSaveTag(savedInstanceID , "enabled" ) );
		activeWriter.Write<bool>(m_hasBeenTriggered , CreateSaveTag(savedInstanceID , "m_hasBeenTriggered" ) );
		
	}

	public void PreLoadComponent()
	{

	}

	public void LoadComponent(ES2Reader activeReader , string savedInstanceID)
	{
		bool savedEnabled = activeReader.Read<bool>( CreateSaveTag( savedInstanceID , "enabled" ) );
		// enabled is assigned only when the saved value differs from the current one.
		if( savedEnabled != enabled )
		{
			enabled = savedEnabled ;
		}
		m_hasBeenTriggered = activeReader.Read<bool>( CreateSaveTag( savedInstanceID , "m_hasBeenTriggered" ) );
	}

	public void PostLoadComponent()
	{

	}
}
