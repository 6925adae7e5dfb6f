using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;


public class BrainComponentAI : BrainComponent
{
    public const float kAllyAwarenessRadius = 15f;

    private const float kSteeringStrengthDeadzoneThreshold = 0.42f;
    private const float kSteeringStrengthRotationThreshold = 0.42f;

    private const float kAllyTeleportWait = 8f;

	private List<BrainStim>.Enumerator m_stimQueueEnumerator;

    public GameObject m_home;

    //-----------------------------------------

    [SerializeField]
    private bool m_alwaysInHighLODMode;

    [Tooltip("In Redux, we want DemoHero to not fight creatures if they are allied to him")]
    public bool m_leaveLoyalistsAlone;

    private bool m_wasBrainSentientAndActiveLastFrame;

    [HideInInspector]
    public BodyComponentNPC m_body;

    private GameObject m_AITarget;

    //----------------------------------------

    [SerializeField]
    MentalStatePatrol m_mentalStatePatrol = new MentalStatePatrol();
    [SerializeField]
    MentalStateWaypoints m_mentalStateWaypoints = new MentalStateWaypoints();
    [SerializeField]
    MentalStateCombat m_mentalStateCombat = new MentalStateCombat();
    [SerializeField]
    MentalStateFollow m_mentalStateFollow = new MentalStateFollow();
    [SerializeField]
    MentalStateSearch m_mentalStateSearch = new MentalStateSearch();
    [SerializeField]
    MentalStateLookAt m_mentalStateLookAt = new MentalStateLookAt();
    [SerializeField]
    MentalStateScripted m_mentalStateScripted = new MentalStateScripted();

    //-----------------------------------------

    [SerializeField]
    SteeringInfluencePathfinding m_pathfindingInfluence = new SteeringInfluencePathfinding();
    [SerializeField]
    SteeringInfluenceFormation m_formationSteeringInfluence = new SteeringInfluenceFormation();
    [SerializeField]
    SteeringInfluenceAvoidance m_avoidanceSteeringInfluence = new SteeringInfluenceAvoidance();

    private List<SteeringInfluence> m_steeringInfluences;
    private List<SteeringInfluence>.Enumerator m_steeringInfluencesIterator;

    private Vector3 m_movementIntention = Vector3.zero;

    private Vector3 m_cachedAvoidanceIntention;
    private Vector3 m_cachedPathingIntention;
    private Vector3 m_smoothedPathingIntention;

    private Quaternion m_ambientRotation = Quaternion.identity;
    private float m_ambientRotationFocusTimer = -1.0f;

    private float m_movementSpeedMultiplier = 1.0f;
    private float m_turnSpeedMultiplier = 1.0f;

    //-----------------------------------------
    // my mind is like!

    [HideInInspector]
    public AIBrainFSM m_aiBrainFSM = new AIBrainFSM();

    //-----------------------------------------

    private float m_fAllyTeleportTimer;

    private Type m_lastStimHandled = typeof(BrainStim);
    private List<BrainStim> m_stimQueue = new List<BrainStim>();
	private List<BrainStim> m_stimQueueForProcessing = new List<BrainStim>();
    private Dictionary<Type, StimFilter> m_StimFilterMap = new Dictionary<Type, StimFilter>();

    [NonSerialized]
    private List<TMCBrainEventListener> m_brainEventListeners = new List<TMCBrainEventListener>();
    [NonSerialized]
    private List<TMCBrainEventListener>.Enumerator m_brainEventListenersIterator;

    [NonSerialized]
    private List<BodyComponentNPC> m_perceivedCreatures = new List<BodyComponentNPC>();

    [SerializeField]
    private TMCAIKnowledge m_aiKnowledge = new TMCAIKnowledge();

    GraphNode m_cachedNearestNodeToSelf;

    //-----------------------------------------

    Vector3 m_naturalHomeLocation;
    Quaternion m_naturalHomeRotation;

    float m_timeSinceLastThought;

    AllyWaypoint m_appleTarget;

    BodyComponent m_factionEnemyBody;
    BodyComponent m_personalEnemyBody;

    float m_elapsedCombatTime;
    bool m_currentlyFavoringPersonalEnemy;

    BodyComponent m_allyBody;
    BodyComponent m_lastKnownAllyBody;

    bool m_bCanSeeCurrentTarget;

    bool m_doThink;

    [SerializeField]
    bool m_doAdjustmentHops = true;
    float m_timeBeforeAdjustmentHopsAreAllowed;
    [NonSerialized]
    bool m_rotationFromMovementAllowed = false;
    [NonSerialized]
    float m_movementAccumulatorForRotation;

    bool m_isSkyBastard;

    //-----------------------------------------

    [Tooltip("Defend creatures allied to me even if I am not allied to it. You want this to be true for Old Pro")]
    public bool m_defendPets;

    public static NNConstraint s_defaultPathingConstraint = NNConstraint.Default;

	static RangedFloat kMinLookDuration = new RangedFloat(1.0f, 2.0f);

    public override void InitBrainDerived()
    {
		m_StimFilterMap.Clear ();
        RegisterStimDelegate(typeof(BrainStimAttacked), new StimFilter(StimFilterOnAttacked));
        RegisterStimDelegate(typeof(BrainStimTaunt), new StimFilter(StimFilterOnTaunt));
        RegisterStimDelegate(typeof(BrainStimEnemyConfirmed), new StimFilter(StimFilterOnEnemyConfirmed));
        RegisterStimDelegate(typeof(BrainStimPathingFail), new StimFilter(StimFilterPathingFail));
        RegisterStimDelegate(typeof(BrainStimTrapImpulse), new StimFilter(StimFilterTrapImpulse));
        RegisterStimDelegate(typeof(BrainStimPlayerTeleported), new StimFilter(StimFilterPlayerTeleported));
        // Visuals
        RegisterStimDelegate(typeof(BrainStimGotThrown), new StimFilter(StimFilterGotThrown));
        RegisterStimDelegate(typeof(BrainStimWitnessThrown), new StimFilter(StimFilterWitnessThrown));
        RegisterStimDelegate(typeof(BrainStimNoise), new StimFilter(StimFilterGotTouched));
        // Allies
        RegisterStimDelegate(typeof(BrainStimAllyHerald), new StimFilter(StimFilterAllyHerald));
        RegisterStimDelegate(typeof(BrainStimAllyGreet), new StimFilter(StimFilterAllyGreet));
        RegisterStimDelegate(typeof(BrainStimAllyKilledYourEnemy), new StimFilter(StimFilterAllyKilledYourEnemy));
        RegisterStimDelegate(typeof(BrainStimAllyDied), new StimFilter(StimFilterAllyDied));
        RegisterStimDelegate(typeof(BrainStimYouKilledMe), new StimFilter(StimFilterYouKilledMe));
        // Waypoints
        RegisterStimDelegate(typeof(BrainStimAllyWaypointRemoval), new StimFilter(StimFilterAllyWaypointRemoval));

		//-----------------------------

		m_body = GetComponent<BodyComponentNPC> ();

        m_steeringInfluences = new List<SteeringInfluence>();
        m_steeringInfluences.Add(m_pathfindingInfluence);
        m_steeringInfluences.Add(m_formationSteeringInfluence);
        m_steeringInfluences.Add(m_avoidanceSteeringInfluence);

		m_steeringInfluencesIterator = m_steeringInfluences.GetEnumerator ();

		while(m_steeringInfluencesIterator.MoveNext())
        {
            m_steeringInfluencesIterator.Current.InitSteeringInfluence(this);
        }

        m_aiKnowledge.InitKnowledge(this);

        // Random initial cooldown so creatures spawned together do not all hop at the same moment.
        m_timeBeforeAdjustmentHopsAreAllowed = UnityEngine.Random.Range(1.0f, 8.0f);

        m_cachedPathingIntention = Vector3.zero;
        m_smoothedPathingIntention = Vector3.zero;
        m_cachedAvoidanceIntention = Vector3.zero;

        m_movementIntention = Vector3.zero;

        m_timeSinceLastThought = 0.0f;

        m_naturalHomeLocation = transform.position;
        m_naturalHomeRotation = transform.rotation;

        // Needs an active pathfinding graph at init; ThinkSteering guards this call, this one does
        // not.
        m_cachedNearestNodeToSelf = AstarPath.active.GetNearest(transform.position, s_defaultPathingConstraint).node;

		List<IFSMStateInterface> states = new List<IFSMStateInterface> ();
		states.Add (m_mentalStatePatrol);
		states.Add (m_mentalStateWaypoints);
		states.Add (m_mentalStateCombat);
		states.Add (m_mentalStateFollow);
		states.Add (m_mentalStateSearch);
		states.Add (m_mentalStateLookAt);
		states.Add (m_mentalStateScripted);

        // The FSM is ticked once with zero time so the first state is entered before the first
        // update.
        m_aiBrainFSM.InitAndStartBrainFSM(this, states);
        m_aiBrainFSM.TickFSM(0.0f);

        m_wasBrainSentientAndActiveLastFrame = false;

        m_isSkyBastard = m_body.GetBehaviorCapabilities() is BehaviorComSkyBastard;
    }

    public void ResetNaturalHome()
    {
        m_naturalHomeLocation = transform.position;
        m_naturalHomeRotation = transform.rotation;
    }

    //interface methods
    /////////////////////////
    public void RegisterBrainEventListener(TMCBrainEventListener brainEventListener)
    {
        // Duplicate registrations are ignored, so a listener is notified at most once per event.
        if (!m_brainEventListeners.Contains(brainEventListener))
            m_brainEventListeners.Add(brainEventListener);
    }

