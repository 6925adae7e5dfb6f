/*
 * Base class for every save/load state. It stores the owning manager before the subclass hook runs
 * and uses the concrete type as the state ID. By default a state accepts entry, never reports
 * finished and reports zero progress. It refuses interruption only by a request for its own type.
 */
using UnityEngine;


public abstract class TMCSaveLoadState : IFSMStateInterface
{
	public void InitializeSaveLoadState( SaveLoadManager owningSaveLoadManager )
	{
		m_owningSaveLoadManager = owningSaveLoadManager;
		// The manager is assigned first, so the subclass hook can already use
		// m_owningSaveLoadManager.
		InitializeSaveLoadStateDerived();
	}

	public virtual FSMUniqueStateID GetUniqueStateID()
	{
		return ( FSMUniqueStateID )( GetType() );
	}

	public virtual bool CanBeInterrupted( FSMStateRequest stateRequest )
	{
		// A request whose ID equals this state's own ID returns false, so a state cannot be
		// interrupted by a request for itself.
		return ( stateRequest.GetRequestID() != GetUniqueStateID() );
	}

	public virtual bool CanEnterState( FSMStateRequest stateRequest )
	{
		return true;
	}

	public virtual bool IsStateFinished()
	{
		return false;
	}

	public virtual float GetCompletionRatio()
	{
		return 0.0f;
	}

	public virtual string GetSaveLoadDebugInfo()
	{
		return string.Empty;
	}

	// IFSMStateInterface methods
	public abstract void OnEnterState ( FSMStateRequest stateRequest, IFSMStateInterface previousState );

	public abstract void TickState( float fDeltaSeconds );

	public abstract void OnExitState( FSMStateRequest pendingStateRequest );

	// Abstract implementations
	protected abstract void InitializeSaveLoadStateDerived();

	// ---------------- 
	// Member Variables
	// ---------------- 

	protected SaveLoadManager m_owningSaveLoadManager;
}
