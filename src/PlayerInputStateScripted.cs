/// <summary>
/// Input state that leaves the player idle: entering it sets the brain's action intention to None.
/// Ticking and exiting do nothing, and IsStateFinished always returns false, so the state never
/// ends on its own.
/// </summary>
public class PlayerInputStateScripted : PlayerInputState
{
	public class Request : FSMStateRequest
	{
		public Request()
			: base(typeof(PlayerInputStateScripted))
		{
		}
	}

	public override void InitializePlayerInputStateDerived()
	{
	}

	public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
	{
		m_owningPlayerBrain.SetPlayerActionIntention(this, PlayerActionIntention.None);
	}

	public override void TickState(float fDeltaSeconds)
	{
	}

	public override void OnExitState(FSMStateRequest pendingStateRequest)
	{
	}

	public override bool IsStateFinished()
	{
		return false;
	}

	public override string GetPlayerInputStateDebugInfo()
	{
		return "\n";
	}
}