    public void UnRegisterBrainEventListener(TMCBrainEventListener brainEventListener)
    {
        m_brainEventListeners.Remove(brainEventListener);
    }

    protected override void DeActivateBrainDerived()
    {
        m_body.CancelAbilityUsage();
        WorldManager.s_PlayerBrain.AcknowledgeApathy(this);
        m_aiBrainFSM.RequestStateChange(new MentalStatePatrol.Request());
        m_aiBrainFSM.TickFSM(0.0f);
    }

    public void GetHomeLocationAndRotation(out Vector3 homeLocation, out Quaternion homeRotation)
    {
        // If you're a team player then you can also ally your own home
        if ((WorldManager.s_PlayerBody == m_allyBody) && m_body.CanNavigate())
        {
            // Flyers and bodies that were not alive and well last frame track the ally's collider
            // center; others use the player's last confirmed ground position so the home stays on
            // walkable ground.
            bool followPlayerPositionDirectly = m_body.CanFly() || (!m_body.WasAliveAndWellLastFrame());
            homeLocation = followPlayerPositionDirectly ? m_allyBody.GetColliderCenter() : WorldManager.s_PlayerBody.GetLastConfirmedGroundPosition();
            homeRotation = m_allyBody.transform.rotation;
        }
        else if (null == m_home)
        {
            homeLocation = m_naturalHomeLocation;
            homeRotation = m_naturalHomeRotation;
        }
        else
        {
            homeLocation = m_home.transform.position;
            homeRotation = m_home.transform.rotation;
        }
    }

    public GraphNode GetNearestNodeToSelf()
    {
        return m_cachedNearestNodeToSelf;
    }

    public bool IsNearWalkableSurface()
    {
        return (m_cachedNearestNodeToSelf != null) && m_cachedNearestNodeToSelf.Walkable;
    }


    //------------------

    private void ThinkSteering(float fSecondsSinceLastThought)
    {
        if (null != AstarPath.active)
            m_cachedNearestNodeToSelf = AstarPath.active.GetNearest(transform.position, s_defaultPathingConstraint).node;

        //------

        if(!m_body.CanNavigate())
            return;

		m_steeringInfluencesIterator = m_steeringInfluences.GetEnumerator ();
		while(m_steeringInfluencesIterator.MoveNext())
        {
			m_steeringInfluencesIterator.Current.ThinkSteeringInfluence(fSecondsSinceLastThought);
        }

        // Adjust state used to control whether or not I should rotate to my last movement direction while I'm hanging out
        {
            // Strong movement enables rotating toward the movement direction for the next 0.8
            // seconds of thinking after the movement fades.
            if (m_movementIntention.magnitude > kSteeringStrengthRotationThreshold)
            {
                m_rotationFromMovementAllowed = true;
                m_movementAccumulatorForRotation = 0.8f;
            }
            else
            {
                m_movementAccumulatorForRotation -= fSecondsSinceLastThought;
                if (m_movementAccumulatorForRotation < 0.0f)
                {
                    m_movementAccumulatorForRotation = 0.0f;
                    m_rotationFromMovementAllowed = false;
                }
            }
        }

        // Following this, I'll do some physical probing to see if I should be hopping or something to get to where I want to be
        ThinkAboutHopping(fSecondsSinceLastThought);
    }

    private void ThinkAboutHopping(float fSecondsSinceLastThought)
    {
        // flyers should be able to move under their own power, so no consideration needed
        bool canNavigate = m_body.CanNavigate();
        bool canFly = canNavigate && m_body.CanFly();

        // Hopping is only considered for grounded, idle, non-flying bodies that are not on a
        // moving platform, have no active velocity motors and are not avoiding an edge.
        if (false == canFly && false == m_body.IsStandingOnMovingPlatform() && m_body.IsOnGround() && m_body.IsIdle() && !m_body.HasActiveVelocityMotors() && !IsAvoidingEdge())
        {
            bool shouldHop = false; // We need to think this over

            Vector3 pathSteerDir = m_movementIntention;
            pathSteerDir.y = 0.0f;
            float pathSteerMagnitude = pathSteerDir.magnitude;

            // 1) If I'm going crazy to get somewhere but I'm bumping into something then I need to jump to continue my plan
            if (!shouldHop && pathSteerMagnitude > kSteeringStrengthRotationThreshold && m_body.IsBumpingAgainstSomething())
            {
                shouldHop = true;
                pathSteerDir.Normalize();
            }

            // 2) If my last destination is behind me then I should rotate to it, but it's a pain to rotate on the strafed axis except during a hop.
            if (!shouldHop && m_doAdjustmentHops)
            {
                // pathSteerDir is recomputed here because the bump check above may have normalized
                // it.
                pathSteerDir = m_movementIntention;
                pathSteerDir.y = 0.0f;
                pathSteerMagnitude = pathSteerDir.magnitude;

                if (pathSteerMagnitude > 0.8f)
                {
                    float steeringBackwardCheck = Vector3.Dot(pathSteerDir, transform.forward);
                    // A dot product below -0.1 means the intended direction is behind the body;
                    // such adjustment hops also require the random cooldown to have expired.
                    bool goIndependentOfCamera = steeringBackwardCheck < -0.1f;

                    if (goIndependentOfCamera && m_timeBeforeAdjustmentHopsAreAllowed < 0.0f)
                    {
                        shouldHop = true;
                    }
                }
            }

            // Do the hop
            if (shouldHop)
            {
                m_body.DoHop(pathSteerDir, 10.0f, 10.0f);
                // Each hop restarts a random 1 to 8 second cooldown; without a hop the cooldown
                // ticks down only while these conditions hold.
                m_timeBeforeAdjustmentHopsAreAllowed = UnityEngine.Random.Range(1.0f, 8.0f); // random time between hops
            }
            else
            {
                m_timeBeforeAdjustmentHopsAreAllowed -= fSecondsSinceLastThought;
            }
        }
    }

    // Should be called every frame
    private void UpdateSteering(float deltaTime)
    {
        if(!m_body.CanNavigate())
        {
            m_cachedPathingIntention = Vector3.zero;
            m_smoothedPathingIntention = Vector3.zero;
            m_cachedAvoidanceIntention = Vector3.zero;
            m_movementIntention = Vector3.zero;
            return;
        }

        m_steeringInfluencesIterator = m_steeringInfluences.GetEnumerator ();
        while(m_steeringInfluencesIterator.MoveNext())
        {
            m_steeringInfluencesIterator.Current.UpdateSteeringInfluence(deltaTime);
        }

        // Get sum impetus direction from Avoidance and Formation
        Vector3 sumImpetus = Vector3.zero;

        // Avoidance
        {
            m_cachedAvoidanceIntention = m_avoidanceSteeringInfluence.GetSteeringValue();
            sumImpetus += m_cachedAvoidanceIntention;
        }

        // 2) Get the intent from the formation
        Vector3 formationSteeringVector = m_formationSteeringInfluence.GetSteeringValue();
        bool canFly = m_body.CanFly();

        // If we are not flying, then we want to search to make sure
        // that our desired steering vector doesn't collide with the
        // avoidance vector, since that means we're running into a wall.
        if (!canFly)
            UtilityMethods.EnsureSteeringVectorDirectionAgreement(ref formationSteeringVector, m_cachedAvoidanceIntention);

        sumImpetus += formationSteeringVector;

        // 3) If we're not flying, do a few extra checks to make sure
        // there's actually ground where we're planning on going, or we'll fall to our death
        if (!canFly && sumImpetus.sqrMagnitude > 0.01f)
        {
            Vector3 checkForGroundNode = transform.position + 3 * sumImpetus.normalized;
            if (!UtilityMethods.CheckForGroundUnderneath(ref checkForGroundNode, 5, 1))
            {
                sumImpetus = Vector3.zero;
            }
        }

        // 4) Update our computed direction with the real influence that our pathfinding wants us to move in
        m_cachedPathingIntention = m_pathfindingInfluence.GetSteeringValue();
        sumImpetus += m_cachedPathingIntention;

        // Sums longer than 1 are normalized, so the intention never exceeds unit length; shorter
        // sums keep their reduced strength.
        float combinedSteeringStrength = sumImpetus.sqrMagnitude;
        if (combinedSteeringStrength > 1.0f)
        {
            sumImpetus.Normalize();
        }

        // Frame-rate scaled blend: at 60 fps 8*0.0167 is about 0.13, clamped to at least 0.01 and
        // at most 1, so very slow frames snap straight to the target.
        float painterBlend = Mathf.Clamp(8.0f * deltaTime, 0.01f, 1.0f);

        m_movementIntention = Vector3.Slerp(m_movementIntention, sumImpetus, painterBlend);

        // The pathing intention used for looking around blends at half the rate, so the head moves
        // more smoothly than the body.
        m_smoothedPathingIntention = Vector3.Slerp(m_smoothedPathingIntention, m_cachedPathingIntention, 0.5f * painterBlend);

        float movementSpeedTarget = 1.0f;
		MentalState currentMentalState = m_aiBrainFSM.GetCurrentMentalState();
		switch (currentMentalState.GetMentalStateMovementSpeed())
        {
        case MovementSpeed.Stand: movementSpeedTarget = 0.0f; break;
        case MovementSpeed.Walk: movementSpeedTarget = 0.5f; break;
        case MovementSpeed.Jog: movementSpeedTarget = 0.8f; break;
        default:
        case MovementSpeed.Run: movementSpeedTarget = 1.0f; break;
        }

        // Interpolate...
        m_movementSpeedMultiplier = Mathf.Lerp(m_movementSpeedMultiplier, movementSpeedTarget, painterBlend);

        // Turning never drops below 15 percent speed, even while standing.
        float turnSpeedTarget = Mathf.Max(0.15f, m_movementSpeedMultiplier);

        m_turnSpeedMultiplier = Mathf.Lerp(m_turnSpeedMultiplier, turnSpeedTarget, painterBlend);
    }

