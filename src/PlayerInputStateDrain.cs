/*
 * Starts a drain on entry when the current fill/drain target accepts one from the camera's
 * position, then stays until the drain input is released. While the state is active, the charge
 * input requests the charge state if the body was alive and well last frame, or otherwise shows a
 * status message.
 */
using UnityEngine;

public class PlayerInputStateDrain : PlayerInputState
{
	public class Request : FSMStateRequest
	{
		public Request() : base( typeof(PlayerInputStateDrain) )
		{}
	}
	
	public PlayerInputStateDrain()
	{}
	
	public override void InitializePlayerInputStateDerived()
	{}
	
	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		m_owningPlayerBrain.SetPlayerActionIntention( this, PlayerActionIntention.None );
		
		var fillDrainTarget = m_owningPlayerBrain.GetFillDrainTarget();
		if( fillDrainTarget != null && fillDrainTarget.CanStartDrain(WorldManager.s_worldCamera.transform.position) )
		{
			// The request passes null; the target check only decides whether a drain is requested
			// at all.
			m_owningPlayerBrain.m_playerBody.RequestDrain(null);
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
		return !TMCInputManager.IsAttemptingDrain();
	}
}
