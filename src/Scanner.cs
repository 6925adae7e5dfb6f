/*
 * Runs a scanner pad that turns its lights and emissive materials green and activates its elevator
 * door pad when a qualifying body stands in the trigger. It turns them red again and deactivates
 * the pad when the last tracked collider leaves. Entering colliders go into curColliders, and
 * exits remove them. Update sweeps that list for destroyed or disabled colliders and feeds them
 * through OnTriggerExit, so the same revert path runs. Only m_puzzleSolved is saved, and
 * PostLoadComponent replays the success path so a solved pad comes back green.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Scanner : MonoBehaviour, SaveLoadComponentInterface
{
	/// <summary>
	/// Holds each collider currently inside the trigger once. The pad reverts only when this list
	/// becomes empty.
	/// </summary>
	private List<Collider> curColliders = new List<Collider>(4);
	public GroupID m_KeyID;
	public bool m_AcceptAnyNames = true;
	public GameObject m_TriggerObject;
	public string m_TriggerEvent;
	public string m_UnTriggerEvent;
	/// <summary>
	/// When false, a pad that has already succeeded ignores exits and stays green.
	/// </summary>
	public bool m_ContinuousTrigger = true;
	public Transform m_FXTransform;
	private bool bTriggered = false;
	public GameObject ScanFX;
	public GameObject DenyFX;
	public GameObject AcceptFX;
	private GameObject currentFX;
	public SECTR_AudioCue[] AudioList;
	private bool bPlayedAudio = false;
	private List<Collider>.Enumerator curCollidersIterator;
	public Light[] m_light;
	public Renderer[] m_ColorChangeObject;
	public bool m_puzzleSolved = false;
	public ElevatorDoorPuzzle m_elevatorDoor;
	private PlayMakerFSM[] m_fsmList;

	void Awake()
	{
		// m_TriggerObject must be assigned in the scene before Awake, because it is dereferenced
		// here.
		m_fsmList = m_TriggerObject.GetComponents<PlayMakerFSM>();
	}

	// Use this for initialization
	private void Start ()
	{
		// Starts in the idle state: the looping scan effect plays and every light and material is
		// red.
		currentFX = FXManager.PlayEffect(m_FXTransform, ScanFX, true);
		for( int i = 0; i < m_ColorChangeObject.Length; i++ )
		{
			m_ColorChangeObject[i].material.SetColor("_EmissiveColor", Color.red);
		}
		for( int i = 0; i < m_light.Length; i++ )
		{
			m_light[i].color = Color.red;
		}
	}

	/// <summary>
	/// Every new collider is recorded, whether or not it passes. Players are checked against the
	/// inventory key unless any name is accepted. Other colliders count only if they carry a
	/// BehaviorComCreature. In both cases the body must be alive and well and the pad not already
	/// triggered.
	/// </summary>
	private void OnTriggerEnter (Collider other)
	{
		// m_puzzleSolved is set only by LoadComponent, so a pad restored as solved neither tracks
		// nor reacts to anything.
		if( m_puzzleSolved )
		// Quit if already done
		{
			return;
		}

		// Is it one we already know about?
		if( curColliders.Contains(other) )
		{
			return;
		}

		// For future use
		curColliders.Add(other);

		// For Players, check if the player has the right key
		bool keyMap = m_AcceptAnyNames ? true : WorldManager.s_playerInventory.HasKey(m_KeyID);

		// Take care of non-players.
		if( other.name == "Player" )
		{
			// Check for alive and well (NightMare thing)
			if( keyMap && WorldManager.s_PlayerBody.IsAliveAndWell() && !bTriggered )
			{
				// Pass?
				ScanSuccess();
			}
		}
		else
		{
			// Might be a behavior
			BehaviorComCreature otherBehavior = other.gameObject.GetComponent<BehaviorComCreature>();
			// For creatures the key test is recomputed from the creature's own identifier,
			// replacing the inventory result computed above.
			if( null != otherBehavior )
			{
				// Check for accepted keys.
				keyMap = m_AcceptAnyNames ? true : m_KeyID.IsCandidateWithinThisGroup(otherBehavior.GetSelfIdentifierFromBehavior());

				// Check for alive and well
				if( keyMap && otherBehavior.GetOwningBody().IsAliveAndWell() && !bTriggered )
				{
					// Pass?
					ScanSuccess();
				}
			}
		}
	}

	private void OnTriggerExit (Collider other)
	{
		if( m_puzzleSolved )
		// Quit if already done
		{
			return;
		}

		// A pad that has succeeded and is not continuous keeps the exiting collider in the list
		// and stays green.
		if( bTriggered && !m_ContinuousTrigger )
		{
			return;
		}

		// Entry to this is true.
		if( curColliders.Contains(other) )
		{
			curColliders.Remove(other);

			// Entries can be emptied by outside elements (Like death from stomping)
			if( curColliders.Count == 0 )
			{
				// Ok, fail conditions
				FXManager.StopEffect(currentFX);
				// Once the list empties, the idle scan effect restarts whether or not the pad had
				// succeeded.
				currentFX = FXManager.PlayEffect(m_FXTransform, ScanFX, true);
				if( bTriggered )
				{
					ReverseSuccess();
				}
			}
		}
	}

	private void Update()
	{
		// OnTriggerExit removes from the list being enumerated, so the loop must break right after
		// the call. With two dead colliders, one is cleared per frame.
		curCollidersIterator = curColliders.GetEnumerator();
		while( curCollidersIterator.MoveNext() )
		{
			Collider col = curCollidersIterator.Current;
			// The implicit bool test catches destroyed colliders; the enabled test catches
			// switched-off ones.
			if(!col || !col.enabled)
			{
				OnTriggerExit(col);
				break;
			}
		}
	}

	/// <summary>
	/// Counts down three seconds of scaled game time, then stops whichever effect is current at
	/// that moment.
	/// </summary>
	IEnumerator ReturnToIdle()
	{
		float timer = 3f;
		while( timer > 0 )
		{
			timer -= UtilityMethods.GetSafeDeltaScaledTime();
			yield return null;
		}
		FXManager.StopEffect(currentFX);
		yield break;
	}

	void ReverseSuccess()
	{
		bTriggered = false;
		FXManager.StopEffect(currentFX);
		currentFX = FXManager.PlayEffect(m_FXTransform, ScanFX, true);
		for( int i = 0; i < m_ColorChangeObject.Length; i++ )
		{
			m_ColorChangeObject[i].material.SetColor("_EmissiveColor", Color.red);
		}
		for( int i = 0; i < m_light.Length; i++ )
		{
			m_light[i].color = Color.red;
		}
		// Passing this lets the door pad know which scanner changed state.
		m_elevatorDoor.ActivatePad(false, this);
	}

	void ScanSuccess()
	{
		bTriggered = true;
		FXManager.StopEffect(currentFX);
		currentFX = FXManager.PlayEffect(m_FXTransform, AcceptFX, true);
		for( int i = 0; i < m_ColorChangeObject.Length; i++ )
		{
			m_ColorChangeObject[i].material.SetColor("_EmissiveColor", Color.green);
		}
		for( int i = 0; i < m_light.Length; i++ )
		{
			m_light[i].color = Color.green;
		}
		// The door receives true with this scanner as the source. PostLoadComponent also relies on
		// this call, so m_elevatorDoor must be assigned.
		m_elevatorDoor.ActivatePad(true, this);
	}

	void ScanFail()
	{
		// Quit out if we're NOT continuous and we HAVE been triggered
		if( bTriggered && !m_ContinuousTrigger )
		{
			return;
		}

		// bPlayedAudio is never reset, so the deny cues play at most once per component.
		if( !bPlayedAudio )
		{
			for( int i = 0; i < AudioList.Length; i++ )
			{
				TMCVOManager.PlayAudioCue( AudioList[i], this.transform, 0, GlowAudio.OldPro, null, null );
			}
			bPlayedAudio = true;
		}
		FXManager.StopEffect(currentFX);
		currentFX = FXManager.PlayEffect(m_FXTransform, DenyFX, true);
		for( int i = 0; i < m_ColorChangeObject.Length; i++ )
		{
			m_ColorChangeObject[i].material.SetColor("_EmissiveColor", Color.red);
		}
		for( int i = 0; i < m_light.Length; i++ )
		{
			m_light[i].color = Color.red;
		}
	}
	
	public bool ShouldSaveLoadTheTransform()
	{
		return false;
	}
	public string CreateSaveTag(string savedInstanceID, string propertyName)
	{
		// For example, ID "a1" and property "m_puzzleSolved" give "a1.Scanner.m_puzzleSolved".
		string uniqueTag = savedInstanceID + ".Scanner." + propertyName;
		return uniqueTag;
	}
	public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
		// Nothing else is saved, and the transform is excluded by ShouldSaveLoadTheTransform.
		activeWriter.Write(m_puzzleSolved, CreateSaveTag(savedInstanceID, "m_puzzleSolved"));
	}
	public void PreLoadComponent()
	{
	}
	public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{
		m_puzzleSolved = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "m_puzzleSolved"));
	}
	public void PostLoadComponent()
	{
		if(m_puzzleSolved)
		{
			// Redoes the success visuals and door activation, because only the flag was restored.
			ScanSuccess();
		}
	}
}