    public Vector3 GetAvoidanceDirection()
    {
        return m_cachedAvoidanceIntention;
    }

    public bool IsAvoidingEdge()
    {
        return m_avoidanceSteeringInfluence.IsAvoidingEdge();
    }

    // Stim Filters /////////////////////////////////////////
    private void RegisterStimDelegate(Type stimType, StimFilter stimFilter)
    {
        m_StimFilterMap.Add(stimType, stimFilter);
    }

    //////////
    private bool GetStimFilter(Type stimType, out StimFilter stimFilter)
    {
        return (m_StimFilterMap.TryGetValue(stimType, out stimFilter));
    }

    //////////
    private void ProcessStims()
    {
		MentalState currentMentalState = m_aiBrainFSM.GetCurrentMentalState();
        if (currentMentalState == null)
            return;

        // swap lists
		List<BrainStim> temp = m_stimQueueForProcessing;
        // Swap the two queues so stims received while handlers run land in the other list;
        // handlers that call ReceiveBrainStim on this brain never modify the list being
        // enumerated.
        m_stimQueueForProcessing = m_stimQueue;
        m_stimQueue = temp;

        m_stimQueueEnumerator = m_stimQueueForProcessing.GetEnumerator();
        while(m_stimQueueEnumerator.MoveNext())
        {
            BrainStim brainStim = m_stimQueueEnumerator.Current;
			Type runtimeType = brainStim.GetType ();
			StimFilter stimFilter;
			if(GetStimFilter(runtimeType, out stimFilter))
            {
                // Call the brain's handler first
                if (stimFilter(brainStim))
                {
                    m_lastStimHandled = brainStim.GetType();
                }
            }

			// The state's filter runs for every stim type, even when the brain's own filter has
			// already handled it; both may fire for one stim.
			if (currentMentalState.GetStimFilter (runtimeType, out stimFilter)) 
			{
				// Then the state's handler
				if(stimFilter (brainStim))
				{
					m_lastStimHandled = brainStim.GetType ();
				}
			}
        }
		// Clearing only the processing list keeps anything queued during this pass for the next
		// frame.
		m_stimQueueForProcessing.Clear ();
    }

    /////////////////////////
    public override void UpdateBrain(float deltaTime)
    {
        // Read last frame's flag before it is overwritten, so the transition from sentient and
        // active to not can be detected once.
        bool wasBrainSentientAndActiveLastFrame = m_wasBrainSentientAndActiveLastFrame;
        m_wasBrainSentientAndActiveLastFrame = IsBrainActive() && m_body.IsSentient(); // sentience can change any time the level changes

        if (!m_wasBrainSentientAndActiveLastFrame)
        {
            // Reset only on the falling edge, so an inactive brain is not reset again every frame;
            // the FSM is ticked once more so the Patrol request from ResetBrain takes effect
            // immediately.
            if (wasBrainSentientAndActiveLastFrame)
            {
                ResetBrain(true);
                m_aiBrainFSM.TickFSM(deltaTime);// make sure to tick the current fsm
            }
            return;
        }

        // Order matters: stims may request state changes that this tick applies, and steering then
        // reads the movement speed of the resulting state.
        ProcessStims();

        m_aiBrainFSM.TickFSM(deltaTime);

        UpdateSteering(deltaTime);

        CheckForThink(deltaTime);
    }

    /////////////////////////
    private void CheckForThink(float deltaTime)
    {
        m_timeSinceLastThought += deltaTime;

        // Dead bodies never think, but m_timeSinceLastThought keeps growing, so the first think
        // after revival sees the whole gap.
        if (m_body.GetCurrentHealth() > 0)
        {
            // A pending think is kept until used. Riding, high LOD mode, or being out of combat,
            // not the player's ally and within sight distance of the player all force a think
            // every frame; otherwise thinking happens only after InduceThink.
            m_doThink = m_doThink
                || m_body.IsBeingRiddenLikeAPonyByThePlayer()
                || m_alwaysInHighLODMode
                || ((!IsInCombat()) && (m_allyBody != WorldManager.s_PlayerBody) && (m_body.GetDistanceFromPlayer() < m_sightDistance));

            if (m_doThink)
            {
                DoThink();
                m_doThink = false;
            }
        }
    }

    //////////
    public void OnDestroy()
    {
        if (GlobalManagers.AreShuttingDown())
            return;

        if (m_steeringInfluences == null)
            return;

        m_steeringInfluencesIterator = m_steeringInfluences.GetEnumerator ();
        while(m_steeringInfluencesIterator.MoveNext())
        {
            m_steeringInfluencesIterator.Current.ShutdownSteeringInfluence();
        }
    }

    public override void GetBodyIntentions(out Vector3 movementIntentionWorldSpace, out Quaternion rotationTargetWorldSpace)
    {
        if(!IsBrainActive())
        {
            movementIntentionWorldSpace = Vector3.zero;
            rotationTargetWorldSpace = transform.rotation;
            return;
        }

        // Movement Intention
        float strength = m_movementIntention.magnitude;
        float motivationScalar = 1.0f;
        {
            if(m_body.CanFly())
            {
                movementIntentionWorldSpace = m_movementIntention;
            }
            else if (strength < kSteeringStrengthDeadzoneThreshold)
            {
                movementIntentionWorldSpace = Vector3.zero;
            }
            else
            {
                motivationScalar = Mathf.InverseLerp(kSteeringStrengthDeadzoneThreshold, 1.0f, m_movementIntention.magnitude);
                movementIntentionWorldSpace = motivationScalar * m_movementIntention;
            }
        }

        // Rotation Intention
        if (m_body.CanRotate())
        {
			MentalState currentMentalState = m_aiBrainFSM.GetCurrentMentalState ();
			Quaternion fsmRotationIntention = currentMentalState.GetMentalStateRotationFocus(); // Possibly invalid if mentalState doesn't care
            // The state's focus is first pulled a quarter of the way from the current rotation,
            // then scaled by the same motivation scalar, so weak movement turns the body less.
            fsmRotationIntention = Quaternion.Slerp(transform.rotation, fsmRotationIntention, 0.25f);
            rotationTargetWorldSpace = Quaternion.Slerp(transform.rotation, fsmRotationIntention, motivationScalar);
        }
        else
        {
            rotationTargetWorldSpace = transform.rotation; // We don't want rotation, just feed back our current
        }
    }

    public void SetAmbientRotationFocus(Quaternion ambientRotation, float duration)
    {
        m_ambientRotation = ambientRotation;
        m_ambientRotationFocusTimer = duration;
    }

    public Quaternion GetRotationFromMovementIntention()
    {
        Quaternion desiredBreadcrumbRotation = transform.rotation;
        Vector3 movementIntention = m_movementIntention;
        if (!m_body.CanFly()) movementIntention.y = 0.0f;
                
        if (m_rotationFromMovementAllowed && (movementIntention.magnitude > kSteeringStrengthRotationThreshold))
        {
            desiredBreadcrumbRotation.SetLookRotation(movementIntention, transform.up);
        }
        else if (m_ambientRotationFocusTimer > 0.0f)
        {
            desiredBreadcrumbRotation = m_ambientRotation;
        }
        return desiredBreadcrumbRotation;
    }

    public bool IsSatisfiedWithCurrentPosition()
    {
        // Satisfied once the rotation from movement has run out, meaning no strong movement for
        // about 0.8 seconds of thinking.
        return !m_rotationFromMovementAllowed;
    }

    public Vector3 GetMentalStateDestination()
    {
        MentalState currentMentalState = m_aiBrainFSM.GetCurrentMentalState();
        return currentMentalState.GetMentalStateDestination();
    }

    public void ClearFormationRange()
    {
        m_formationSteeringInfluence.ClearFormationRange();
    }

    public void SetFormationRange(RangedFloat intendedRange)
    {
        m_formationSteeringInfluence.SetFormationRange(intendedRange);
    }

    //-------------------------------------------------------
    // personal enemy stuff

    public void SetPersonalEnemy(BodyComponent personalEnemyBody)
    {
        // Setting the same enemy again is ignored, so it does not force another think.
        if(m_personalEnemyBody == personalEnemyBody)
            return;

        m_personalEnemyBody = personalEnemyBody;
        InduceThink();
    }

    public void SetAITarget(GameObject target)
    {
        m_AITarget = target;
    }

    public override GameObject GetMentalTarget()
    {
        return m_AITarget;
    }

    public bool CanSeeCurrentTarget()
    {
        return m_bCanSeeCurrentTarget;
    }

