/*
 * Wraps a Unity Animator for a creature: callers hand it the Animator once, then drive triggers,
 * locomotion axes, playback speed, root motion and a scripted-clip override through it. Locomotion
 * has three steps. SetLocomotionTrigger picks a mode trigger (immobile, ground, hover or flight)
 * and a speed ratio, TriggerLocomotion fires or clears that trigger, and PresentLocomotion feeds
 * movement axes each frame. Pausing sets Animator speed to zero and records the pause, so leaving
 * locomotion does not undo it. Every method other than InitializeAnimDriver does nothing, or
 * returns false, while no Animator is set.
 */
using UnityEngine;

[System.Serializable]
public class AnimTreeDriverCreature {


	//---------------------------------------------------------------------

	#region Const
	public const float kLocomotionDeadZone = 1e-3f;
	#endregion

	//---------------------------------------------------------------------

	#region Private Variables

	// The replaced script anim if we have one.
	private AnimationClip m_replacedScriptAnim;

	//Cache the anim
	private Animator m_Animator;
	
	/// <summary>
	/// True between TriggerLocomotion(true) and TriggerLocomotion(false); SetLocomotionTrigger
	/// swaps animator triggers live only while this is set.
	/// </summary>
	private bool m_currentlyInLocomotion = false;


	/// <summary>
	/// Divides the ground mode's speed to get the playback ratio; at or below 0.01 the ratio stays
	/// 1.
	/// </summary>
	[SerializeField][Tooltip("Translation speed according to animation played at 100%")]
	private float m_naturalGroundSpeed = 5.0f;
	/// <summary>
	/// Starts at the immobile trigger, so TriggerLocomotion before any SetLocomotionTrigger enters
	/// the immobile state.
	/// </summary>
	private int m_locomotionTriggerID = s_TriggerIDImmobile;
	/// <summary>
	/// Animator speed used while moving on the ground; every SetLocomotionTrigger call first resets
	/// it to 1.
	/// </summary>
	private float m_movementSpeedRatio = 1.0f;

	/// <summary>
	/// Lets TriggerLocomotion(false) skip restoring speed 1 while paused.
	/// </summary>
	private bool m_isPaused = false;

	#endregion

	//---------------------------------------------------------------------

	#region Static Variables
	
	// Parameters
	private static int s_MovementAxisForwardID = Animator.StringToHash ("MovementAxisForward");
	private static int s_MovementAxisRightID = Animator.StringToHash ("MovementAxisRight");

	// Tampered
	private static int s_TriggerIDHop = Animator.StringToHash ("TriggerHop");
	private static int s_TriggerIDTrapped = Animator.StringToHash ("TriggerTrapped");
	
	// Attacks
	private static int s_TriggerIDMelee = Animator.StringToHash ("TriggerMelee");
	private static int s_TriggerIDRangeStart = Animator.StringToHash ("TriggerRangeStart");
	private static int s_TriggerIDRangeEnd = Animator.StringToHash ("TriggerRangeEnd");

	// Modes
	private static int s_TriggerIDImmobile = Animator.StringToHash ("TriggerImmobile");
	private static int s_TriggerIDGround = Animator.StringToHash ("TriggerGround");
	private static int s_TriggerIDHover = Animator.StringToHash ("TriggerHover");
	private static int s_TriggerIDFlight = Animator.StringToHash ("TriggerFlight");
	private static int s_TriggerIDDeath = Animator.StringToHash ("TriggerDeath");

	// Scripted
	private static int s_TriggerIDScripted = Animator.StringToHash ("TriggerScripted");
	
	// Requested
	private static int s_TriggerIDSwordSheathed = Animator.StringToHash ("IsSwordSheathed");

	#endregion

	//---------------------------------------------------------------------

	#region Creature Driver
	public void InitializeAnimDriver (Animator animator)
	{
		m_Animator = animator;

		m_isPaused = false;
	}

	public void PauseAnims()
	{
		if (null == m_Animator)
		{
			return;
		}

		// ResumeAnims restores speed 1, not any earlier ground speed ratio.
		m_Animator.speed = 0.0f;

		m_isPaused = true;
	}

	public void ResumeAnims()
	{
		if (null == m_Animator)
		{
			return;
		}

		m_Animator.speed = 1.0f;

		m_isPaused = false;
	}
	#endregion

