/*
 * Moves an elevator transform between a top and a bottom anchor as a four-state machine driven
 * from Update. ActivateElevator starts a trip only from the matching rest state, picks the trip
 * length, starts the audio and enables the safety colliders. Update then lerps the car by a
 * countdown. When the countdown reaches zero, it snaps the car to the end, stops the audio and
 * disables the colliders. The timer, the state and the trip flags are saved, and PostLoadComponent
 * rebuilds position, audio and colliders from them.
 */
using UnityEngine;

public class ElevatorReplaceScript : MonoBehaviour, SaveLoadComponentInterface
{	
	public Transform m_elevatorTopPosition;
	public Transform m_elevatorBottomPosition;
	public Transform m_elevatorTransform;

	public ElevatorSubState m_currentElevatorState;
	public float m_timeUp = 0.0f;
	public float m_timeDown = 0.0f;
	/// <summary>
	/// Duration of the very first trip, in whichever direction. Zero or a negative value turns the
	/// special first trip off.
	/// </summary>
	public float m_firstTripTime = -1.0f;
	/// <summary>
	/// Duration of a trip started by a call button.
	/// </summary>
	public float m_callTime = 2.0f;
	/// <summary>
	/// Seconds left in the current trip, counting down to zero.
	/// </summary>
	private float m_currentTimer = 0.0f;

	public SECTR_AudioCue m_elevatorAudio;
	private SECTR_AudioCueInstance m_currentAudio;
	private bool m_pastFirstTrip = false;
	private bool m_duringFirstTrip = false;
	private bool m_isCalling = false;
	
	public GameObject[] m_safetyCollision;
	
	private void Start()
	{

	}

	private void Update()
	{
		// The resting states need no work each frame.
		if (m_currentElevatorState == ElevatorSubState.AtTop || m_currentElevatorState == ElevatorSubState.AtBottom)
		{
			return;
		}

		if(m_currentElevatorState == ElevatorSubState.InMotionUp)
		{
			if(m_currentTimer > 0.0f)
			{
				// Example: with m_timeUp 4 and 1 second left, the ratio is 0.25 and the car sits a
				// quarter of the way from the top anchor toward the bottom one.
				float timeUp = (m_duringFirstTrip ? m_firstTripTime : m_timeUp);
				timeUp = (m_isCalling ? m_callTime : timeUp);

				m_elevatorTransform.position = (Vector3.Lerp(m_elevatorTopPosition.position, m_elevatorBottomPosition.position, m_currentTimer / timeUp));
				m_currentTimer -= UtilityMethods.GetSafeDeltaScaledTime();
			}
			else
			{
				// The per-trip flags are cleared on arrival, so the next trip falls back to the
				// normal durations.
				m_elevatorTransform.position = (m_elevatorTopPosition.position);
				m_currentElevatorState = ElevatorSubState.AtTop;
				m_currentAudio.Stop(true);
				m_duringFirstTrip = false;
				m_isCalling = false;
				ToggleSafetyCollision(false);
			}
		}
		
		// Once a trip has just ended at the top, the state is no longer InMotionDown, so at most
		// one branch moves the car each frame.
		if(m_currentElevatorState == ElevatorSubState.InMotionDown)
		{
			if(m_currentTimer > 0.0f)
			{
				float timeDown = (m_duringFirstTrip ? m_firstTripTime : m_timeDown);
				timeDown = (m_isCalling ? m_callTime : timeDown);

				m_elevatorTransform.position = (Vector3.Lerp(m_elevatorBottomPosition.position, m_elevatorTopPosition.position, m_currentTimer / timeDown));
				m_currentTimer -= UtilityMethods.GetSafeDeltaScaledTime();
			}
			else
			{
				m_elevatorTransform.position = (m_elevatorBottomPosition.position);
				m_currentElevatorState = ElevatorSubState.AtBottom;
				m_currentAudio.Stop(true);
				m_duringFirstTrip = false;
				m_isCalling = false;
				ToggleSafetyCollision(false);
			}
		}
	}

	/// <summary>
	/// Turns every safety collision object on for the length of a trip and off on arrival.
	/// </summary>
	private void ToggleSafetyCollision(bool collisionOn)
	{
		if(m_safetyCollision.Length > 0)
		{
			for(int i = 0; i < m_safetyCollision.Length; i++)
			{
				m_safetyCollision[i].SetActive(collisionOn);
			}
		}
	}

