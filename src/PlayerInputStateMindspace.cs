/*
 * Handles player input while in mindspace: a frob press requests a frob-only state, and otherwise
 * each tick turns the blood line off or hides it. The state stays while a mindspace transition is
 * in progress and ends once the mindspace UI reports the player is outside it.
 */
using UnityEngine;

public class PlayerInputStateMindspace : PlayerInputState
{
	public class Request : FSMStateRequest
	{
		public Request() : base( typeof(PlayerInputStateMindspace) )
		{}
	}
	
	public PlayerInputStateMindspace()
	{}
	
	public override void InitializePlayerInputStateDerived()
	{}
	
	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		m_owningPlayerBrain.SetPlayerActionIntention( this, PlayerActionIntention.Mindspace );
	}
	
	public override void TickState( float fDeltaSeconds )
	{
		bool isAttemptingFrob = TMCInputManager.IsAttemptingFrob();
		if( isAttemptingFrob )
		{
			m_owningPlayerBrain.m_playerInputFSM.RequestStateChange( new PlayerInputStateFrob.Request( PlayerInputStateFrob.Intention.FrobOnly ) );
			return;
		}
		
		// This follows the same blood line rule as the idle hand pose's fallback:
		// BloodLineOff(true) with the trap spray outside cutscenes, otherwise just stop drawing.
		if( !m_owningPlayerBrain.m_playerBody.m_InCutscene && !m_owningPlayerBrain.m_playerBody.m_InPartialCutscene && WorldManager.s_PlayerFunctionsScript.m_EquippedSpray == SpraySelection.Trap )
		{
			WorldManager.s_PlayerFunctionsScript.BloodLine.BloodLineOff( true );
		}
		else
		{
			WorldManager.s_PlayerFunctionsScript.BloodLine.drawLine = false;
		}
	}
	
	public override void OnExitState( FSMStateRequest pendingStateRequest )
	{}
	
	public override bool IsStateFinished()
	{
		// if we're currently transitioning, definitely not finished yet
		if( WorldManager.s_PlayerFunctionsScript.m_mindspaceTransitionInProgress )
		{
			return false;
		}
		
		bool tutorialPause; // unused
		// The tutorial-pause output is ignored; only the inside or outside result matters.
		bool isInMindSpace = MindSpaceUIManager.IsInsideMindSpace( out tutorialPause );
		return( !isInMindSpace );
	}
	
	public override string GetPlayerInputStateDebugInfo()
	{
		return "\n";
	}
}
