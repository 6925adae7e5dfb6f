/*
 * Runs the save/load states as a deferred state machine. InitAndStartSaveLoadFSM gives each state
 * its owning manager before InitFSM and BeginFSM. Every incoming request is allowed here. Callers
 * can ask whether transitions are queued, read the current state and get a debug string built from
 * that state.
 */
using System.Collections.Generic;

public class TMCSaveLoadFSM : DeferredFSM
{
	public TMCSaveLoadFSM( FSMStateRequest intialState ) : base( intialState )
	{

	}

	public void InitAndStartSaveLoadFSM( SaveLoadManager owningManager, List<IFSMStateInterface> slStateVector )
	{
		// Each list entry is cast to TMCSaveLoadState, so an entry of any other IFSMStateInterface
		// type throws InvalidCastException.
		foreach( TMCSaveLoadState slState in slStateVector )
		{
			slState.InitializeSaveLoadState( owningManager );
		}

		InitFSM( slStateVector );
		BeginFSM();
	}

	public bool IsStateTransitionPending()
	{
		return ( 0 < m_PendingStateRequests.Count );
	}

	public TMCSaveLoadState GetCurrentSaveLoadState()
	{
		return m_pCurrentState as TMCSaveLoadState;
	}

	protected override bool IsStateChangeAllowed( FSMStateRequest incomingStateRequest )
	{
		return true;
	}

	public string GetSaveLoadFSMDebugInfo()
	{
		string debugInfo = string.Empty;

		TMCSaveLoadState currentState = GetCurrentSaveLoadState();
		if( null != currentState )
		{
			// An empty string is returned when no current state is set.
			debugInfo = "--- SAVELOAD STATE " + currentState.GetType().Name + " ---\n";
			debugInfo += currentState.GetSaveLoadDebugInfo();
		}

		return debugInfo;
	}
}