    public override bool CanSeeBody(BodyComponent targetBody, bool bIsAlly = false)
    {
        Vector3 sightOrigin = m_body.GetColliderCenter();
        Vector3 targetPosition = targetBody.GetPositionForSight(transform);

        //if we're allied, and we can get within "proximity" of the target, do the checks
        if (bIsAlly)
        {
            float squaredDistance = (targetPosition - sightOrigin).sqrMagnitude;
            // Allies within 15 units are always seen, with no angle or line check.
            bool proximityCloseEnough = (squaredDistance < kAllyAwarenessRadius * kAllyAwarenessRadius);
            if (proximityCloseEnough)
                return true;
        }

        // Sight reach is the target's radius plus the larger of my sight distance and the target's
        // minimum visibility distance.
        float sightDistance = targetBody.GetEffectiveRadius() + Mathf.Max(m_sightDistance, targetBody.m_minVisibilityDistance);

        bool isTargetFacingBrainsBody;

        bool TargetIsPlayer = (WorldManager.s_PlayerBody == targetBody);
        // Only the player is limited by the sight cone; other bodies need only be in range of me
        // or of my ally.
        if (TargetIsPlayer)
        {
            isTargetFacingBrainsBody = UtilityMethods.IsWithinCreatureBodyDistanceAndAngles(m_body, targetPosition, 0.0f, sightDistance, m_sightConeYawDeg, m_sightConePitchDeg);
        }
        else
        {
            float squaredSightDistance = UtilityMethods.Square(sightDistance);
            isTargetFacingBrainsBody = (targetPosition - sightOrigin).sqrMagnitude < squaredSightDistance;

            if (!isTargetFacingBrainsBody && m_allyBody)
                isTargetFacingBrainsBody = (targetPosition - m_allyBody.GetColliderCenter()).sqrMagnitude < squaredSightDistance;
        }

        if (isTargetFacingBrainsBody)
        {
            RaycastHit hit;
            isTargetFacingBrainsBody = UtilityMethods.HasClearLineFromSelfToBody(m_body, targetBody, out hit, false, WorldManager.s_waypointLayerMask);
            if (!isTargetFacingBrainsBody)
            {
                // let the ally try!
                if ((m_allyBody == WorldManager.s_PlayerBody) && targetBody.IsBodyVisibleToAnyCamera())
                {
                    isTargetFacingBrainsBody = UtilityMethods.HasClearLineFromSelfToBody(m_allyBody, targetBody, out hit, false, WorldManager.s_waypointLayerMask);
                }
            }
        }

        return isTargetFacingBrainsBody;
    }

    public override bool CanSeeObject(GameObject targetObject)
    {
        Vector3 sightOrigin = m_body.GetColliderCenter();
        Vector3 targetPosition = targetObject.transform.position;

        // check distance
        bool isTargetFacingBrainsBody = (targetPosition - sightOrigin).sqrMagnitude < m_sightDistance * m_sightDistance;

        // If we're not engaged in combat, we'll need a clear line to the player
        if (isTargetFacingBrainsBody)
        {
            // check that no terrain is between me and the body
            RaycastHit hit;
            isTargetFacingBrainsBody = UtilityMethods.HasClearLineFromSelfToTarget(m_body, targetObject, true, out hit, false, WorldManager.s_waypointLayerMask);
        }

        return isTargetFacingBrainsBody;
    }

    public override string GetBrainDebugInfo()
    {
        string result;
        if (IsBrainActive())
            result = m_isSkyBastard ? "=== SKYBASTARD BRAIN ===\n" : "=== AI BRAIN ===\n";
        else
            result = "=== AI BRAIN (INACTIVE) ===\n";

        //---

        result += "\tTarget: ";
        GameObject target = GetMentalTarget();
        if (null == target)
            result += "None (Go home)";
        else
            result += target.name + " (CanSee: " + m_bCanSeeCurrentTarget + ")";

        result += "\n";

        if(m_appleTarget)
        {
            UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, m_appleTarget.transform.position, "AppleTarget", Color.red);
        }

        //---

        if (null == m_factionEnemyBody)
            result += "\tFactionEnemyTarget: None\n";
        else
            result += "\tFactionEnemyTarget: " + m_factionEnemyBody.name + "\n";

        if (null == m_personalEnemyBody)
            result += "\tPersonalEnemyTarget: None\n";
        else
            result += "\tPersonalEnemyTarget: " + m_personalEnemyBody.name + "\n";

        result += (null == m_allyBody) ? "\tAllyTarget: None\n" : "\tAllyTarget: " + m_allyBody.name + "\n";

        //---

        result += "\tAllyTeleportTimer: " + m_fAllyTeleportTimer.ToString("0.0") + "\n";
        result += "\tTimeSinceLastThought: " + m_timeSinceLastThought + "\n";
        result += "\tLastStimHandled: " + m_lastStimHandled + "\n";

        //---

        result += m_aiBrainFSM.GetBrainFSMDebugInfo();

        if (DebugConsoleScript.s_debugSteering)
        {
            result += "--- STEERING ---\n";

            if (m_body.CanNavigate())
            {
                m_steeringInfluencesIterator = m_steeringInfluences.GetEnumerator ();
				while(m_steeringInfluencesIterator.MoveNext())
                {
					result += m_steeringInfluencesIterator.Current.GetSteeringInfluenceDebugInfo();
                }

                result += "\tTotal Steering Magnitude: " + m_movementIntention.magnitude.ToString("0.00") + " " + m_movementIntention.ToString() + "\n";
                result += "\tMovement Speed Multiplier: " + m_movementSpeedMultiplier.ToString("0.00") + "\n";
                result += "\tTurn Speed Multiplier: " + m_turnSpeedMultiplier.ToString("0.00") + "\n";

            }
            else
            {
                result += "\tCan't Move\n";
            }
        }

