using UnityEngine;
using System.Collections.Generic;

public class BodyFSM : DeferredFSM
{
	//-------------------------------------------------------------------------
	// Construction
	//-------------------------------------------------------------------------
	public BodyFSM( FSMStateRequest intialState ) : base( intialState ) { }
	
	/// <summary>
	/// Every state is bound to its owner before InitFSM so none is entered without an owning body.
	/// </summary>
	public void InitAndStartBodyFSM( BodyComponent owningBody, List<IFSMStateInterface> bodyStateVector )
	{
		foreach( BodyState bodyState in bodyStateVector )
		{
			bodyState.InitializeBodyState( owningBody );
		}
		
		InitFSM( bodyStateVector );
		BeginFSM();
	}
	
	public BodyState GetCurrentBodyState() { return m_pCurrentState as BodyState; }
	
	/// <summary>
	/// True only when the given state is current and no request is queued, so a pending change does
	/// not count as idle.
	/// </summary>
	public bool IsCurrentStateWithNoPendingRequests( BodyState idleState )
	{
		bool isIdle = ( m_PendingStateRequests.Count == 0 && m_pCurrentState == idleState );
		return isIdle;
	}
	
	/// <summary>
	/// Skipped while a request is pending or before the first state exists; the deferred call is
	/// expected when the next state is entered.
	/// </summary>
	public void OnBodyEnabled()
	{
		// Defer the OnBodyEnabled until the next state is entered if we have a pending state request.
		if( m_PendingStateRequests.Count > 0 )
		{
			return;
		}
		
		// We need to defer the OnBodyEnabled until the first state is entered.
		if( m_pCurrentState == null )
		{
			return;
		}
		
		GetCurrentBodyState().OnBodyEnabled();
	}
	
	/// <summary>
	/// Body FSMs accept every request here; filtering is left to each state's CanBeInterrupted and
	/// CanEnterState.
	/// </summary>
	protected override bool IsStateChangeAllowed( FSMStateRequest incomingStateRequest ) { return true; }

	public string DoBodyFSMDebugInfo()
	{
		string debugInfo = string.Empty;

		BodyState currentBodyState = GetCurrentBodyState();
		if( null != currentBodyState )		// e.g., shouldn't be null in delayed state transitions
		{
			debugInfo = "--- BODY STATE " + currentBodyState.GetType().Name + " ---\n";
			if( DebugConsoleScript.s_debugBodyStates )
			{
				debugInfo += currentBodyState.GetBodyStateDebugInfo();
			}
		}
		
		return debugInfo;
	}
	
	public void LateTickFSM( float deltaSeconds )
	{
		BodyState currentBodyState = GetCurrentBodyState();
		if( null != currentBodyState )
		{
			currentBodyState.LateTickState( deltaSeconds );
		}
	}
}