	/// <summary>
	/// Requests in the wrong direction, or made while the car is moving, are ignored. The first
	/// trip uses a positive m_firstTripTime whatever the button. Later trips use m_callTime for
	/// calls and m_timeUp or m_timeDown otherwise.
	/// </summary>
	public void ActivateElevator(bool goingUp, bool isCalling)
	{
		if(m_currentElevatorState == ElevatorSubState.AtBottom && goingUp)
		{
			m_isCalling = isCalling;
			
			m_currentElevatorState = ElevatorSubState.InMotionUp;
			m_currentAudio = SECTR_AudioSystem.Play(m_elevatorAudio, m_elevatorTransform, Vector3.zero, false);
			ToggleSafetyCollision(true);

			if(m_firstTripTime > 0.0f && !m_pastFirstTrip)
			{
				m_currentTimer = m_firstTripTime;
				m_duringFirstTrip = true;
				// Set as soon as the first trip starts, so the first-trip time is used only once.
				m_pastFirstTrip = true;
			}
			else
			{
				m_currentTimer = isCalling ? m_callTime : m_timeUp;
			}
		}
		else if(m_currentElevatorState == ElevatorSubState.AtTop && !goingUp)
		{
			m_isCalling = isCalling;
			
			m_currentElevatorState = ElevatorSubState.InMotionDown;
			m_currentAudio = SECTR_AudioSystem.Play(m_elevatorAudio, m_elevatorTransform, Vector3.zero, false);
			ToggleSafetyCollision(true);

			if(m_firstTripTime > 0.0f && !m_pastFirstTrip)
			{
				m_currentTimer = m_firstTripTime;
				m_duringFirstTrip = true;
				m_pastFirstTrip = true;
			}
			else
			{
				m_currentTimer = isCalling ? m_callTime : m_timeDown;
			}
		}
	}

	#region SaveLoadComponentInterface
	public bool ShouldSaveLoadTheTransform() { return false; } // doesn't move
	public string CreateSaveTag(string savedInstanceID, string propertyName) { return savedInstanceID + ".ElevatorReplaceScript." + propertyName; }
	public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
		activeWriter.Write(m_currentTimer, CreateSaveTag(savedInstanceID, "m_currentTimer"));
		activeWriter.Write(m_currentElevatorState, CreateSaveTag(savedInstanceID, "m_currentElevatorState"));
		activeWriter.Write(m_pastFirstTrip, CreateSaveTag(savedInstanceID, "m_pastFirstTrip"));
		activeWriter.Write(m_duringFirstTrip, CreateSaveTag(savedInstanceID, "m_duringFirstTrip"));
		activeWriter.Write(m_isCalling, CreateSaveTag(savedInstanceID, "m_isCalling"));
	}
	
	public void PreLoadComponent() { }
	public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{
		UtilityMethods.SafeRead<float>(ref m_currentTimer, activeReader, CreateSaveTag(savedInstanceID, "m_currentTimer"));
		UtilityMethods.SafeRead<bool>(ref m_pastFirstTrip, activeReader, CreateSaveTag(savedInstanceID, "m_pastFirstTrip"));
		UtilityMethods.SafeRead<bool>(ref m_duringFirstTrip, activeReader, CreateSaveTag(savedInstanceID, "m_duringFirstTrip"));
		UtilityMethods.SafeRead<bool>(ref m_isCalling, activeReader, CreateSaveTag(savedInstanceID, "m_isCalling"));
		UtilityMethods.SafeRead<ElevatorSubState>(ref m_currentElevatorState, activeReader, CreateSaveTag(savedInstanceID, "m_currentElevatorState"));
	}
	
	/// <summary>
	/// Rest states snap the car to their anchor with the colliders off. Moving states place the car
	/// from the saved remaining time, choosing the duration the same way Update does, restart the
	/// audio and enable the colliders. Update then finishes the trip.
	/// </summary>
	public void PostLoadComponent()
	{
		switch (m_currentElevatorState)
		{
			case ElevatorSubState.AtBottom:
			{
				// we're at the bottom!
				m_elevatorTransform.position = m_elevatorBottomPosition.position;
				ToggleSafetyCollision(false);
				break;
			}
			case ElevatorSubState.AtTop:
			{
				// we're at the top!
				m_elevatorTransform.position = m_elevatorTopPosition.position;
				ToggleSafetyCollision(false);
				break;
			}
			case ElevatorSubState.InMotionUp:
			{
				float timeUp = (m_duringFirstTrip ? m_firstTripTime : m_timeUp);
				timeUp = (m_isCalling ? m_callTime : timeUp);
				
				m_elevatorTransform.position = (Vector3.Lerp(m_elevatorTopPosition.position, m_elevatorBottomPosition.position, m_currentTimer / timeUp));
				m_currentAudio = SECTR_AudioSystem.Play(m_elevatorAudio, m_elevatorTransform, Vector3.zero, false);
				
				ToggleSafetyCollision(true);
				break;
			}
			case ElevatorSubState.InMotionDown:
			{
				float timeDown = (m_duringFirstTrip ? m_firstTripTime : m_timeDown);
				timeDown = (m_isCalling ? m_callTime : timeDown);
				
				m_elevatorTransform.position = (Vector3.Lerp(m_elevatorBottomPosition.position, m_elevatorTopPosition.position, m_currentTimer / timeDown));
				m_currentAudio = SECTR_AudioSystem.Play(m_elevatorAudio, m_elevatorTransform, Vector3.zero, false);
				
				ToggleSafetyCollision(true);
				break;
			}
		}
	}
	#endregion
}
