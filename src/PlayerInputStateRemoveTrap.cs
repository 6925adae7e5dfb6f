/*
 * Clears the player's action intention and issues one remove-trap request on entry, then waits
 * until the drain input is released. The idle state enters it only when drain with the trap spray
 * has no eligible target and recallable traps exist. Charge input is handled as in the other input
 * states.
 */
using UnityEngine;

public class PlayerInputStateRemoveTrap : PlayerInputState
{
	public class Request : FSMStateRequest
	{
		public Request() : base( typeof(PlayerInputStateRemoveTrap) )
		{}
	}
	
	public PlayerInputStateRemoveTrap()
	{}
	
	public override void InitializePlayerInputStateDerived()
	{}
	
	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		m_owningPlayerBrain.SetPlayerActionIntention( this, PlayerActionIntention.None );
		// Only one request is made per press, since TickState never repeats it.
		m_owningPlayerBrain.m_playerBody.RequestRemoveTrap(null);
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
