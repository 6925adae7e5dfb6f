/*
 * Starts or stops music when an object tagged "Player" enters or leaves the trigger. On entry it
 * stops all music, plays the set action, or plays the thread's next unplayed action. That last
 * case happens only if nothing on the thread is already playing. Only m_canBeTriggered is saved
 * and restored.
 */
using System;
using UnityEngine;


public class TMC_MusicVolume : MonoBehaviour, SaveLoadComponentInterface 
{
	/// <summary>
	/// Not saved. Update uses it to detect the player's collider being disabled while inside.
	/// </summary>
	[NonSerialized]
	private bool m_playerIsInsideMe = false;

	public bool m_canBeTriggered = true;
	public bool m_stopOnExit = false;
	public TMCNarrativeThread m_musicThread;
	public TMCNarrativeActionMusic m_musicAction;

	public bool m_killAllMusic = false;

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			m_playerIsInsideMe = true;
			// This flag gates entry only; stopping on exit ignores it.
			if (m_canBeTriggered)
			{
				if (m_killAllMusic)
				{
					TMCVOManager VOManager = GlobalManagers.GetInstance().m_VOManager;
					VOManager.StopMusic();
				}
				else
				{
					TMCNarrativeThreadManager threadManager = GlobalManagers.GetInstance().m_narrativeThreadManager;

					// If we specified the action, play it
					if (m_musicAction)
					{
						threadManager.PlayNarrativeAction(m_musicThread, m_musicAction);
					}
					else // Find the next one to play
					{
						// With no set action, nothing new starts while the thread already has an
						// action in play.
						if (threadManager.GetThreadInstance(m_musicThread).HasActionInPlay())
						{
							return;
						}

						// The cast yields null when the next action is not a music action, and
						// then nothing plays.
						TMCNarrativeActionMusic newMusicAction = threadManager.GetNextUnplayedActionPrefab(m_musicThread) as TMCNarrativeActionMusic;
						if (newMusicAction)
						{
 							threadManager.PlayNarrativeAction(m_musicThread, newMusicAction);
						}
					}
				}
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			m_playerIsInsideMe = false;
			if (m_stopOnExit)
			{
				TMCVOManager VOManager = GlobalManagers.GetInstance().m_VOManager;
				VOManager.StopMusic();
			}
		}
	}

	void Update () 
	{
		if (m_playerIsInsideMe)
		{
			// A disabled player collider counts as leaving, so m_stopOnExit still applies.
			if (WorldManager.s_PlayerBody.collider && !WorldManager.s_PlayerBody.collider.enabled)
			{
				OnTriggerExit(WorldManager.s_PlayerBody.collider);
			}
		}
	}

	////////////////////////////////
	// SaveLoadComponentInterface
	////////////////////////////////
	public bool ShouldSaveLoadTheTransform()
	{
		return false;
	}
	public string CreateSaveTag(string savedInstanceID, string propertyName)
	{
		string template = "{0}.{1}.{2}";
		return string.Format(template, savedInstanceID, "TMC_MusicVolume", propertyName);
	}
	public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
		activeWriter.Write(this.m_canBeTriggered, CreateSaveTag(savedInstanceID, "m_canBeTriggered"));
	}

	public void PreLoadComponent()
	{
	}

	public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{
		this.m_canBeTriggered = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "m_canBeTriggered"));
	}

	public void PostLoadComponent()
	{
	}
}
