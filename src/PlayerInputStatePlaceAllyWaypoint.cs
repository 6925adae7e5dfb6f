/// <summary>
/// Sets the place-ally-waypoint intention on entry and keeps it while the fill input is held and
/// the body was alive and well last frame, ending as soon as either stops. While the state is
/// active, a charge press requests the charge state, or shows a status message if the body was not
/// alive and well.
/// </summary>
public class PlayerInputStatePlaceAllyWaypoint : PlayerInputState
{
	public class Request : FSMStateRequest
	{
		public Request() : base( typeof(PlayerInputStatePlaceAllyWaypoint) )
		{}
	}
	
	public PlayerInputStatePlaceAllyWaypoint()
	{}
	
	public override void InitializePlayerInputStateDerived()
	{}
	
	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		m_owningPlayerBrain.SetPlayerActionIntention( this, PlayerActionIntention.PlaceAllyWaypoint );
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
		// The life check means that dying during placement ends the state at the next finish
		// check.
		return ( !isAttemptingFill || !m_owningPlayerBrain.m_playerBody.WasAliveAndWellLastFrame() );
	}
	
	public override string GetPlayerInputStateDebugInfo()
	{
		return "\n";
	}
}
