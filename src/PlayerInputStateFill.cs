/*
 * Requests a fill on the current fill/drain target as soon as the state is entered. While the fill
 * input stays held, it asks the NPC manager for a chain-fillable ally after 0.8 s and then every
 * 0.5 s, requesting a fill on each ally found. A charge press leaves for the charge state, as in
 * the other states. On exit, if the chain-fill tutorial has not been shown and an ally could be
 * chain-filled, that tutorial is offered.
 */
using UnityEngine;

public class PlayerInputStateFill : PlayerInputState
{
	const float kChainFillInitialDelay = 0.8f;
	const float kChainFillRepeatDelay = 0.5f;
	
	public class Request : FSMStateRequest
	{
		public Request() : base( typeof(PlayerInputStateFill) )
		{}
	}
	
	private float m_chainFillTimer;
	
	public PlayerInputStateFill()
	{}
	
	public override void InitializePlayerInputStateDerived()
	{}
	
	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		m_owningPlayerBrain.SetPlayerActionIntention( this, PlayerActionIntention.None );
		m_owningPlayerBrain.m_playerBody.RequestFill( m_owningPlayerBrain.GetFillDrainTarget() );
		m_chainFillTimer = kChainFillInitialDelay;
	}
	
	public override void TickState( float fDeltaSeconds )
	{
		if( TMCInputManager.IsAttemptingCharge() && WorldManager.s_playerInventory.m_playerCanInspect )
		{
			if ( m_owningPlayerBrain.m_playerBody.WasAliveAndWellLastFrame() ) 
			{
				m_owningPlayerBrain.m_playerInputFSM.RequestStateChange( new PlayerInputStateCharge.Request() );
			}
			else
			{
				GlobalManagers.GetInstance().m_screenManager.SetStatusMsg( TMCStrings.MapSummonWhileGhosted, 2.5f, null );
			}
			// Returning skips the chain-fill timer for this tick, so a charge press never triggers
			// an ally fill in the same frame.
			return;
		}
		
		m_chainFillTimer -= fDeltaSeconds;
		// Example: entered at t=0, scans happen near 0.8, 1.3 and 1.8 s for as long as the fill is
		// held.
		if( m_chainFillTimer < 0.0f )
		{
			var allyToFill = GlobalManagers.GetInstance().m_NPCManager.ScanForChainFillableAlly();
			// The scan may find no ally; the timer resets to the repeat delay either way, so the
			// next scan comes 0.5 s later.
			if( allyToFill )
			{
				m_owningPlayerBrain.m_playerBody.RequestFill( allyToFill );
			}
			
			m_chainFillTimer = kChainFillRepeatDelay;
		}
	}
	
	public override void OnExitState( FSMStateRequest pendingStateRequest )
	{
		TutorialManager tutorialManager = GlobalManagers.GetInstance().m_TutorialManager;
		if( !tutorialManager.HasTutorialBeenPresented( TutorialEnum.ChainFillGhostedAllies ) )
		{
			// This scan only decides whether to show the tutorial; no fill is requested on exit.
			var allyToFill = GlobalManagers.GetInstance().m_NPCManager.ScanForChainFillableAlly();
			if( allyToFill )
			{
				// hope we don't show 2 tutorials simultaneously
				tutorialManager.AttemptTutorialPresentation( TutorialEnum.ChainFillGhostedAllies, null, null );
			}
		}
	}
	
	public override bool IsStateFinished()
	{
		bool isAttemptingFill = TMCInputManager.IsAttemptingFill();
		return !isAttemptingFill;
	}
	
	public override string GetPlayerInputStateDebugInfo()
	{
		return "\n";
	}
}
