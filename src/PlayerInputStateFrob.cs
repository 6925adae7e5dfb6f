/// <summary>
/// Issues one frob request with the chosen intention on entry and does nothing per tick. It then
/// waits until the matching input is released: the frob input for FrobOnly, the pickup input for
/// PickupOnly, and both for FrobOrPickup.
/// </summary>
public class PlayerInputStateFrob : PlayerInputState
{
	public enum Intention
	{
		FrobOnly,
		PickupOnly,
		FrobOrPickup
	}
	
	public class Request : FSMStateRequest
	{
		/// <summary>
		/// Records which button combination opened the state; the requesting state sets it when it
		/// builds the request.
		/// </summary>
		public readonly Intention m_intention;
		
		public Request( Intention intention ) : base( typeof(PlayerInputStateFrob) )
		{
			m_intention = intention;
		}
	}
	
	private Intention m_intention;
	
	public PlayerInputStateFrob()
	{}
	
	public override void InitializePlayerInputStateDerived()
	{}
	
	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		m_owningPlayerBrain.SetPlayerActionIntention( this, PlayerActionIntention.FrobOrPickup );
		// The cast assumes every request for this state is a Request; any other FSMStateRequest
		// type gives null here and a NullReferenceException on the field read.
		m_intention = ( stateRequest as Request ).m_intention;
		
		m_owningPlayerBrain.m_playerBody.RequestFrob( null, m_intention );
	}
	
	public override void TickState( float fDeltaSeconds )
	{}
	
	public override void OnExitState( FSMStateRequest pendingStateRequest )
	{}
	
	public override bool IsStateFinished()
	{
		bool isAttemptingFrob = TMCInputManager.IsAttemptingFrob();
		switch( m_intention )
		{
			case Intention.FrobOnly:
				break;
			case Intention.PickupOnly:
				isAttemptingFrob = TMCInputManager.IsAttemptingPickup();
				break;
			case Intention.FrobOrPickup:
				// For FrobOrPickup the state holds while either button is still down.
				isAttemptingFrob |= TMCInputManager.IsAttemptingPickup();
				break;
		}
		
		return !isAttemptingFrob;
	}
	
	public override string GetPlayerInputStateDebugInfo()
	{
		return "\n";
	}
}
