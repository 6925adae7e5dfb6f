/*
 * Sets the remove-ally-waypoint intention on entry and keeps it until the drain input is released.
 * While the input is held, a charge press requests the charge state if the body was alive and well
 * last frame, or shows a status message otherwise.
 */
using UnityEngine;

public class PlayerInputStateRemoveAllyWaypoint : PlayerInputState
{
	public class Request : FSMStateRequest
	{
		public Request() : base( typeof(PlayerInputStateRemoveAllyWaypoint) )
		{}
	}
	
	public PlayerInputStateRemoveAllyWaypoint()
	{}
	
	public override void InitializePlayerInputStateDerived()
	{}
	
	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		m_owningPlayerBrain.SetPlayerActionIntention( this, PlayerActionIntention.RemoveAllyWaypoint );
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
		// Unlike the placing states, a body that stops being alive and well does not end this
		// state.
		bool isAttemptingDrain = TMCInputManager.IsAttemptingDrain();
		return( !isAttemptingDrain );
	}
	
	public override string GetPlayerInputStateDebugInfo()
	{
		return "\n";
	}
}
