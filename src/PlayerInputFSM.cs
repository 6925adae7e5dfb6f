/*
 * Runs the player's input handling as a deferred state machine that starts in the idle state. Each
 * state gets the player brain before InitFSM and BeginFSM run, so states can use the brain from
 * their first entry. Every state change request is accepted, and the debug string names the
 * current state and appends that state's own details.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerInputFSM : DeferredFSM
{
	public PlayerInputFSM() : base(new PlayerInputStateIdle.Request())
	{}
	
	public void InitAndStartPlayerInputFSM( BrainComponentPlayer owningPlayerBrain, List<IFSMStateInterface> playerInputStateVector )
	{
		// The foreach casts each element to PlayerInputState, so any other IFSMStateInterface in
		// the list throws an InvalidCastException.
		foreach( PlayerInputState playerInputState in playerInputStateVector )
		{
			playerInputState.InitializePlayerInputState( owningPlayerBrain );
		}
		
		InitFSM( playerInputStateVector );
		
		BeginFSM();
	}
	
	public PlayerInputState GetCurrentPlayerInputState()
	{
		return m_pCurrentState as PlayerInputState;
	}
	
	// override FSMInstance
	protected override bool IsStateChangeAllowed( FSMStateRequest incomingStateRequest )
	{
		return true; // player always wants to change to the requesting state, there's currently no priority overriding
	}
	
	public string GetPlayerInputFSMDebugInfo()
	{
		string infoString = string.Empty;
		
		PlayerInputState currentInputState = GetCurrentPlayerInputState();
		if( currentInputState != null )
		{
			infoString += "=== PLAYER INPUT STATE "+currentInputState.GetType().Name+" ===\n";
			infoString += currentInputState.GetPlayerInputStateDebugInfo();
		}
		
		return infoString;
	}
}