	//---------------------------------------------------------------------

	#region Locomotion

	// Locomotion Driving
	public void PresentLocomotion( Vector3 movementIntentionLocalSpace, bool bCanFly, float deltaTime )
	{
		if (null == m_Animator)
		{
			return;
		}

		// Without a controller there are no parameters to set.
		if (null == m_Animator.runtimeAnimatorController)
		{

			return;
		}
			
		if ( bCanFly )
		{
			// Flying does not drive the locomotion axes.
			movementIntentionLocalSpace = Vector3.zero;
		}
		else
		{
			// Use speed ratio when moving around.
			// Snap the ratio to 1 when quasi-standing still, 
			// to leave the "Stand" anim untouched.
			
			bool wasIdling = true;
			// Example: intention (0.0005, 0, 0.7) zeroes x but keeps z, so wasIdling is false and
			// speed becomes the ratio; (0.0005, 0, 0) snaps both axes and speed stays 1.
			if ( Mathf.Abs( movementIntentionLocalSpace.x ) < kLocomotionDeadZone )
			{
				movementIntentionLocalSpace.x = 0;
			}
			else
			{
				wasIdling = false;
			}
			if ( Mathf.Abs( movementIntentionLocalSpace.z ) < kLocomotionDeadZone )
			{
				movementIntentionLocalSpace.z = 0;
			}
			else
			{
				wasIdling = false;
			}

			m_Animator.speed = wasIdling ? 1.0f : m_movementSpeedRatio;

			// Don't need to normalize; it's assumed the current move routines will produce normalized,
			// or explicitly zero'd vectors.
		}
			
		// The 0.2 damp time eases each parameter toward its target using deltaTime instead of
		// jumping; in flight both axes ease back to zero.
		m_Animator.SetFloat( s_MovementAxisForwardID, movementIntentionLocalSpace.z, 0.2f, deltaTime );
		m_Animator.SetFloat( s_MovementAxisRightID, movementIntentionLocalSpace.x, 0.2f, deltaTime );
	}
	
	#endregion
		
	//---------------------------------------------------------------------
	
	#region Animation Tree Requests
	/// Triggers
	private void TriggerInternal( int triggerID, bool entering )
	{
		// Entering sets the trigger and leaving resets it, so a trigger that was never consumed
		// cannot start its transition later.
		if (null == m_Animator)
		{
			return;
		}

		if ( entering )
		{
			m_Animator.SetTrigger( triggerID );
		}
		else
		{
			m_Animator.ResetTrigger( triggerID );
		}
	}
	
	/// Tampered States
	public void TriggerHop( bool entering )
	{
		TriggerInternal( s_TriggerIDHop, entering );
	}
	public void TriggerTrapped( bool entering )
	{
		TriggerInternal( s_TriggerIDTrapped, entering );
	}
	
	/// Attack States
	public void TriggerMelee( bool entering )
	{
		TriggerInternal( s_TriggerIDMelee, entering );
	}
	public void TriggerRangedStart( bool entering )
	{
		TriggerInternal( s_TriggerIDRangeStart, entering );
	}
	public void TriggerRangedEnd( bool entering )
	{
		TriggerInternal( s_TriggerIDRangeEnd, entering );
	}

	public void TriggerDeath( bool entering )
	{
		TriggerInternal( s_TriggerIDDeath, entering );
	}

	public void TriggerScripted( bool entering )
	{
		TriggerInternal( s_TriggerIDScripted, entering );
	}
	
	/// Locomotion State
	public void SetLocomotionTrigger( MovementMode movementMode )
	{
		if (null == m_Animator)
		{
			return;
		}

		// Only ground mode replaces this ratio.
		m_movementSpeedRatio = 1.0f;

		int oldID = m_locomotionTriggerID;
		// Null selects immobile; a mode of any other unlisted type keeps the previous trigger ID.
		if ( movementMode == null )
		{
			m_locomotionTriggerID = s_TriggerIDImmobile;
		}
		else if ( movementMode is MovementModeFlight )
		{
			m_locomotionTriggerID = s_TriggerIDFlight;
		}
		else if ( movementMode is MovementModeHover )
		{
			m_locomotionTriggerID = s_TriggerIDHover;
		}
		else if ( movementMode is MovementModeGround )
		{
			m_locomotionTriggerID = s_TriggerIDGround;

			if (movementMode != null && m_naturalGroundSpeed > 0.01f)
			{
				// Example: mode speed 7.5 over natural speed 5 gives ratio 1.5, so the ground
				// animation plays 50% faster.
				m_movementSpeedRatio = movementMode.GetMovementModeSpeed() / m_naturalGroundSpeed;
			}
		}
		
		// Change states
		if ( m_currentlyInLocomotion && oldID != m_locomotionTriggerID )
		{
			// Outside locomotion the new ID is only stored and is fired by the next
			// TriggerLocomotion(true).
			m_Animator.ResetTrigger( oldID );
			m_Animator.SetTrigger( m_locomotionTriggerID );
		}
	}
	
