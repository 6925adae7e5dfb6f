/*
 * Drives an Animator through three triggers: open, trapped and closed. After InitializeAnimDriver
 * supplies the Animator, each public method sets its trigger when entering and resets it when
 * leaving. Every call does nothing while no Animator is set.
 */
using UnityEngine;

public class AnimTreeDriverTampered {

	//---------------------------------------------------------------------

	#region Private Variables

	//Cache the anim
	private Animator m_Animator;

	private float m_movementSpeedRatio = 1.0f;

	#endregion

	//---------------------------------------------------------------------
	
	#region Static Variables
	
	// Tampered
	private static int s_TriggerIDOpen = Animator.StringToHash ("TriggerOpen");
	private static int s_TriggerIDTrapped = Animator.StringToHash ("TriggerTrapped");
	private static int s_TriggerIDClosed = Animator.StringToHash ("TriggerClosed");

	#endregion
	
	//---------------------------------------------------------------------
	
	#region Creature Driver
	public void InitializeAnimDriver (Animator animator)
	{
		// Not checked here; a null Animator turns every trigger call into a no-op.
		m_Animator = animator;
	}
	#endregion
	
	//---------------------------------------------------------------------
	#region Animation Tree Requests
	/// Triggers
	private void TriggerInternal( int triggerID, bool entering )
	{
		if (null == m_Animator)
		{
			return;
		}
		
		// Resetting on leave clears a trigger not yet consumed, so it cannot fire its transition
		// afterwards.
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
	public void TriggerOpen( bool entering )
	{
		TriggerInternal( s_TriggerIDOpen, entering );
	}
	public void TriggerTrapped( bool entering )
	{
		TriggerInternal( s_TriggerIDTrapped, entering );
	}
	public void TriggerClosed( bool entering )
	{
		TriggerInternal( s_TriggerIDClosed, entering );
	}

	#endregion
	
	//---------------------------------------------------------------------
}
