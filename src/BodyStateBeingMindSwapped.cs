/*
 * Body state that holds an NPC while another NPC mind-swaps it. The request carries the
 * perpetrator, whose behavior is fetched on entry and whose anims are paused. Each tick asks the
 * behavior's current owning body whether it is still swapping this NPC, and cancels this NPC's
 * ability use while it is. Once the swap stops, success means that behavior now belongs to this
 * NPC. On exit, anims resume, and on failure the brain is told it was attacked.
 */
using UnityEngine;

[System.Serializable]
class BodyStateBeingMindSwapped : BodyState
{
	//-------------------------------------------------------------------------
    public class Request : FSMStateRequest
	{
		public readonly BodyComponentNPC m_perpetrator;
		
		public Request( BodyComponentNPC perpetrator ) : base( typeof( BodyStateBeingMindSwapped ) )
		{
			m_perpetrator = perpetrator;
		}
	}
	//-------------------------------------------------------------------------
	private BehaviorComponent m_perpetratorBehavior = null;
	private BodyComponentNPC m_perpetratorBody = null;
	
	private bool m_mindSwapInProgress = false;
	private bool m_mindSwapSuccess = false;
    //-------------------------------------------------------------------------
	
	public override void InitializeBodyStateDerived() {}
	
	/// <summary>
	/// Refuses hops, melee attacks, ranged actions and another mind swap; every other request may
	/// interrupt.
	/// </summary>
	public override bool CanBeInterrupted( FSMStateRequest stateRequest )
	{
		FSMUniqueStateID uniqueStateID = stateRequest.GetRequestID();
		
		// NOTE: I could flip the order of things below and just BAN interrupts (uniqueStateID != typeof(BodyStateBeingMindSwapped)),
		//		 unless I wanted to keep an exception open for Neos to kill of the poor host/victim, or something.
		bool isInterruptable = 
			( typeof( BodyStateHop ) != uniqueStateID ) &&
			( typeof( BodyStateMeleeAttack ) != uniqueStateID ) &&
			( typeof( BodyStateRangedAction ) != uniqueStateID ) &&
			( typeof( BodyStateBeingMindSwapped ) != uniqueStateID );
		
		return isInterruptable;
	}
	
	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		BodyStateBeingMindSwapped.Request mindSwapRequest = stateRequest as BodyStateBeingMindSwapped.Request;
		
		m_perpetratorBody = mindSwapRequest.m_perpetrator;
		m_perpetratorBehavior = m_perpetratorBody.GetBehaviorCapabilities( true );
		
		m_mindSwapInProgress = true;
		m_mindSwapSuccess = false;
		
		AnimTreeDriverCreature animTreeDriverCreature = m_owningBodyNPC.GetAnimDriver();
		animTreeDriverCreature.PauseAnims();
	}
	
	public override void TickState( float fDeltaSeconds )
	{
		BodyComponent dummy;
		// The owner is read from the behavior each tick rather than from the stored perpetrator,
		// because success is judged by that owner becoming this NPC.
		m_mindSwapInProgress = ( m_perpetratorBehavior.GetOwningBody() as BodyComponentNPC ).IsDoingMindSwap( out dummy ) && ( dummy == m_owningBodyNPC );
		
		if( m_mindSwapInProgress )
		{
			m_owningBodyNPC.CancelAbilityUsage();
		}
		else
		{
			m_mindSwapSuccess = ( m_perpetratorBehavior.GetOwningBody() == m_owningBodyNPC );
		}
	}
	
	/// <summary>
	/// Ends as soon as a tick finds the swap stopped, with that tick having set m_mindSwapSuccess,
	/// or once the perpetrator reference is null.
	/// </summary>
	public override bool IsStateFinished() { return ( !m_mindSwapInProgress || ( null == m_perpetratorBody ) ); }
	
	public override void OnExitState( FSMStateRequest pendingStateRequest )
	{
		AnimTreeDriverCreature animTreeDriverCreature = m_owningBodyNPC.GetAnimDriver();
		animTreeDriverCreature.ResumeAnims();
		
		BrainComponentAI brain = m_owningBodyNPC.GetBrain();
		if( !m_mindSwapSuccess )
		{
			brain.ReceiveBrainStim( new BrainStimAttacked( m_perpetratorBody, m_owningBodyNPC.GetCurrentHealth() ) );
		}
	}
	
	public override bool IsAffectedByGravity() { return false; }
	
	public override string GetBodyStateDebugInfo()
	{
		string debugInfo = ( null != m_perpetratorBody ) ? ( "\tby " + m_perpetratorBody.name + "\n" ) : "\tby ???\n";
		
		return debugInfo;
	}
	
	public BodyComponentNPC GetPerpetratorBody() { return m_perpetratorBody; }
}
