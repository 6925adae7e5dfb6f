/// <summary>
/// Input state for a throw: entering it sets the brain's action intention to Throw and asks the
/// player body to throw with a null argument. The state reports itself finished once the body
/// carries no creature or the throw input is no longer held.
/// </summary>
public class PlayerInputStateThrow : PlayerInputState
{
	public class Request : FSMStateRequest
	{
		public Request()
			: base(typeof(PlayerInputStateThrow))
		{
		}
	}

	public override void InitializePlayerInputStateDerived()
	{
	}

	public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
	{
		m_owningPlayerBrain.SetPlayerActionIntention(this, PlayerActionIntention.Throw);
		m_owningPlayerBrain.m_playerBody.RequestThrow(null);
	}

	public override void TickState(float fDeltaSeconds)
	{
	}

	public override void OnExitState(FSMStateRequest pendingStateRequest)
	{
	}

	public override bool IsStateFinished()
	{
		return !(null != m_owningPlayerBrain.m_playerBody.GetCarriedCreature() && TMCInputManager.IsAttemptingThrow());
	}

	public override string GetPlayerInputStateDebugInfo()
	{
		return "\n";
	}
}
