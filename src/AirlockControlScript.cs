/*
 * Runs a two-door airlock as a small state machine. CycleAirlock chooses a direction from
 * m_airlockIsOpen and starts the first door. Update then moves that door over its move time, hands
 * off to the other door, and returns to Idle. Going out, the inner door moves to its offset point,
 * the damage volume is switched on, then the outer door moves to its offset. Coming back reverses
 * both moves and switches the volume off. Only the open flag is saved, and PostLoadComponent
 * places the doors to match it.
 */
using UnityEngine;

public class AirlockControlScript : MonoBehaviour, SaveLoadComponentInterface
{
	private enum AirlockState : int
	{
		Idle,
		OpeningInner,
		OpeningOuter,
		ClosingInner,
		ClosingOuter
	}

	AirlockState m_airlockState;
	bool m_airlockIsOpen;
	public Transform m_outerDoor;
	public Transform m_innerDoor;
	/// <summary>
	/// Vertical world-space distances added to each door's starting position to give that door's
	/// other end point.
	/// </summary>
	public float m_innerDoorOffset;
	public float m_outerDoorOffset;
	private Vector3 m_innerStartPos;
	private Vector3 m_innerOffsetPos;
	private Vector3 m_outerStartPos;
	private Vector3 m_outerOffsetPos;
	public float m_outerDoorMoveTime;
	public float m_innerDoorMoveTime;
	private float m_currentTimer;
	public DamageVolume m_spaceVolume;
	public SECTR_AudioCue m_doorSound;
	private SECTR_AudioCueInstance m_currentSound;

	// Use this for initialization
	void Start () 
	{
		// Both end points come from the doors' positions at the moment Start runs, so the doors
		// must sit in their resting positions in the scene.
		m_innerStartPos = m_innerDoor.position;
		m_innerOffsetPos = m_innerDoor.position + new Vector3(0, m_innerDoorOffset, 0);
		m_outerStartPos = m_outerDoor.position;
		m_outerOffsetPos = m_outerDoor.position + new Vector3(0, m_outerDoorOffset, 0);
	}
	
	// Update is called once per frame
	void Update () 
	{	
		if(m_airlockState == AirlockState.Idle) return;

		switch(m_airlockState)
		{
			// Each state counts the timer down from its door's move time, so the Lerp factor runs
			// from 1 to 0 and the door travels from the second Lerp point to the first. With a 2 s
			// move, 0.5 s in gives a factor of 0.75, a quarter of the way. A zero move time goes
			// straight to the snap branch, so no division happens.
			case AirlockState.ClosingInner:
				if(m_currentTimer > 0)
				{
					m_currentTimer -= UtilityMethods.GetSafeDeltaScaledTime();
					m_innerDoor.position = Vector3.Lerp(m_innerOffsetPos, m_innerStartPos, m_currentTimer / m_innerDoorMoveTime);
				}
				else
				{
					// The snap covers the overshoot when the last decrement takes the timer below
					// zero. The volume and the open flag are set before the outer door starts
					// moving.
					m_innerDoor.position = m_innerOffsetPos;
					m_currentTimer = m_outerDoorMoveTime;
					m_spaceVolume.m_volumeActive = true;
					m_airlockIsOpen = true;
					m_currentSound.Stop(true);
					m_currentSound = SECTR_AudioSystem.Play(m_doorSound, m_outerDoor, Vector3.zero, false);
					m_airlockState = AirlockState.OpeningOuter;
				}
				break;
			case AirlockState.OpeningOuter:
				if(m_currentTimer > 0)
				{
					m_currentTimer -= UtilityMethods.GetSafeDeltaScaledTime();
					m_outerDoor.position = Vector3.Lerp(m_outerOffsetPos, m_outerStartPos, m_currentTimer / m_outerDoorMoveTime);
				}
				else
				{
					m_outerDoor.position = m_outerOffsetPos;
					m_currentSound.Stop(true);
					m_airlockState = AirlockState.Idle;
				}
				break;
			case AirlockState.OpeningInner:
				if(m_currentTimer > 0)
				{
					m_currentTimer -= UtilityMethods.GetSafeDeltaScaledTime();
					m_innerDoor.position = Vector3.Lerp(m_innerStartPos, m_innerOffsetPos, m_currentTimer / m_innerDoorMoveTime);
				}
				else
				{
					m_currentSound.Stop(true);
					m_innerDoor.position = m_innerStartPos;
					m_airlockState = AirlockState.Idle;
				}
				break;
			case AirlockState.ClosingOuter:
				if(m_currentTimer > 0)
				{
					m_currentTimer -= UtilityMethods.GetSafeDeltaScaledTime();
					m_outerDoor.position = Vector3.Lerp(m_outerStartPos, m_outerOffsetPos, m_currentTimer / m_outerDoorMoveTime);
				}
				else
				{
					// Reverse hand-off: the volume is switched off and the flag cleared as soon as
					// the outer door is back, before the inner door moves.
					m_outerDoor.position = m_outerStartPos;
					m_currentTimer = m_innerDoorMoveTime;
					m_currentSound.Stop(true);
					m_currentSound = SECTR_AudioSystem.Play(m_doorSound, m_innerDoor, Vector3.zero, false);
					m_spaceVolume.m_volumeActive = false;
					m_airlockIsOpen = false;
					m_airlockState = AirlockState.OpeningInner;
				}
				break;
		}
	}

	public void CycleAirlock()
	{
		// Only an Idle airlock starts a cycle; calls made mid-cycle are dropped.
		if(m_airlockState == AirlockState.Idle)
		{
			if(!m_airlockIsOpen)
			{
				m_currentTimer = m_innerDoorMoveTime;
				m_airlockState = AirlockState.ClosingInner;
				m_currentSound = SECTR_AudioSystem.Play(m_doorSound, m_innerDoor, Vector3.zero, false);
			}
			else
			{
				m_currentTimer = m_outerDoorMoveTime;
				m_currentSound = SECTR_AudioSystem.Play(m_doorSound, m_outerDoor, Vector3.zero, false);
				m_airlockState = AirlockState.ClosingOuter;
			}
		}
	}

	#region ISaveLoad
	public bool ShouldSaveLoadTheTransform()
	{
		return false;
	}

	public string CreateSaveTag( string savedInstanceID, string propertyName )
	{
		string tag = savedInstanceID + ".AirlockControlScript." + propertyName;
		return tag;
	}

	public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
		// The flag flips at the hand-off between doors, so a save taken mid-cycle records the flag
		// as it was last set, not the door positions.
		activeWriter.Write(m_airlockIsOpen, CreateSaveTag(savedInstanceID, "m_airlockIsOpen"));
	}

	public void PreLoadComponent()
	{

	}

	public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{
		UtilityMethods.SafeRead(ref m_airlockIsOpen, activeReader, CreateSaveTag(savedInstanceID, "m_airlockIsOpen"));
	}

	public void PostLoadComponent()
	{
		// Only the open case moves anything: both doors go to the offset points computed in Start
		// and the volume is switched on. A closed flag leaves the doors and volume as they are.
		if(m_airlockIsOpen)
		{
			m_innerDoor.position = m_innerOffsetPos;
			m_outerDoor.position = m_outerOffsetPos;
			m_spaceVolume.m_volumeActive = true;
		}
	}
	#endregion
}