	public void TriggerLocomotion( bool entering )
	{
		if (null == m_Animator)
		{
			return;
		}

		// Recorded first so later SetLocomotionTrigger calls know whether to swap triggers live.
		m_currentlyInLocomotion = entering;
		TriggerInternal( m_locomotionTriggerID, entering );

		if ( entering )
		{
			// Undamped zeroing makes the new state start from standstill.
			m_Animator.SetFloat( s_MovementAxisForwardID, 0 );
			m_Animator.SetFloat( s_MovementAxisRightID, 0 );
		}
		else if (!m_isPaused)
		{
			// Leaving locomotion drops the ground speed ratio, except while paused, where speed
			// must stay 0.
			m_Animator.speed = 1.0f;
		}
	}	
	#endregion

	//---------------------------------------------------------------------

	#region Root Motion

	public bool GetRootMotion()
	{
		if (null == m_Animator)
		{
			return false;
		}

		return m_Animator.applyRootMotion;
	}


	public void SetRootMotion( bool wantRootMotion )
	{
		if (null == m_Animator)
		{
			return;
		}

		m_Animator.applyRootMotion = wantRootMotion;
	}
	
	#endregion

	//---------------------------------------------------------------------

	#region State Tick Setup
	public bool RequestCurrentClipDuration( string stateName, ref float clipDuration )
	{
		if (null == m_Animator)
		{
			return false;
		}
		
		// Only layer 0 is checked; this stays false until the named state is current.
		bool wantScripted = m_Animator.GetCurrentAnimatorStateInfo( 0 ).IsName( stateName );
		
		if ( !wantScripted )
		{
			return false;
		}
		
		AnimationInfo[] animInfo = m_Animator.GetCurrentAnimationClipState (0);
		if ( animInfo.Length == 0 )
		{
			// Not ready yet; exit here for this round.
			return false;
		}
		
		AnimationInfo aInfo = animInfo [0];
		if ( aInfo.weight < 0.01f )
		{
			// Still preparing to leave this state, but we're not there yet, so bail for now.
			return false;
		}
		
		AnimationClip clip = aInfo.clip;
		if ( null == clip )
		{
			return false;
		}
		
		// Length in seconds; on every false return clipDuration is left unchanged.
		clipDuration = clip.length;
		return true;
	}
	
	#endregion
	
	//---------------------------------------------------------------------

	#region Attacks
	public void SetScriptedAnim( AnimationClip anim )
	{
		if (null == m_Animator)
		{
			return;
		}

		// Each call wraps whatever controller is currently on the Animator. After the first call,
		// the slot holds the clip set last time, so it is looked up by m_replacedScriptAnim's name
		// rather than "Scripted".
		RuntimeAnimatorController rc = m_Animator.runtimeAnimatorController;
		
		AnimatorOverrideController overRc = new AnimatorOverrideController();
		overRc.runtimeAnimatorController = rc;
		
		string animName = ( m_replacedScriptAnim ) ? ( m_replacedScriptAnim.name ) : ( "Scripted" );
		overRc[ animName ] = anim;
		m_replacedScriptAnim = anim;
		m_Animator.runtimeAnimatorController = overRc;
	}
	#endregion

	//---------------------------------------------------------------------
	
	#region Misc
	public void SetSwordSheathed( bool wantSheathed )
	{
		if (null == m_Animator)
		{
			return;
		}

		// A bool parameter, so it holds until set again, unlike the triggers.
		m_Animator.SetBool( s_TriggerIDSwordSheathed, wantSheathed );
	}
	#endregion

	//---------------------------------------------------------------------
}
