/*
 * Decides on entry whether a fill press becomes a fill or a trap placement. If the current target
 * can start a fill, it requests the fill state instead and sets no intention here. Otherwise it
 * sets the place-trap intention, unless the target is a ghosted static body that cannot be filled;
 * then it shows a message and places nothing. The state ends when the fill input is released or
 * the body was not alive and well last frame, and charge input works as in the other states.
 */
using UnityEngine;

public class PlayerInputStatePlaceTrap : PlayerInputState
{
	public class Request : FSMStateRequest
	{
		public Request() : base( typeof(PlayerInputStatePlaceTrap) )
		{}
	}
	
	public PlayerInputStatePlaceTrap()
	{}
	
	public override void InitializePlayerInputStateDerived()
	{
	}
	
	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		var fillDrainTarget = m_owningPlayerBrain.GetFillDrainTarget();
		// Initialised because CanStartFill is skipped when there is no target, which would leave
		// the out value unassigned.
		bool tooLittleLifeForFill = false;
		bool canBeFilled = fillDrainTarget != null && fillDrainTarget.CanStartFill( out tooLittleLifeForFill );
		if( canBeFilled )
		{
			m_owningPlayerBrain.m_playerInputFSM.RequestStateChange( new PlayerInputStateFill.Request() );
			// Returning here leaves the intention unset; the fill state sets None on its own
			// entry.
			return;
		}
		
		bool allowPlace = true;
		var bodyTarget = fillDrainTarget as BodyComponent;
		// The as-casts give null for targets that are not bodies, so these messages only apply to
		// ghosted bodies.
		if( bodyTarget && bodyTarget.IsGhosted() )
		{
			var staticTarget = bodyTarget as BodyComponentStatic;
			if( staticTarget && !staticTarget.m_canBeFilled )
			{
				GlobalManagers.GetInstance().m_screenManager.SetStatusMsg( TMCStrings.FILL_UNFILLABLE, 2.5f, fillDrainTarget.GetOwningObject() );
				allowPlace = false;
			}
			else if( tooLittleLifeForFill )
			{
				GlobalManagers.GetInstance().m_screenManager.SetStatusMsg( TMCStrings.FILL_NOT_ENOUGH_LIFE, 2.5f, fillDrainTarget.GetOwningObject() );
			}
		}
		
		if( allowPlace )
		{
			m_owningPlayerBrain.SetPlayerActionIntention( this, PlayerActionIntention.PlaceTrap );
		}
	}
	
	public override void TickState( float fDeltaSeconds )
	{
		if( TMCInputManager.IsAttemptingCharge() && WorldManager.s_playerInventory.m_playerCanInspect )
		{
			if ( m_owningPlayerBrain.m_playerBody.WasAliveAndWellLastFrame() ) 
			{
				m_owningPlayerBrain.m_playerInputFSM.RequestStateChange( new PlayerInputStateCharge.Request() );
			}
			else
			{
				GlobalManagers.GetInstance().m_screenManager.SetStatusMsg( TMCStrings.MapSummonWhileGhosted, 2.5f, null );
			}
			
			return;
		}
	}
	
	public override void OnExitState( FSMStateRequest pendingStateRequest )
	{}
	
	public override bool IsStateFinished()
	{
		bool isAttemptingFill = TMCInputManager.IsAttemptingFill();
		return ( !isAttemptingFill || !m_owningPlayerBrain.m_playerBody.WasAliveAndWellLastFrame() );
	}
	
	public override string GetPlayerInputStateDebugInfo()
	{
		return "\n";
	}
}
