/// <summary>
/// Base for every player input state: it stores the owning player brain and identifies a state by
/// its runtime type. By default a state can be interrupted by any request except one for itself,
/// always allows entry, and never finishes by itself. Subclasses supply their own setup, enter,
/// tick and exit steps.
/// </summary>
public abstract class PlayerInputState : IFSMStateInterface
{
	protected BrainComponentPlayer m_owningPlayerBrain;
	
	public void InitializePlayerInputState( BrainComponentPlayer owningPlayerBrain )
	{
		m_owningPlayerBrain = owningPlayerBrain;
		
		InitializePlayerInputStateDerived();
	}
	
	public FSMUniqueStateID GetUniqueStateID()
	{
		// The Type converts to FSMUniqueStateID, so each Request built with typeof of its state
		// matches that state's ID.
		return GetType();
	}

	public virtual bool CanBeInterrupted( FSMStateRequest stateRequest )
	{
		return( stateRequest.GetRequestID() != GetUniqueStateID() );
	}
	
	public virtual bool CanEnterState( FSMStateRequest stateRequest )
	{
		return true;
	}

	public virtual bool IsStateFinished()
	{
		return false;
	}

	public virtual string GetPlayerInputStateDebugInfo()
	{
		return "\n";
	}
	
	public abstract void InitializePlayerInputStateDerived();
	public abstract void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState );
	public abstract void TickState( float fDeltaSeconds );
	public abstract void OnExitState( FSMStateRequest pendingStateRequest );
}
