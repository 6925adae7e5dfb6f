/*
 * Keeps the player's charge intention active while the charge input is held. The state ends half a
 * second after the input is released, or at once when the body was not alive and well last frame.
 */
using UnityEngine;

public class PlayerInputStateCharge : PlayerInputState
{
	const float kChargeCooldownDuration = 0.5f;
	
	public class Request : FSMStateRequest
	{
		public Request() : base( typeof(PlayerInputStateCharge) )
		{}
	}
	
	private float m_chargeCooldownTimer;
	
	public PlayerInputStateCharge()
	{}
	
	public override void InitializePlayerInputStateDerived()
	{}
	
	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		m_owningPlayerBrain.SetPlayerActionIntention( this, PlayerActionIntention.Charge );
		// Starting the cooldown full means even a quick tap keeps the state for 0.5 s.
		m_chargeCooldownTimer = kChargeCooldownDuration;
	}
	
	public override void TickState( float fDeltaSeconds )
	{
		if( TMCInputManager.IsAttemptingCharge() )
		{
			m_owningPlayerBrain.SetPlayerActionIntention( this, PlayerActionIntention.Charge );
			m_chargeCooldownTimer = kChargeCooldownDuration;
		}
		else
		{
			m_owningPlayerBrain.SetPlayerActionIntention( this, PlayerActionIntention.None );
			// Example: after release at 60 fps the timer drops about 0.0167 per tick and passes
			// below zero after roughly 30 ticks; pressing again refills it to 0.5. The intention
			// is reset to None during the wait.
			m_chargeCooldownTimer -= fDeltaSeconds;
		}
	}
	
	public override void OnExitState( FSMStateRequest pendingStateRequest )
	{}
	
	public override bool IsStateFinished()
	{
		if( !m_owningPlayerBrain.m_playerBody.WasAliveAndWellLastFrame() )
		{
			return true;
		}
		
		// The test is strictly below zero, so a timer of exactly 0 still counts as running.
		return ( m_chargeCooldownTimer < 0.0f );
	}
	
	public override string GetPlayerInputStateDebugInfo()
	{
		return "ChargeCooldownTimer: " + m_chargeCooldownTimer.ToString( "0.0" ) + "\n";
	}
}
