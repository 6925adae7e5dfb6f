/*
 * Body state for an NPC being carried. Entering turns locomotion animation on, deactivates the
 * brain and fires the Pickup event, and each tick presents zero locomotion. Exiting turns
 * locomotion off, reactivates the brain and tells it that the player body threw it.
 */
using UnityEngine;
using Pathfinding;

[System.Serializable]
class BodyStateBeingCarried : BodyState
{
    //-------------------------------------------------------------------------
    public class Request : FSMStateRequest
	{
		public Request() : base( typeof( BodyStateBeingCarried ) ) {}
	}
    //-------------------------------------------------------------------------
    
    public override void InitializeBodyStateDerived() {}
    
    //-------------------------------------------------------------------------
    public override bool CanBeInterrupted( FSMStateRequest stateRequest ) { return true; }
    
    public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
    {
        AnimTreeDriverCreature animTreeDriverCreature = m_owningBodyNPC.GetAnimDriver();
        animTreeDriverCreature.TriggerLocomotion( true );
        
        BrainComponentAI brain = m_owningBodyNPC.GetBrain();
        brain.DeActivateBrain();
        
        m_owningBodyNPC.TriggerPlaymakerBodyEvent( PlaymakerBodyEventType.Pickup );
    }
 
    public override void TickState( float fDeltaSeconds )
    {
		AnimTreeDriverCreature animTreeDriverCreature = m_owningBodyNPC.GetAnimDriver();
		animTreeDriverCreature.PresentLocomotion( Vector3.zero, false, fDeltaSeconds );
    }
    
    /// <summary>
    /// Being carried or impulsed keeps the state. Past that, a flyer stays while it still has
    /// stored movement potential, and a walker stays until it is on the ground.
    /// </summary>
    public override bool IsStateFinished()
    {
		if( m_owningBodyNPC.IsBeingCarried() )
		{
			return false;
		}
		if( m_owningBodyNPC.IsBeingImpulsed() )
		{
			return false;
		}
		
		if( m_owningBodyNPC.CanFly() )
		{
			// If still has TK influence, stay in carry state (even if not actively carried)
			return !m_owningBodyNPC.HasStoredMovementPotential();
		}
		else
		{
			return m_owningBodyNPC.IsOnGround();
		}
    }
        
    public override void OnExitState( FSMStateRequest pendingStateRequest )
    {
		AnimTreeDriverCreature animTreeDriverCreature = m_owningBodyNPC.GetAnimDriver();
        animTreeDriverCreature.TriggerLocomotion( false );
		
		BrainComponentAI brain = m_owningBodyNPC.GetBrain();
        brain.ReActivateBrain();
		
		// This stim is sent on every exit, whatever ended the state.
		brain.ReceiveBrainStim( new BrainStimGotThrown( WorldManager.s_PlayerBody ) );
    }
    
    //-------------------------------------------------------------------------
    public override bool IsAffectedByGravity() { return !m_owningBodyNPC.IsBeingCarried(); }
}
