/*
 * Runs a stationary body whose look depends on whether its attached behavior still has gameplay
 * value. A three-state body FSM moves between open, trapped and closed, and an embedded glitch
 * sphere is shown or hidden to match. AwakeBody finds the behavior, sets up the anim driver and
 * starts the FSM. StartBody, PostLoadBodyDerived and OnEndInspectionDerived then call
 * CheckForGlitchSphereAddOrRemove to choose the state again. Trap activation and deactivation
 * switch into or out of trapped only when the life pool manager agrees, and saving stores only
 * behavior data and the inspected flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class BodyComponentTampered : BodyComponent
{
	[SerializeField]
	private BodyStateTamperedOpen m_bodyStateOpen = new BodyStateTamperedOpen();
	[SerializeField]
	private BodyStateTamperedTrapped m_bodyStateTrapped = new BodyStateTamperedTrapped();
	[SerializeField]
	private BodyStateTamperedClosed m_bodyStateClosed = new BodyStateTamperedClosed();
	[HideInInspector]
	public SECTR_AudioSource m_tamperedAudio;
	[HideInInspector]
	public AnimTreeDriverTampered m_animTreeDriver = new AnimTreeDriverTampered();
	
	[System.NonSerialized]
	private BodyFSM m_tamperedBodyFSM = new BodyFSM(new BodyStateTamperedOpen.Request());
	[System.NonSerialized]
	private BehaviorComponent m_associatedBehavior = null;
	[System.NonSerialized]
	private GameObject m_embeddedGlitchSphere = null;
	/// <summary>
	/// Set at the end of every inspection, and saved and loaded. Once true, CanBeInspected returns
	/// true whenever the behavior has gameplay value.
	/// </summary>
	[System.NonSerialized]
	private bool m_hasBeenInspectedByPlayer = false;

	public override GroupID GetSelfIdentifierFromBody() { return null; }
	
	/// <summary>
	/// The name is shown in the open and trapped states and hidden once the body is closed.
	/// </summary>
	public override bool ShouldDisplayName() { return ( m_bodyStateClosed != m_tamperedBodyFSM.GetCurrentBodyState() ); }
	public override bool CanHaveNounTaken() { return false; }
	public override Vector3 GetHeadPosition() { return transform.position; }
	
	protected override void AwakeBody()
	{
		// A hand-placed child named glitch_sphere is picked up first, so
		// CheckForGlitchSphereAddOrRemove toggles that object instead of instantiating a new one.
		AttemptToAcquireManuallyPlacedEmbeddedGlitchSphere();
		m_tamperedAudio = GetComponent<SECTR_AudioSource>();
		
		Animator animator = transform.GetComponent<Animator>();
		if( null != animator )
		{
			animator.applyRootMotion = false;
			animator.updateMode = AnimatorUpdateMode.Normal;
		}
		
		m_animTreeDriver.InitializeAnimDriver( animator );
		
		// Tampered battery could either have a Com Tamp or a Com Pro
		m_associatedBehavior = GetComponent<BehaviorComTampered>();
		if( null == m_associatedBehavior )
		{
			m_associatedBehavior = GetComponent<BehaviorComPro>();
		}
		if( null != m_associatedBehavior )
		{
			// This body drives the behavior's awake and start steps, from AwakeBody here and from
			// StartBody.
			m_associatedBehavior.AwakeBehavior();
		}
		
		List<IFSMStateInterface> bodyStates = new List<IFSMStateInterface>();
		bodyStates.Add( m_bodyStateOpen );
		bodyStates.Add( m_bodyStateTrapped );
		bodyStates.Add( m_bodyStateClosed );
		// Each state is given this body as its owner before the FSM is initialized and started
		// with the list.
		m_tamperedBodyFSM.InitAndStartBodyFSM( this, bodyStates );	
	}
	
	protected override void StartBody()
	{
		GlobalManagers.GetInstance().m_WorldManager.RegisterBody( this );
		if( null != m_associatedBehavior )
		{
			m_associatedBehavior.StartBehavior();
			// This runs after StartBehavior, so HasGameplayValue is asked of the started behavior.
			CheckForGlitchSphereAddOrRemove();
		}
	}
	
	private void AttemptToAcquireManuallyPlacedEmbeddedGlitchSphere()
	{
		Transform embeddedGlitchSphereTransform = UtilityMethods.FindInChildren( transform, "glitch_sphere" );
		if( null != embeddedGlitchSphereTransform )
		{
			m_embeddedGlitchSphere = embeddedGlitchSphereTransform.gameObject;
		}
	}
	
	/// <summary>
	/// Chooses the FSM state from the behavior: no gameplay value gives closed, value plus
	/// ShouldBeTrapped gives trapped, and anything else gives open. For behaviors other than
	/// BehaviorComPro, it then makes the sphere's visibility match the gameplay value. For example,
	/// with value and no sphere, it instantiates the narrative thread manager's sphere at
	/// m_BodyCenter and parents it there. With no value and a visible sphere, it deactivates the
	/// sphere. A sphere is never destroyed, only toggled.
	/// </summary>
	private void CheckForGlitchSphereAddOrRemove()
	{
		if( null == m_associatedBehavior )
		{
			return;
		}
		
		// Check for gameplay behavior
		bool hasGameplayValue = m_associatedBehavior.HasGameplayValue();
		
		// If the tampered component has nothing of gameplay value, it should close shut forever
		if( !hasGameplayValue )
		{
			m_tamperedBodyFSM.RequestStateChange( new BodyStateTamperedClosed.Request() );
		}
		// Otherwise we're in play, we need to check for trap logic / trapped state:
		else if( GlobalManagers.GetInstance().m_LifePoolManager.ShouldBeTrapped( this ) )
		{
			// If trap logic demands it, we'll enter the trapped state
			m_tamperedBodyFSM.RequestStateChange( new BodyStateTamperedTrapped.Request() );
		}
		else
		{
			// By default, it will go into the open state
			m_tamperedBodyFSM.RequestStateChange( new BodyStateTamperedOpen.Request() );
		}
		
		// NOTE: below is for glitch sphere, which only ET1 Tampered Component will need
		if( m_associatedBehavior is BehaviorComPro )
		{
			return;
		}
		
		bool shouldHaveRingOfShame = ( null != m_embeddedGlitchSphere && m_embeddedGlitchSphere.activeInHierarchy );
		// Visibility is judged by activeInHierarchy, so a sphere hidden by an inactive parent
		// counts as not shown and gets SetActive(true).
		if( hasGameplayValue != shouldHaveRingOfShame )
		{
			if( hasGameplayValue )
			{
				if( null == m_embeddedGlitchSphere )
				{
					Transform bodyCenter = m_BodyCenter;
					m_embeddedGlitchSphere = Instantiate( GlobalManagers.GetInstance().m_narrativeThreadManager.m_glitchSphere, bodyCenter.position, bodyCenter.rotation ) as GameObject;
					m_embeddedGlitchSphere.transform.SetParent( bodyCenter );
				}
				m_embeddedGlitchSphere.SetActive( true );
			}
			else if( null != m_embeddedGlitchSphere )
			{
				m_embeddedGlitchSphere.SetActive( false );
			}
		}
	}
	
	/// <summary>
	/// True exactly when a behavior is attached and it has gameplay value, the same condition that
	/// keeps the body out of the closed state.
	/// </summary>
	public override bool CanBeTrapped()
	{
		if( null == m_associatedBehavior )
		{
			return false;
		}
		
		if( !m_associatedBehavior.HasGameplayValue() )
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Enters trapped only when the body is trappable, not already trapped, and the life pool
	/// manager wants it trapped; the middle check avoids requesting the state it is already in.
	/// </summary>
	public override void OnTrapActivation()
	{
		if( !CanBeTrapped() )
		{
			return;
		}
		
		if( IsTrapped() )
		{
			return;
		}
		
		if( !GlobalManagers.GetInstance().m_LifePoolManager.ShouldBeTrapped( this ) )
		{
			return;
		}
		
		m_tamperedBodyFSM.RequestStateChange( new BodyStateTamperedTrapped.Request() );
	}
	
	/// <summary>
	/// Leaves trapped only once the manager no longer wants it. It reopens if the behavior still
	/// has value and closes otherwise, the same choice CheckForGlitchSphereAddOrRemove makes.
	/// </summary>
	public override void OnTrapDeactivation()
	{
		if( !IsTrapped() )
		{
			return;
		}
		
		if( GlobalManagers.GetInstance().m_LifePoolManager.ShouldBeTrapped( this ) )
		{
			return;
		}
		
		if( CanBeTrapped() )
		{
			m_tamperedBodyFSM.RequestStateChange( new BodyStateTamperedOpen.Request() );
		}
		else
		{
			m_tamperedBodyFSM.RequestStateChange( new BodyStateTamperedClosed.Request() );
		}
	}
	
	public override BehaviorComponent GetBehaviorCapabilities( bool bUseGroupThink )
	{
		return m_associatedBehavior;
	}
	
	protected override void FirstUpdate()
	{
	}
	
	protected override void UpdateBodyDerived( float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused )
	{
		// The FSM is advanced only here and in LateUpdateBodyDerived; this body does no
		// fixed-update work.
		m_tamperedBodyFSM.TickFSM( scaledDeltaSeconds );
	}
		
	protected override void FixedUpdateBodyDerived( float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused )
	{
	}
	
	protected override void LateUpdateBodyDerived( float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused )
	{
		m_tamperedBodyFSM.LateTickFSM( scaledDeltaSeconds );
	}
		
	protected override void OnDisableBodyDerived()
	{
		WorldManager.s_PlayerBody.CheckForPlatformDetachment( transform );
	}
	
	protected override void OnEnableBodyDerived()
	{
	}
	
	protected override void OnDestroyBodyDerived()
	{
		GlobalManagers managers = GlobalManagers.GetInstance();
		managers.m_WorldManager.UnRegisterBody( this );
		
	}
	

 	/// <summary>
 	/// The behavior must have gameplay value. After that, any one of these allows inspection: god
 	/// mode, the SkyBastard input mode, an earlier inspection, or the trapped state. A normal
 	/// player can't inspect an open body that was never inspected.
 	/// </summary>
 	public override bool CanBeInspected( Vector3 inspectorPosition )
	{
		if( null == m_associatedBehavior )
		{
			return false;
		}
		
		// If there's no value, it can never be inspected
		if( !m_associatedBehavior.HasGameplayValue() )
		{
			return false;
		}
		
		// If it has value, god mode and sky bastard can always inspect it
		if( DebugConsoleScript.s_GodPlayerMode || WorldManager.s_PlayerInputScript.m_PlayerInputType == PlayerInputMode.SkyBastard )		
		{	
			return true;
		}
		
		// If it was inspected, you can always inspect it to retreive your book
		if( m_hasBeenInspectedByPlayer )
		{
			return true;
		}
		
		if( IsTrapped() )
		{
			return true;
		}

		return false;
	}
	
	public bool IsTrapped()
	{
		bool isInTrappedState = ( m_bodyStateTrapped == m_tamperedBodyFSM.GetCurrentBodyState() );
		return isInTrappedState;
	}
	
	public override bool IsGhosted() { return false; }
	public override bool ShouldBeGhosted() { return false; }
	
	public override bool IsIdle() { return true; }
    public override bool CanBePickedUp( bool PlayerGhosted ) { return false; }
    public override void BecomeGhosted( BodyComponentNPC perpetrator, bool instantly ) {}
	
	protected override string DoBodyDebugInfo()
	{
        UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, transform.position + transform.up, "Currently Debugging\n" + name, Color.cyan);
		string debugInfo = string.Empty;
		debugInfo += m_tamperedBodyFSM.DoBodyFSMDebugInfo();
		
		return debugInfo;
	}
	
	public override bool CanStartDrain( Vector3 DrainerPosition ) { return false; }
	public override void StartLifeDrain() {}
	protected override int DoLifeDrainDerived() { return 0; }
	public override void StopLifeDrain() {}
	
	protected override bool CanStartFillDerived() { return false; }
	public override void StartLifeFill() {}
	public override void StopLifeFill() {}
	protected override int DoLifeFillDerived() { return 0; }
	
	protected override void TakeDamageDerived( int damageAmount, BodyComponentNPC perpetrator, DamageType damageType, Vector3 impulse, float impulseDuration, bool shielded ) {}

	public override bool IsPlanted() { return true; }

	protected override bool CanBeTargetedByAI() { return false; }
    public override bool CanBeTargetedByPlayer() { return true; }
	
	protected override bool CanBeTeleportedByOtherDerived( BodyComponentNPC creatureWithTeleportOther ) { return false; }

	public override void OnBeginInspectionDerived( bool bBehaviorComesFromRemoteTarget )
	{
		// Don't do any of the following logic if we're inspecting this from the behaviors perspective of another creature
		// e.g. don't darken the book progress sprite for neo object stacking, or trigger playmaker events, etc.
		if( bBehaviorComesFromRemoteTarget )
		{
			return;
		}
		
		TriggerPlaymakerBodyEvent( PlaymakerBodyEventType.InspectionBegin );
	}
	
	/// <summary>
	/// Unlike the begin handler, this runs for remote inspections too. It chooses the state and
	/// sphere again and then marks the body as inspected.
	/// </summary>
	public override void OnEndInspectionDerived( bool bBehaviorComesFromRemoteTarget )
	{
		TriggerPlaymakerBodyEvent( PlaymakerBodyEventType.InspectionEnd );
		CheckForGlitchSphereAddOrRemove();
		m_hasBeenInspectedByPlayer = true;
	}
	
	public override bool IsOnGround() { return true; }
	
	/// <summary>
	/// The transform is not saved. PostLoadBodyDerived chooses the FSM state and sphere again from
	/// the loaded behavior instead of restoring them.
	/// </summary>
	public override bool ShouldSaveLoadTheTransform() { return false; }
	protected override void SaveBodyDerived( ES2Writer activeWriter, string savedInstanceID )
	{
		if( null != m_associatedBehavior )
		{
			m_associatedBehavior.SaveBehaviors( activeWriter, savedInstanceID );
		}
		
		// Body
		activeWriter.Write<bool>( m_hasBeenInspectedByPlayer, CreateSaveTag( savedInstanceID, "m_hasBeenInspectedByPlayer" ) );
	}
	
	protected override void PreLoadBodyDerived()
	{
		if( null != m_associatedBehavior )
		{
			m_associatedBehavior.PreLoadBehaviors();
		}	
	}
	
	/// <summary>
	/// The inspected flag is read under the same tag that SaveBodyDerived writes it with.
	/// </summary>
	protected override void LoadBodyDerived( ES2Reader activeReader, string savedInstanceID )
	{
		if( null != m_associatedBehavior )
		{
			m_associatedBehavior.LoadBehaviors( activeReader, savedInstanceID );
		}
		
		// Body
		m_hasBeenInspectedByPlayer = activeReader.Read<bool>( CreateSaveTag( savedInstanceID, "m_hasBeenInspectedByPlayer" ) );
	}
	
	protected override void PostLoadBodyDerived()	
	{
		if( null != m_associatedBehavior )
		{
			m_associatedBehavior.PostLoadBehaviors();
			CheckForGlitchSphereAddOrRemove();
		}
	}
	
	protected override bool CanBeFrobbedDerived( BodyComponent frobber )
	{
		// IsGhosted always returns false here, so every frobber is allowed.
		return( !IsGhosted() );
	}
	
	protected override bool CanBeAffectedByTractorBeam() { return false; }
}