        return result;
    }

    //interface methods

    //////////
    public override void ResetBrain(bool resetTargetsToo)
    {
        //--------------

        m_aiKnowledge.ResetKnowledge();

        m_stimQueue.Clear();
        m_perceivedCreatures.Clear();

        //---

        if (resetTargetsToo)
            ResetBrainTargets();

        //---

        if (!m_body.IsAliveAndWell())
            return;

        if (!m_body.CanFly())
        {
            Vector3 homeLocation;
            Quaternion homeRot;
            GetHomeLocationAndRotation(out homeLocation, out homeRot);

            //---
            const float aboveGroundTest = 5.0f;
            Vector3 bodyAbovePosition = homeLocation;
            // Probes 5 units below the home; the snapped height is written only to the local copy
            // and is not used afterwards.
            bodyAbovePosition.y -= aboveGroundTest;

            RaycastHit hit;
            if (!UtilityMethods.HasClearLineFromSelf(m_body, bodyAbovePosition, out hit, false, null, WorldManager.s_terrainLayerMask))
            {
                homeLocation.y = hit.point.y;
            }
        }

        //---

        m_aiBrainFSM.RequestStateChange(new MentalStatePatrol.Request());
        m_pathfindingInfluence.OnReset();
        m_doThink = true;

		m_body.m_creatureLOD.DelayDormancy ();
    }

    ////////
	public void ResetBrainTargets()
	{
		WorldManager.s_PlayerBrain.AcknowledgeApathy(this);

		// You want your allies? --- DON'T GET ATTACKED! >:O
		// They should only stop being allies if you aren't their ally!
		bool bDontResetOnWhistle = m_allyBody == WorldManager.s_PlayerBody && (m_body.GetBehaviorCapabilities(true) as BehaviorComCreature).IsAlly(GroupID.ThePlayerID);

		if (!bDontResetOnWhistle)
		{
			m_allyBody = null;
			m_lastKnownAllyBody = null;
		}

		m_appleTarget = null;

		m_factionEnemyBody = null;
		m_personalEnemyBody = null;
		m_bCanSeeCurrentTarget = false;

		m_elapsedCombatTime = 0.0f;
	}

    /////////
    public void InduceThink()
    {
        m_doThink = true;
    }

    private void DoThink()
    {
        m_aiKnowledge.ThinkAboutKnowledge();

        ScanForTargets(m_timeSinceLastThought);

        ThinkSteering(m_timeSinceLastThought);

        m_aiBrainFSM.ThinkBrainFSM(m_timeSinceLastThought);

        m_ambientRotationFocusTimer -= m_timeSinceLastThought;

        BodyComponent enemyBody = GetEnemyBody();
        if(null == enemyBody)
			m_elapsedCombatTime = 0.0f;
        else
			m_elapsedCombatTime += m_timeSinceLastThought;

        // Reset only after every consumer above has used the accumulated time for this think.
        m_timeSinceLastThought = 0.0f;

        //--------------------------------------------------------

        GameObject target = GetMentalTarget();
        m_bCanSeeCurrentTarget = false;
        if ( null == target)
            return;

        //know if the target is visible
        BodyComponent targetBody = m_allyBody;
        if (null == targetBody)
            targetBody = enemyBody;

        // Targets that are not my ally or enemy body use an object line check; a body that was not
        // alive last frame stays unseen.
        if ((null == targetBody) || target != targetBody.gameObject)
        {
            RaycastHit hit;
            m_bCanSeeCurrentTarget = UtilityMethods.HasClearLineFromSelfToTarget(m_body, target, true, out hit, false, WorldManager.s_waypointLayerMask);
        }
        else
        {
            if (targetBody.WasAliveAndWellLastFrame()) // Alive as of last frame... When this updates isn't guaranteed
            {
                RaycastHit hit;
                m_bCanSeeCurrentTarget = UtilityMethods.HasClearLineFromSelfToBody(m_body, targetBody, out hit, false, WorldManager.s_waypointLayerMask);
            }
        }
    }

	public bool InTheMoodForApples()
	{
		return null != m_allyBody && m_allyBody == WorldManager.s_PlayerBody;
	}

	public AllyWaypoint GetAppleTarget()
	{
		return m_appleTarget;
	}

	// Creates a benefit based on the current ally's ability to navigate
	private void CalculateEnemyPreference()
	{
		if(m_body.IsPerformingRangedAction())
		{
			return;
		}

		// Arguably we should just be focusing on whomever we're aiming at
		if(!CanSeeCurrentTarget())
		{
			m_currentlyFavoringPersonalEnemy = true;
			return;
		}

		// Any creature that can navigate always favors its personal enemy; only the distance
		// comparison below is used for bodies that cannot.
		if(m_body.CanNavigate())
		{
			m_currentlyFavoringPersonalEnemy = true;
			return;
		}

		// Can't do a true pathfinding comparison for flyers, so use a distance comparison
		float personalDistance = float.PositiveInfinity;
		if(null != m_personalEnemyBody)
		{
			personalDistance = (m_personalEnemyBody.transform.position - transform.position).magnitude;
			if(!m_currentlyFavoringPersonalEnemy)
			{
				personalDistance++;
			}
		}

		float factionDistance = float.PositiveInfinity;
		if(null != m_factionEnemyBody)
		{
			factionDistance = (m_factionEnemyBody.transform.position - transform.position).magnitude;
			if(m_currentlyFavoringPersonalEnemy)
			{
				factionDistance++;
			}
		}

		// Whichever enemy currently has the bias gets a one-unit head start, so two enemies at
		// nearly equal distance do not flip the preference every think. Example: personal enemy at
		// 10, faction enemy at 10.5, favoring personal: faction becomes 11.5, so personal stays
		// favored.
		m_currentlyFavoringPersonalEnemy = personalDistance < factionDistance;
	}

    public BodyComponent GetEnemyBody()
    {
		if((m_currentlyFavoringPersonalEnemy) && (null != m_personalEnemyBody))
			return m_personalEnemyBody;

		return m_factionEnemyBody;
    }

    public void ClearEnemyBody()
    {
        m_factionEnemyBody = null;
        m_personalEnemyBody = null;
    }

    public BodyComponent GetAllyBody()
    {
        return m_allyBody;
    }

    //---------------------------------------------------
    // for interfacing with the brain's conditions.

    public bool IsInCombat()
    {
        // Being in combat means holding either kind of enemy, whether or not it is visible.
        return null != m_factionEnemyBody || null != m_personalEnemyBody;
    }

    public bool PosesGenuineThreatToEnemy()
    {
        if (m_mentalStateCombat != m_aiBrainFSM.GetCurrentMentalState())
            return false;

        return m_mentalStateCombat.PosesGenuineThreatToEnemy();
    }

    public bool WarrantsWaypointDefense(BodyComponentNPC potentialEnemy)
    {
        if (null == m_appleTarget)
            return false;

        Vector3 headPosition = m_body.GetHeadPosition();
        Vector3 waypointPosition = m_appleTarget.transform.position;
        float maxDistanceBodyToWaypoint = GlobalManagers.GetInstance().m_globalInfoComponent.m_abilitiesConfigPrefab.m_waypointPerimeterRadius;
        // The radius is squared once so it can be compared with squared distances below.
        maxDistanceBodyToWaypoint *= maxDistanceBodyToWaypoint;

        // Is the apple target even within the range?
        float bodyToWaypointDistSq = (headPosition - waypointPosition).sqrMagnitude;
        if (bodyToWaypointDistSq > maxDistanceBodyToWaypoint)
            return false;

        // Does the enemy target us within perimeter?
        Vector3 targetBodyPosition = potentialEnemy.GetPositionForSight(transform);
        // When either body is within the other's height band, the enemy's height is flattened to
        // the waypoint's, so only horizontal distance counts.
        if (UtilityMethods.IsTargetWithinBodyHeightPlane(m_body, targetBodyPosition)
            || UtilityMethods.IsTargetWithinBodyHeightPlane(potentialEnemy, headPosition))
        {
            targetBodyPosition.y = waypointPosition.y;
        }
        if ((targetBodyPosition - waypointPosition).sqrMagnitude > maxDistanceBodyToWaypoint)
            return false;

        return true;
    }

    public float GetElapsedCombatTime()
    {
        return m_elapsedCombatTime;
    }

    private void ScanForTargets(float fSecondsSinceLastThought)
    {
        if (m_isSkyBastard)
            return;

		// Everyone is allowed to scan for personal enemies,
		// but only fair fights are allowed to favor loyalist causes
		GlobalManagers gm = GlobalManagers.GetInstance();
		BehaviorComCreature selfBehaviorCom = (m_body.GetBehaviorCapabilities(true) as BehaviorComCreature);
        if (null == selfBehaviorCom)
            return;

		WorldManager wm = gm.m_WorldManager;

        // Loyalists to the player scan every think; other creatures scan only when their LOD
        // allows it.
        bool isLoyalist = (m_allyBody == WorldManager.s_PlayerBody);
        bool canScanForFactionMembers = isLoyalist || (m_body.m_creatureLOD.IsAbleToScan());

        // --- Enemies
        if (null != m_personalEnemyBody)
		{
			// If the personal enemy isn't a suitable enemy anymore, clear it and flag it as good
			if (!WorldManager.IsSuitableEnemy (this, m_personalEnemyBody, selfBehaviorCom))
			{
				m_personalEnemyBody = null;
				m_currentlyFavoringPersonalEnemy = false;
			}
		}
		else if(null == m_factionEnemyBody)
		{
            // if we don't have either an enemy, that means we were either in normal mode (no ally),
            // or we just got our enemy killed
            if(canScanForFactionMembers)
                m_factionEnemyBody = wm.ScanForEnemies(selfBehaviorCom, this); // also, we can't see invisible enemies!
            
			if((null != m_factionEnemyBody) && (null == m_personalEnemyBody))
				m_currentlyFavoringPersonalEnemy = false; // If we just got one then prefer it by default
		}
		else if (!WorldManager.IsSuitableEnemy (this, m_factionEnemyBody, selfBehaviorCom))
		{
			// If the faction enemy isn't a suitable enemy anymore, clear it and flag it as bad
			m_factionEnemyBody = null;
			// Losing the faction enemy hands the preference to the personal enemy, if any.
			m_currentlyFavoringPersonalEnemy = true;
		}

		CalculateEnemyPreference ();

		// --- Apples
		bool moodForApples = InTheMoodForApples();
		if (moodForApples)
			m_appleTarget = gm.m_NPCManager.ScanForApple(this);
		else
			m_appleTarget = null;

        // --- Allies

        // if the brain finds itself in a situation where it can't move, we just want to teleport it home. 
        bool localIsStuck = IsPathfindingStuck();
        // Plus is_player_seen checks.
        bool canSeeCurrentTarget = CanSeeCurrentTarget();

        // The branches are exclusive and in priority order; each branch that reacquires or keeps
        // an ally resets the teleport timer to kAllyTeleportWait, so a discrete teleport needs
        // that many seconds of continuous trouble.
        if (null == m_allyBody)
        {
            // we weren't already following, so let's update our check for allies
            if(canScanForFactionMembers)
                m_allyBody = wm.ScanForAllies(selfBehaviorCom, this);

            // we know that we "just reacquired" our ally
            m_fAllyTeleportTimer = kAllyTeleportWait;
        }
        else if (!isLoyalist && !WorldManager.s_PlayerBody.IsSkyBastard())
        {
            // we were following the player before Sky Bastard transformation, but are no longer.
            // we weren't already following, so let's update our check for allies
            if (canScanForFactionMembers)
                m_allyBody = wm.ScanForAllies(selfBehaviorCom, this);

            // we know that we "just reacquired" our ally
            m_fAllyTeleportTimer = kAllyTeleportWait;
        }

        // we already were following someone, and they're dead.
        else if (m_allyBody.GetCurrentHealth() <= 0 && selfBehaviorCom.IsAlly(GroupID.ThePlayerID))
        {
            // we know that we "just acquired" our ally
            m_fAllyTeleportTimer = kAllyTeleportWait;
        }
        //---

        // we can follow others (creatures) too, but let's only check for valid targets (creatures we would normally follow)
        else if (!WorldManager.IsSuitableAlly(this, m_allyBody, selfBehaviorCom))
		{
            // lost our normal faction ally, clear. Person has walked out of my faction awareness radius
			m_allyBody = null;
        }
        // we're doing well!
        // if we can see the player still, or (if we're close enough!) it's fine
        else if(canSeeCurrentTarget && !localIsStuck)
        {
            // we want to continue scanning for discrete teleport to the player, so keep "resetting" the timer
            m_fAllyTeleportTimer = kAllyTeleportWait;
        }
        //---

        bool LovesPlayer = this.LovesPlayer();

        // Creatures with brain event listeners only perceive bodies; they skip the love and hate
        // acknowledgement and the ally teleport logic entirely.
        if (m_brainEventListeners.Count > 0)
		{
			gm.m_NPCManager.ScanForAnyBodyToPerceive(this);
		}
        else if (LovesPlayer)
        {
            WorldManager.s_PlayerBrain.AcknowledgeLove(this);

            //========================
            // let's do some logic involving "discrete teleport" to NOT spam this if we know or can see the player still - (#3598)
            if (!canSeeCurrentTarget || localIsStuck)
            {
                //our brain is loyal and loves!

                //if we don't yet have the player in quesiton, we'll want to ensure that we
                //are basing our pathfinding steering off the player, meaning that brains who are
                //have a normal ally of the player, but have recently lost the player, should still
                //path their way towards the player for a progression of time, as long as they can path

                if (m_body.CanNavigate())
                {
                    //we've not yet seen the player (in which we could just path towards as usual as we're not stuck
                    //so we check our options: if we can't path towards the player, see if we can just immediately teleport
                    //the entity towards the player's outskirts or not

                    //make our timers tick
                    m_fAllyTeleportTimer -= fSecondsSinceLastThought;

                    //----
                    //now do our checks
                    //if our timer is up for checking a discrete teleport, see if we 'should' do a discrete teleport (i.e, 'seen' or not)
                    //'discrete' teleport refers to the fact that the player would probably not see it (if off camera for 8+ seconds)
                    if (m_fAllyTeleportTimer < 0)
                    {
                        //we consider do the discrete teleport in this case
                        bool bConsiderTeleport = this.ConsiderAllyTeleport();
                        if (bConsiderTeleport)
                        {
                            this.DoDiscreteAllyTeleport();

                            // The timer is rearmed only when a teleport was attempted;
                            // DoDiscreteAllyTeleport can still bail out without moving the body.
                            m_fAllyTeleportTimer = kAllyTeleportWait;
                        }
                    }
                }
            }

            //========================
        }
        else if(HatesPlayer())
        {
            WorldManager.s_PlayerBrain.AcknowledgeHate(this);
        }

        // if our ally body has changed, broadcast that we have greeted our new ally
        if (m_lastKnownAllyBody != m_allyBody)
        {
            m_lastKnownAllyBody = m_allyBody;
            BodyComponentNPC AllyBodyNPC = m_allyBody as BodyComponentNPC;
            if (AllyBodyNPC)
            {
                BrainComponentAI AllyBrainNPC = AllyBodyNPC.GetBrain();
                if (AllyBrainNPC)
                    AllyBrainNPC.ReceiveBrainStim(new BrainStimAllyGreet(m_body));
            }
        }

    }

    public void OnCreaturePerceived(BodyComponentNPC creaturePerceived)
    {
        // Listeners hear about each creature once until the perceived list is cleared by
        // ResetBrain.
        if(!m_perceivedCreatures.Contains(creaturePerceived))
        {
			m_brainEventListenersIterator = m_brainEventListeners.GetEnumerator ();
			while(m_brainEventListenersIterator.MoveNext())
            {
				m_brainEventListenersIterator.Current.OnBodyPerceived(m_body, creaturePerceived);
            }

            // The creature is recorded only after all listeners have been notified.
            m_perceivedCreatures.Add(creaturePerceived);
        }
    }

    //---------------------------------------------------

    public bool LovesPlayer()
    {
        return (m_allyBody == WorldManager.s_PlayerBody);
    }

    public bool HatesPlayer()
    {
        return (m_factionEnemyBody == WorldManager.s_PlayerBody || m_personalEnemyBody == WorldManager.s_PlayerBody);
    }

    bool ConsiderAllyTeleport()
    {
        // it's fine if we're not rendered on screen!
        // and if there's no waypoints in eyesight
        bool bShouldDoTeleport =    ( ! m_body.IsBodyVisibleToAnyCamera() &&
                                    (null == m_appleTarget) &&
                                    m_body.CanBeSafelySummoned()
                                    );

        return bShouldDoTeleport;
    }

    //#7331
    void DoDiscreteAllyTeleport()
    {
        Vector3 unsafeTargetPosition = m_allyBody.transform.position;
        Vector3 safePosition = unsafeTargetPosition;

        if (m_body.CanFly())
        {
            // Flyers are placed 5 units behind the ally, and only if the terrain does not block
            // the line back to the ally.
            safePosition -= 5.0f * m_allyBody.transform.forward;

            // Ensure there is a clear line to the player (3652)
            {
                Vector3 toTarget = (unsafeTargetPosition - safePosition);
                float distanceToTarget = toTarget.magnitude;
                RaycastHit lineTestResults;
                bool wasHit = Physics.Raycast(safePosition, toTarget, out lineTestResults, distanceToTarget, WorldManager.s_terrainLayerMask);
                if (wasHit)
                {
                    // bail
                    return;
                }
            }

            m_body.TeleportBody(safePosition, m_allyBody.transform.rotation, false, true);
        }
        else
        {
            // Get a ground position for the disappointed Player
            BodyComponentPlayer player = m_allyBody as BodyComponentPlayer;
            if (player)
                safePosition = player.GetLastConfirmedGroundPosition();
            safePosition -= 5.0f * m_allyBody.transform.forward;

            // Don't go in front of the player. 
            if (Vector3.Dot(safePosition - unsafeTargetPosition, m_allyBody.transform.forward) > 0.0f)
            {
                return;
            }

            // Ensure it's not under the world. 
            if (!UtilityMethods.CheckForGroundUnderneath(ref safePosition, 5.5f, 0.5f))
            {
                return;
            }

            // Is that a valid point for pathfinding? 
            GraphNode targetNearestNode = AstarPath.active.GetNearest(safePosition, s_defaultPathingConstraint).node;
            if (targetNearestNode == null)
            {
                return;
            }

            // Move y up away from the terrain
            safePosition = (Vector3)(targetNearestNode.position);
            safePosition.y += 0.5f * m_body.GetEffectiveHeight();

            // Ensure there is a clear line to the player (3652)
            {
                Vector3 toTarget = (unsafeTargetPosition - safePosition);
                float distanceToTarget = toTarget.magnitude;
                RaycastHit lineTestResults;
                bool wasHit = Physics.Raycast(safePosition, toTarget, out lineTestResults, distanceToTarget, WorldManager.s_terrainLayerMask);
                if (wasHit)
                {
                    // bail
                    return;
                }
            }

            // Ensure it's on the same outreached node as the player. 
            GraphNode myNearestNode = AstarPath.active.GetNearest(unsafeTargetPosition, s_defaultPathingConstraint).node;
            if (myNearestNode == null)
            {
                return;
            }

            // Do not teleport to islands. It's just silly and gross. 
            bool wasPathPossible = PathUtilities.IsPathPossible(myNearestNode, targetNearestNode);

            // Solution found!
            if (wasPathPossible)
            {
                // Execute Safe Teleport: TF players do not get inactive mode toggled for whatever reason.
                m_body.TeleportBody(safePosition, m_allyBody.transform.rotation, false, true);
            }
        }
    }

    /////////////////////////
    public void ReceiveBrainStim(BrainStim stim)
    {
        //---------
        if (!IsBrainActive() && stim.IgnoreWhenInactive())
            return;

        //---------
		// early out if dupes
		m_stimQueueEnumerator = m_stimQueue.GetEnumerator ();
		// Only one stim of each runtime type is queued per frame; a later stim of the same type is
		// dropped, even when its fields differ.
		while(m_stimQueueEnumerator.MoveNext())
		{
			if (m_stimQueueEnumerator.Current.GetType () == stim.GetType ())
                return;
        }

        // I want to react to the stim
        m_stimQueue.Add(stim);
    }

    public bool ShouldIgnorePathfinding()
    {
        return m_formationSteeringInfluence.ShouldIgnorePathfinding();
    }

    public bool IsInFormation(out GameObject trackedFormationtarget)
    {
        return m_formationSteeringInfluence.IsInFormation(out trackedFormationtarget);
    }

    public bool IsPathfindingStuck()
    {
        return m_pathfindingInfluence.IsPathfindingStuck();
    }

    public bool IsAvoidingTraps()
    {
        return m_avoidanceSteeringInfluence.IsAvoidingTraps();
    }

    public bool IsNearDestination()
    {
        return m_pathfindingInfluence.IsNearDestination();
    }

    public bool IsNearHome()
    {
        Vector3 pos = transform.position;
        Vector3 homepos;
        Quaternion rot;
        GetHomeLocationAndRotation(out homepos, out rot);

        const float heightCap = 3.0f;
        // Height differences under 3 units are ignored, so standing on a step still counts as
        // home; the rest is compared within 1 unit.
        if (Mathf.Abs(pos.y - homepos.y) < heightCap)
            pos.y = homepos.y;

        return homepos.AlmostEquals(pos, 1.0f);
    }

    //------------------------------
    private bool StimFilterOnAttacked(BrainStim stim)
    {
        BrainStimAttacked attackedStim = stim as BrainStimAttacked;
        BodyComponentNPC attacker = (attackedStim.m_perpetratorBody as BodyComponentNPC);

        BehaviorComCreature selfBehaviorCom = (m_body.GetBehaviorCapabilities(true) as BehaviorComCreature);
        EvaluatePotentialNewPersonalEnemy(attacker, selfBehaviorCom, false);

        return true;
    }

    private bool StimFilterOnTaunt(BrainStim stim)
    {
        BrainStimTaunt tauntStim = stim as BrainStimTaunt;
        BodyComponentNPC attacker = (tauntStim.m_perpetratorBody as BodyComponentNPC);

        BehaviorComCreature selfBehaviorCom = (m_body.GetBehaviorCapabilities(true) as BehaviorComCreature);
        EvaluatePotentialNewPersonalEnemy(attacker, selfBehaviorCom, true);

        return true;
    }

    // Use over the relevant evaluate
    private bool EvaluatePotentialNewAlly(BodyComponent candidateBody, BehaviorComCreature selfBehaviors)
    {
        // I don't have allies
        if (m_isSkyBastard)
            return false;

        // I don't care to be my own ally, if someone offers that to me
        if (candidateBody == m_body)
            return false;

        // if our candidate is the player, we also want to prevent a bug in which 
        // "player coming from a no-sight location aggroes us, player tries to hit us and we attack player"
        // this prevents us suddenly losing track of our abilities status just before our ability is about to hit the player due to a teleport
        if (candidateBody == WorldManager.s_PlayerBody)
            m_body.m_creatureLOD.DelayDormancy();

        // I don't trust people who want me to override what I already believe
        if (candidateBody == m_allyBody)
            return false;

        // Loyalists are not vulnerable to peer pressuring (even if the trojan horse is a Scarebear)
		// Personals favor the faction for morale and don't switch to a new pair's issues (yes except for ally pairs)
        bool needNewAlly = ((null == m_allyBody) || ((WorldManager.s_PlayerBody != m_allyBody) && (null == m_personalEnemyBody)));
        if (!needNewAlly)
            return false;

		if (WorldManager.IsSuitableAlly(this, candidateBody, selfBehaviors))
		{
		    m_allyBody = candidateBody;
		    InduceThink();
            return true;
		}

        return false;
    }

    private bool EvaluatePotentialNewPersonalEnemy(BodyComponent candidateBody, BehaviorComCreature selfBehaviors, bool needVisualConfirmation)
    {
        // I don't have personal enemies
        if (m_isSkyBastard)
            return false;

        // There should be a body
        if (null == candidateBody)
            return false;

        // Don't duplicate evaluations of the same attacker
        if (candidateBody == m_body)
            return false;

        // The attacker is already personal enemies with me
        if (candidateBody == m_personalEnemyBody)
            return false;

        // I don't prefer attacking enemies of my allies. 
        if (candidateBody == m_allyBody)
            return false;

		// If the thing hitting me unexpectedly is a ranged attacker, 
		// I don't want to turn and chase it down, while not moving and this other takes potshots at me. 
		if (m_body.IsPerformingRangedAction())
		{
			return false;
		}

        RaycastHit hit;

        // If I already have a personal enemy, defer to the better candidate. 
        // If I'm already doing a lot for one enemy, don't drop it as soon as the other attacks
        if(null != m_personalEnemyBody)
        {
            bool deferToPersonal = true;

            // Don't prefer of the "player" for personal enemy -- they are the same thing... right?

            if( m_personalEnemyBody.IsPlayer() )
            {
                deferToPersonal = false;
            }
            else
            {
				BodyComponentNPC attacker = candidateBody as BodyComponentNPC;

				BodyComponentNPC existingEnemy = (m_personalEnemyBody as BodyComponentNPC);
				if(attacker && existingEnemy)
				{
					// If my current target can't attack me, ignore the target they prefer (conversely don't let current enemy "block" me from that target)
					if(!attacker.CanAttack())
					{
						// A candidate that cannot attack is rejected outright when both bodies are
						// NPCs.
						return false;
					}
					
					if(!existingEnemy.CanAttack())
					{
						deferToPersonal = false;
					}
				}
            }

            if (deferToPersonal)
            {
                // Is new candidate closer than the current enemy?
                Vector3 bodyCenter = m_body.GetColliderCenter();
                float distToPersonalEnemy = (m_personalEnemyBody.GetColliderCenter() - bodyCenter).magnitude;
                float distToCandidateEnemy = (candidateBody.GetColliderCenter() - bodyCenter).magnitude;
                //If we're not flying, add a bit of a bonus to the already existing 
                //enemy, to ensure it doesn't keep switching.
                float distanceBonus = m_body.CanNavigate() ? 3.5f : 0.0f;
                // Navigating bodies keep their current personal enemy unless the candidate is more
                // than 3.5 units closer. Example: current enemy at 10, candidate at 7: difference
                // 3 is not above 3.5, so the switch happens only if the current enemy is out of
                // sight.
                bool isPrimaryCloser = (distToPersonalEnemy - distToCandidateEnemy) > distanceBonus;

                if (!isPrimaryCloser)
                {
                    // Keep the existing enemy while it is still visible; if it is hidden, fall
                    // through and let the candidate take over.
                    if (UtilityMethods.HasClearLineFromSelfToBody(m_body, m_personalEnemyBody, out hit, false, WorldManager.s_waypointLayerMask))
                    {
                        return false;
                    }
                }
            }
        }

        // Ensure two non-player creatures aren't fighting each other because they see each other's commotion
        bool isSuitableEnemy = WorldManager.IsSuitableEnemy(this, candidateBody, selfBehaviors);
        if (!isSuitableEnemy)
            return false;

        bool hasLineOfSight = true;
        if (needVisualConfirmation)
        {
            // Do I have a clear line to this attacker? - if not fail
            // NOTE - this is because you can generally get everywhere in this game, so you want to focus on what's visible and causing trouble, not the other way around
            hasLineOfSight = UtilityMethods.HasClearLineFromSelfToBody(m_body, candidateBody, out hit, false, WorldManager.s_waypointLayerMask);

            if(!hasLineOfSight)
            {
                //?? in the case where we have no line of sight to the target body, but we ARE trying to attack a player at the moment
                // (and the player is viewable by the player) then allow us to still try and see if we can have line of sight by using the player's position instead
                if((m_allyBody == WorldManager.s_PlayerBody) && candidateBody.IsBodyVisibleToAnyCamera())
                    hasLineOfSight = UtilityMethods.HasClearLineFromSelfToBody(m_allyBody, candidateBody, out hit, false, WorldManager.s_waypointLayerMask);
            }
        }

        if(hasLineOfSight)
        {
            m_personalEnemyBody = candidateBody;
			m_body.m_creatureLOD.DelayDormancy ();
			InduceThink ();
        }

        return hasLineOfSight;
    }

    private bool StimFilterOnEnemyConfirmed(BrainStim stim)
    {
        BrainStimEnemyConfirmed enemyConfirmedStim = (stim as BrainStimEnemyConfirmed);
        BodyComponent attacker = (enemyConfirmedStim.m_perpetratorBody);

        if (attacker == m_body)
            return false;

        BodyComponent attackee = enemyConfirmedStim.m_victimBody;

        bool needVisualCheck = (enemyConfirmedStim.m_ouch && (attackee == m_allyBody));

        BehaviorComCreature selfBehaviorCom = (m_body.GetBehaviorCapabilities(true) as BehaviorComCreature);
        EvaluatePotentialNewAlly(attackee, selfBehaviorCom);
        // A visual check on the attacker is skipped only when the victim is my ally and was hurt;
        // otherwise the attacker must be visible. If the attacker is not adopted, the victim is
        // tried as an enemy instead, with a visual check.
        if(!EvaluatePotentialNewPersonalEnemy(attacker, selfBehaviorCom, !needVisualCheck))
            EvaluatePotentialNewPersonalEnemy(attackee, selfBehaviorCom, true);

        return true;
    }

    private bool StimFilterPathingFail(BrainStim stim)
    {
        m_body.OnPathfindFailure();
        return true;
    }


    private bool StimFilterTrapImpulse(BrainStim stim)
    {
        m_pathfindingInfluence.OnReset();

        return true;
    }

    private bool StimFilterPlayerTeleported(BrainStim stim)
    {
        BrainStimPlayerTeleported playerTeleportedStim = (stim as BrainStimPlayerTeleported);

        // Only brains tied to the player, as ally or enemy, drop their targets and search where
        // the player was last known.
        bool isLoyalist = (m_allyBody == WorldManager.s_PlayerBody);
        bool isEnemy = (m_factionEnemyBody == WorldManager.s_PlayerBody) || (m_personalEnemyBody == WorldManager.s_PlayerBody);
        if (isLoyalist || isEnemy)
        {
            ResetBrainTargets();
            MentalStateSearch.Request searchRequest = new MentalStateSearch.Request(playerTeleportedStim.m_lastKnownLocation, true);
            m_aiBrainFSM.RequestStateChange(searchRequest);
        }

        return true;
    }

    private bool StimFilterGotThrown(BrainStim stim)
    {
        BrainStimGotThrown gotThrownStim = (stim as BrainStimGotThrown);

		MentalStateLookAt.Request lookRequest = new MentalStateLookAt.Request(gotThrownStim.m_throwingBody, kMinLookDuration.GetRandomValue());
        m_aiBrainFSM.RequestStateChange(lookRequest);
        
        m_body.m_creatureLOD.DelayDormancy();

        return true;
    }

    private bool StimFilterWitnessThrown(BrainStim stim)
    {
        if (m_body.IsBeingRiddenLikeAPonyByThePlayer())
            return true;

        BrainStimWitnessThrown witnessThrownStim = (stim as BrainStimWitnessThrown);
        BodyComponentNPC thrownBody = (witnessThrownStim.m_thrownBody);

        bool bNoEnemyToLookAt = (GetEnemyBody() == null) && !IsAwareOfBody(thrownBody);
        if (bNoEnemyToLookAt)
        {
			MentalStateLookAt.Request lookRequest = new MentalStateLookAt.Request(thrownBody, kMinLookDuration.GetRandomValue());
            m_aiBrainFSM.RequestStateChange(lookRequest);

            m_body.m_creatureLOD.DelayDormancy();
        }

        return true;
    }
    //
    //For lite-awareness detector creatures
    //
    private bool IsAwareOfBody(BodyComponent candidateBody)
    {
        if (candidateBody == m_body)
            return true;

        bool bDontCareAboutThisBody =   (candidateBody == m_personalEnemyBody) ||
                                        (candidateBody == m_factionEnemyBody) ||
                                        (candidateBody == m_allyBody);

        if (!bDontCareAboutThisBody)
        {
            BodyComponentNPC bodyAsCreature = candidateBody as BodyComponentNPC;

            BodyComponent allyBody = GetAllyBody();
            bool bAmAnAlly = (null != allyBody);
            if (bAmAnAlly && (null != bodyAsCreature))
            {
                BrainComponentAI candidateCreatureBrain = bodyAsCreature.GetBrain();

                // Another creature sharing my ally is treated as known, so its noise or throw does
                // not make me look at it.
                bDontCareAboutThisBody = (candidateCreatureBrain.GetAllyBody() == allyBody);
            }
        }

        return bDontCareAboutThisBody;
    }

    private bool StimFilterGotTouched(BrainStim stim)
    {
        if (m_body.IsBeingRiddenLikeAPonyByThePlayer())
            return true;

        BrainStimNoise twistAndShoutStim = (stim as BrainStimNoise);
        BodyComponent noisyBody = (twistAndShoutStim.m_noisyBody);

        //----------------------------------------------
        // early outs to avoid various combat conditions caused by #2771.

        // early out if i already have an enemy
        bool bNoEnemyToLookAt = (GetEnemyBody() == null);

        //----------------------------------------------
        // We want allies to be able to make their NPC friends aware of the player
        // (Otherwise whistling won't guarantee awareness. For Example: Player whistles from across the map toward an unaware Wurm, the wurm doesn't show interest.)
        if (bNoEnemyToLookAt)
        {
            // The player ally's own whistle always gets attention, even though the ally is already
            // known.
            bool bAmPlayerAllyAwakener = (WorldManager.s_PlayerBody == m_allyBody) && (noisyBody == m_allyBody);
            bNoEnemyToLookAt = bAmPlayerAllyAwakener || (!IsAwareOfBody(noisyBody));
        }

        //----------------------------------------------

        if (bNoEnemyToLookAt)
        {
			MentalStateLookAt.Request lookRequest = new MentalStateLookAt.Request(noisyBody, twistAndShoutStim.m_minLookDuration);
            m_aiBrainFSM.RequestStateChange(lookRequest);
        }

        return true;
    }

    private bool StimFilterAllyHerald(BrainStim stim)
    {
        if (m_body.IsBeingRiddenLikeAPonyByThePlayer())
            return true;

        if(null != m_allyBody)
            return true;

        BehaviorComCreature selfBehaviorCom = (m_body.GetBehaviorCapabilities(true) as BehaviorComCreature);
        if (null == selfBehaviorCom)
            return true;

        BrainStimAllyHerald heraldStim = (stim as BrainStimAllyHerald);
        BodyComponent allyBody = heraldStim.m_allyBody;
        EvaluatePotentialNewAlly(allyBody, selfBehaviorCom);

        return true;
    }

    private bool StimFilterAllyGreet(BrainStim stim)
    {
        BrainStimAllyGreet allyGreetStim = (stim as BrainStimAllyGreet);

		m_brainEventListenersIterator = m_brainEventListeners.GetEnumerator ();
		while(m_brainEventListenersIterator.MoveNext())
        {
			m_brainEventListenersIterator.Current.OnAllyGreet(m_body, allyGreetStim.m_allyBody);
        }

        return true;
    }

    private bool StimFilterAllyKilledYourEnemy(BrainStim stim)
    {
        BrainStimAllyKilledYourEnemy allyKilledYourEnemy = (stim as BrainStimAllyKilledYourEnemy);

		m_brainEventListenersIterator = m_brainEventListeners.GetEnumerator ();
		while(m_brainEventListenersIterator.MoveNext())
        {
            m_brainEventListenersIterator.Current.OnAllyKilledAnEnemy(m_body, allyKilledYourEnemy.m_allyBody, allyKilledYourEnemy.m_victimBody);
        }

        return true;
    }

    private bool StimFilterAllyDied(BrainStim stim)
    {
        BrainStimAllyDied allyDied = (stim as BrainStimAllyDied);

		m_brainEventListenersIterator = m_brainEventListeners.GetEnumerator ();
		while(m_brainEventListenersIterator.MoveNext())
        {
            m_brainEventListenersIterator.Current.OnAllyDeath(m_body, allyDied.m_allyBody, allyDied.m_allyKiller);
        }

        return true;
    }

    private bool StimFilterYouKilledMe(BrainStim stim)
    {
        BrainStimYouKilledMe killedByPlayer = (stim as BrainStimYouKilledMe);

        // only affected brains with normal/loyalist allies AND brains targeting PLAYER
        BodyComponentNPC allyBody = (m_allyBody as BodyComponentNPC);
        // Only brains whose ally is an NPC forward the kill; a player ally, or no ally, ends here
        // and the stim counts as unhandled.
        if (null == allyBody)
            return false;

        BodyComponentNPC victimBody = (killedByPlayer.m_victimBody as BodyComponentNPC);
        if (null == victimBody)
            return false;

        BehaviorComCreature victimCreatureBehaviors = (victimBody.GetBehaviorCapabilities(true) as BehaviorComCreature);
        if (null == victimCreatureBehaviors)
            return false;

        bool isVictimHostile;
        if (!victimCreatureBehaviors.IsEnemy(allyBody.GetSelfIdentifierFromBody(), out isVictimHostile))
            return false;

        BrainComponentAI allyBrain = allyBody.GetBrain();
        if (null == allyBrain)
            return false;

        // Because brains will be getting this after rewards calculations happen, we don't need to check for this stim if its from a player
        allyBrain.ReceiveBrainStim(new BrainStimAllyKilledYourEnemy(m_body, victimBody));

        return true;
    }

    private bool StimFilterAllyWaypointRemoval(BrainStim stim)
    {
        BrainStimAllyWaypointRemoval allyWaypointRemoval = (stim as BrainStimAllyWaypointRemoval);
        AllyWaypoint removedWaypoint = allyWaypointRemoval.m_removedWaypoint;

        if (null == removedWaypoint)
        {
            m_appleTarget = null;
        }
        else if (removedWaypoint == m_appleTarget)
        {
            // The replacement may be null, which clears the target.
            m_appleTarget = allyWaypointRemoval.m_alternativeWaypoint;      // can be null
        }

        return true;
    }

    public bool GetLookIntentionFromMovement(out Vector3 lookFocus)
    {
        if (!IsBrainActive() || IsNearDestination())
        {
            lookFocus = Vector3.zero;
            return false;
        }

        Vector3 pathingIntent = m_smoothedPathingIntention;

        bool canFly = m_body.CanFly();
        if (!canFly)
        {
            pathingIntent.y = 0.0f;
        }

        // Below the same 0.42 threshold as movement, the creature keeps its current look
        // direction.
        if (pathingIntent.magnitude < 0.42f)
        {
            lookFocus = Vector3.zero;
            return false;
        }

        if (!canFly)
        {
            // Ground creatures look up or down at half the actual slope of their path.
            pathingIntent.y = 0.5f * m_smoothedPathingIntention.y;// But still look up at just half what we're really pointed towards
        }

        // Make sure there's ample focus going way out past what we're even pointed at now.
        lookFocus = m_body.m_bodySockets.m_lookBone.position + (100.0f * pathingIntent);

        return true;
    }

    public float GetMovementSpeedMultiplier()
    {
        // Makes some suggestion for what the speed should be; not guaranteed to be used by the controller
        return m_movementSpeedMultiplier;
    }

    public float GetTurnSpeedMultiplier()
    {
        // This caps at below the movement speed multiplier and approaches zero
        return m_turnSpeedMultiplier;
    }

    public void SetFollowAlly(bool wantFollow)
    {
        m_mentalStateFollow.SetFollowAlly(wantFollow);
    }

    public bool IsAnAllyFollower()
    {
        return m_mentalStateFollow.IsAnAllyFollower();
    }

    //-----------------------
    // Behavior Comms interface
    public SteeringInfluencePathfinding GetPathingInfluence()
    {
        return m_pathfindingInfluence;
    }

    //-------------------------- legacy GetBrainComponent functions going to aiKnowledge now
    public void AcknowledgePOI(TMCPointOfInterest poi)
    {
        m_aiKnowledge.AcknowledgePOI(poi);
    }

    public float GetLastKnownPathingDistanceFromPOI(TMCPointOfInterest poi)
    {
        return m_aiKnowledge.GetLastKnownPathingDistanceFromPOI(poi);
    }

    ///////////////////////////
	public float GetWaypointProximityThresholdSq()
	{
		return m_mentalStateWaypoints.GetProximityThresholdSq();
	}

    //////////////////////////
    protected override void SaveBrainDerived(ES2Writer activeWriter, string savedInstanceID )
    {
        activeWriter.Write(LovesPlayer(), CreateBrainSaveTag(savedInstanceID, "LovesPlayer"));
        activeWriter.Write(HatesPlayer(), CreateBrainSaveTag(savedInstanceID, "HatesPlayer"));

        activeWriter.Write(m_naturalHomeLocation, CreateBrainSaveTag(savedInstanceID, "m_naturalHomeLocation"));
        activeWriter.Write(m_naturalHomeRotation, CreateBrainSaveTag(savedInstanceID, "m_naturalHomeRotation"));
    }

    protected override void PreLoadBrainDerived()
    {
    }

    protected override void LoadBrainDerived(ES2Reader activeReader, string savedInstanceID )
    {
        // Love takes precedence: hate is read only when love was not saved as true.
        if (activeReader.Read<bool>(CreateBrainSaveTag(savedInstanceID, "LovesPlayer")))
        {
            // Ally defaults to just being set (shouldn't need a link)
            m_allyBody = WorldManager.s_PlayerBody;
        }
        else if (activeReader.Read<bool>(CreateBrainSaveTag(savedInstanceID, "HatesPlayer")))
        {
            // Enemy defaults to null when saved
            m_factionEnemyBody = WorldManager.s_PlayerBody;
        }

        // SafeRead keeps the current home when the saved value cannot be read.
        UtilityMethods.SafeRead(ref m_naturalHomeLocation, activeReader, CreateBrainSaveTag(savedInstanceID, "m_naturalHomeLocation"));
        UtilityMethods.SafeRead(ref m_naturalHomeRotation, activeReader, CreateBrainSaveTag(savedInstanceID, "m_naturalHomeRotation"));
    }

    protected override void PostLoadBrainDerived()
    {
    }
}
