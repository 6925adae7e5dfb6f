/*
 * Default player input state that reads input each tick and dispatches it in a fixed priority
 * order: mindspace entry, cutscene lockout, inspect, options or escape menu, inventory, the
 * IsSkyBastard case, spray selection, throw, frob or pickup, then charge, fill and drain. Most
 * matches request another state and return at once. Ally cycling and the idle hand pose run only
 * when no earlier branch returned. The state never finishes on its own, so it leaves only when a
 * request replaces it, and on exit it releases any held ally-cycle input.
 */
using System.Collections.Generic;

using UnityEngine;

public class PlayerInputStateIdle : PlayerInputState
{
	public class Request : FSMStateRequest
	{
		public Request() : base( typeof(PlayerInputStateIdle) )
		{}
	}
	
	/// <summary>
	/// Seconds left before another equipment cycle is accepted; a value below zero means ready. It
	/// starts at 0, which is not below zero, so the first cycle needs at least one tick of
	/// countdown first.
	/// </summary>
	private float m_equipmentCycleInhibitor;
	
	public PlayerInputStateIdle()
	{}
	
	public override void InitializePlayerInputStateDerived()
	{}
	
	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		m_owningPlayerBrain.SetPlayerActionIntention( this, PlayerActionIntention.None );
	}
	
	static Dictionary<string,int> kb;
	
	public override void TickState( float fDeltaSeconds )
	{
		bool bTutorialPause;
		if( MindSpaceUIManager.IsInsideMindSpace( out bTutorialPause ) )
		{
			// This is checked before the cutscene test, so mindspace entry wins even during a
			// cutscene.
			m_owningPlayerBrain.m_playerInputFSM.RequestStateChange( new PlayerInputStateMindspace.Request() );
			return;
		}
		
		if( m_owningPlayerBrain.m_playerBody.m_InCutscene || m_owningPlayerBrain.m_playerBody.m_InPartialCutscene )
		{
			return; // do not respond to input when a cutscene is in progress
		}
		
		var fillDrainTarget = m_owningPlayerBrain.GetFillDrainTarget();
		// AttemptInspect runs only while the inspect input is active, and a successful inspect
		// consumes the tick.
		if( TMCInputManager.IsAttemptingInspect() && AttemptInspect( fillDrainTarget ) )
		{
			return;
		}
		
		GlobalManagers instance = GlobalManagers.GetInstance();
		if( TMCInputManager.IsAttemptingOptions() && !WorldManager.s_isWorldSimulationPaused && !instance.m_MindSpaceUIManager.IsMindspaceBlocked() )
		{
			bool bAllowMindspaceEscapeMenu = true;
			// Only the level named "0-TitleScreen" shows the options screen; every other level
			// opens the mindspace escape menu.
			switch( Application.loadedLevelName )
			{
				case "0-TitleScreen":
					bAllowMindspaceEscapeMenu = false;
					break;
				default:
					break;
			}
			
			if( bAllowMindspaceEscapeMenu )
			{
				MindSpaceUIManager.EnterMindspaceEscapeMenu();
			}
			else
			{
				instance.m_screenManager.ShowOptions();
			}
			
			return;
		}
		
		bool isPlayerInventoryAvailable = !MindSpaceUIManager.bInspectingPlayerInventory && WorldManager.s_playerInventory.m_playerInventoryEnabled;
		if( isPlayerInventoryAvailable && !instance.m_MindSpaceUIManager.IsMindspaceBlocked() && TMCInputManager.IsAttemptingInventory() )
		{
			WorldManager.s_PlayerFunctionsScript.EnterInventory();
			return;
		}
		
		// In this case only the walk toggle and frob-only requests are handled, with the toggle
		// taking precedence. Everything after this block is skipped.
		if( m_owningPlayerBrain.m_playerBody.IsSkyBastard() )
		{
			// we're dead, respond to limited input
			if( TMCInputManager.IsAttemptingSkyBastardWalkToggle() )
			{
				m_owningPlayerBrain.m_playerBody.ToggleSkyBastardWalkMode();
			} // even if we couldn't process the frob just now, don't frob anything else
			else if( TMCInputManager.IsAttemptingFrob() )
			{
				m_owningPlayerBrain.m_playerInputFSM.RequestStateChange( new PlayerInputStateFrob.Request( PlayerInputStateFrob.Intention.FrobOnly ) );
			}
			return;
		}
		
		bool isAlive = m_owningPlayerBrain.m_playerBody.WasAliveAndWellLastFrame();
		// Trap selection needs no life check, while waypoint selection and cycling require the
		// body to have been alive and well last frame.
		if( TMCInputManager.IsAttemptingSelectTrap() )
		{
			WorldManager.s_PlayerFunctionsScript.SetEquippedSpray( SpraySelection.Trap );
		}
		else if( isAlive && TMCInputManager.IsAttemptingSelectWaypointTool() )
		{
			WorldManager.s_PlayerFunctionsScript.SetEquippedSpray( SpraySelection.AllyWaypoint );
		}
		else if( isAlive && m_equipmentCycleInhibitor < 0.0f && TMCInputManager.IsAttemptingEquipmentCycle() )
		{
			WorldManager.s_PlayerFunctionsScript.CycleEquippedSpray();
			m_equipmentCycleInhibitor = 0.5f;
		}
		else
		{
			// The countdown also runs while the cycle input is held but still inhibited. Example:
			// after a cycle sets 0.5, at 60 fps it takes 31 such ticks to drop below zero.
			m_equipmentCycleInhibitor -= fDeltaSeconds;
		}
		
		
		// No Frob target, but a carried creature? Throw the carried creature!
		bool attemptingThrow = m_owningPlayerBrain.GetFrobTarget() == null
			&& null != m_owningPlayerBrain.m_playerBody.GetCarriedCreature()
			&& TMCInputManager.IsAttemptingThrow();
		if( attemptingThrow )
		{
			m_owningPlayerBrain.m_playerInputFSM.RequestStateChange( new PlayerInputStateThrow.Request() );
			return;
		}
		
		bool isAttemptingFrob = TMCInputManager.IsAttemptingFrob();
		bool isAttemptingPickup = TMCInputManager.IsAttemptingPickup();
		if( isAttemptingFrob || isAttemptingPickup )
		{
			// Both inputs pressed gives FrobOrPickup, pickup alone gives PickupOnly, and frob
			// alone gives FrobOnly.
			PlayerInputStateFrob.Intention frobIntention = PlayerInputStateFrob.Intention.FrobOrPickup;
			if( !isAttemptingFrob )
			{
				frobIntention = PlayerInputStateFrob.Intention.PickupOnly;
			}
			else if( !isAttemptingPickup )
			{
				frobIntention = PlayerInputStateFrob.Intention.FrobOnly;
			}
			m_owningPlayerBrain.m_playerInputFSM.RequestStateChange( new PlayerInputStateFrob.Request( frobIntention ) );
			return;
		}
		
		bool isAttemptingFill = TMCInputManager.IsAttemptingFill();
		bool isAttemptingDrain = TMCInputManager.IsAttemptingDrain();
		// Charge is checked before fill and drain, so holding charge together with either ignores
		// them.
		if( TMCInputManager.IsAttemptingCharge() && WorldManager.s_playerInventory.m_playerCanInspect )
		{
			if ( isAlive ) 
			{
				m_owningPlayerBrain.m_playerInputFSM.RequestStateChange( new PlayerInputStateCharge.Request() );
			}
			else
			{
				instance.m_screenManager.SetStatusMsg( TMCStrings.MapSummonWhileGhosted, 2.5f, null );
			}
			
			return;
		}
		else if( isAttemptingFill )
		{ // Attempting Fill or Drain against normal targets
			// Fill while not alive and well does nothing here, and so does any equipped spray
			// other than the two handled cases.
			if( isAlive )
			{
				switch( WorldManager.s_PlayerFunctionsScript.m_EquippedSpray )
				{
					case SpraySelection.AllyWaypoint:
						m_owningPlayerBrain.m_playerInputFSM.RequestStateChange( new PlayerInputStatePlaceAllyWaypoint.Request() );
						break;
					case SpraySelection.Trap:
						m_owningPlayerBrain.m_playerInputFSM.RequestStateChange( new PlayerInputStatePlaceTrap.Request() );
						break;
				}
			}
		}
		else if( isAttemptingDrain )
		{ // isAttemptingFill == false, Attempting Drain but not Fill
			// Unlike fill, drain has no life check.
			switch( WorldManager.s_PlayerFunctionsScript.m_EquippedSpray )
			{
				case SpraySelection.AllyWaypoint:
					m_owningPlayerBrain.m_playerInputFSM.RequestStateChange( new PlayerInputStateRemoveAllyWaypoint.Request() );
					break;
				case SpraySelection.Trap:
					// With the trap spray, draining an eligible target comes first. With no
					// eligible target, the remove-trap state is used only when the life pool
					// manager reports recallable traps.
					if( fillDrainTarget != null && fillDrainTarget.CanStartDrain(WorldManager.s_worldCamera.transform.position) )
					{
						m_owningPlayerBrain.m_playerInputFSM.RequestStateChange( new PlayerInputStateDrain.Request() );
					}
					else if( instance.m_LifePoolManager.HasRecallableTraps() )
					{ // DRAIN with NO target (i.e. away), and we have recall-able traps available
						m_owningPlayerBrain.m_playerInputFSM.RequestStateChange( new PlayerInputStateRemoveTrap.Request() );
					}
					break;
			}
		}
		
		
		// The fill and drain branches do not return, so ally cycling and the hand pose still run
		// on ticks where they requested a state.
		if( TMCInputManager.IsAttemptingCycleAlly() )
		{
			m_owningPlayerBrain.OnCycleAllyPress();
		}
		else
		{
			m_owningPlayerBrain.OnCycleAllyUnPressed();
		}
		
		PoseIdleHand( fillDrainTarget );
	}
	
	private void PoseIdleHand( FillDrainInterface fillDrainTarget )
	{
		// The blood line is aimed at the target's focal point when the body can spray and the
		// target accepts a fill or a drain. Otherwise the line goes off: through
		// BloodLineOff(true) outside cutscenes with the trap spray equipped, and by clearing
		// drawLine in every other case.
		if( fillDrainTarget != null && m_owningPlayerBrain.m_playerBody.CanSpray() )
		{
			bool tooLittleLifeForFill; // unused
			if( fillDrainTarget.CanStartFill( out tooLittleLifeForFill ) || fillDrainTarget.CanStartDrain( WorldManager.s_worldCamera.transform.position ) )
			{
				WorldManager.s_PlayerFunctionsScript.BloodLine.BloodLineOn( fillDrainTarget.GetFillDrainFocalPoint() );
				return;
			}
		}
		
		if( !WorldManager.s_PlayerBody.m_InCutscene && !WorldManager.s_PlayerBody.m_InPartialCutscene && WorldManager.s_PlayerFunctionsScript.m_EquippedSpray == SpraySelection.Trap )
		{
			WorldManager.s_PlayerFunctionsScript.BloodLine.BloodLineOff( true );
		}
		else
		{
			WorldManager.s_PlayerFunctionsScript.BloodLine.drawLine = false;
		}
	}
	
	/// <summary>
	/// Returns true whenever the target can be inspected from the camera position, even if no
	/// mindspace fly-in starts because the target is not a BodyComponent or has no behaviour
	/// capabilities. A true result still consumes the idle tick.
	/// </summary>
	private bool AttemptInspect( FillDrainInterface fillDrainTarget )
	{
		if( fillDrainTarget == null )
		{
			return false;
		}
		
		if( !WorldManager.s_playerInventory.m_playerCanInspect )
		{
			return false;
		}
		
		bool canBeInspected = fillDrainTarget.CanBeInspected( WorldManager.s_worldCamera.transform.position );
		if( canBeInspected )
		{
			var myBody = fillDrainTarget as BodyComponent;
			if( myBody )
			{
				var myBrain = myBody.GetBehaviorCapabilities( true );
				if( myBrain )
				{
					bool needStandIn = myBody.gameObject != myBrain.gameObject;
					WorldManager.s_PlayerFunctionsScript.StartCoroutine( WorldManager.s_PlayerFunctionsScript.MindSpaceFlyIn( myBrain, needStandIn, myBody ) );
				}
			}
		}
		
		return canBeInspected;
	}
	
	public override void OnExitState( FSMStateRequest pendingStateRequest )
	{
		m_owningPlayerBrain.OnCycleAllyUnPressed();
		// Releasing the cycle input on exit keeps a held press from staying active while another
		// state runs.
		m_owningPlayerBrain.ClearLingeringCycledAlly();
	}
	
	public override bool IsStateFinished()
	{
		// la la la I can't hear you fsm
		return false;
	}
	
	public override string GetPlayerInputStateDebugInfo()
	{
		return "\n";
	}
}
