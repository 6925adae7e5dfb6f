/*
 * Combat state for a brain with an enemy. On every think it takes the enemy from the brain and
 * refreshes the sight-based search timer, the threat flag, the waypoint and the attack countdown.
 * When the search timer runs out it hands control to the waypoint, patrol or search state, checked
 * in that order. Stimulus filters reschedule the next attack when an action ends, pass pathing
 * results to the target-tracking sub process, update the waypoint, and may switch to a point of
 * interest. The tick, rotation, destination and speed methods then turn this state into look,
 * facing and movement.
 */
using System;
using UnityEngine;

[Serializable]
class MentalStateCombat : MentalState
{
    /// <summary>
    /// Carries the intended enemy, which may be null. Its ID is MentalStateCombat's type, which
    /// equals GetUniqueStateID, so CanBeInterrupted refuses another combat request while this state
    /// is active.
    /// </summary>
    public class Request : FSMStateRequest
    {
        public readonly BodyComponent m_rIntendedEnemy = null;

        public Request( BodyComponent rIntendedEnemy )
            : base((FSMUniqueStateID)typeof(MentalStateCombat))
        {
            m_rIntendedEnemy = rIntendedEnemy;
        }
    }

    /// <summary>
    /// Seconds out of sight before giving up. The timer is reset to this value whenever the enemy
    /// is seen and counts down by each think interval otherwise; with 0.5 s thinks that is 10
    /// thinks.
    /// </summary>
    const float kTimeBeforeGivingUpToSearch = 5f;
    /// <summary>
    /// Used as a squared distance, 10 × 10 = 100, against the squared gap between collider centers.
    /// </summary>
    const float kYellingDistance = 10f;

    [Tooltip("If checked, then this creature will ignore the global AudioConfig for m_barkIntervalsCombat and bark as much as possible instead")]
    [SerializeField]
    private bool m_barkIncessantly = false;
    [SerializeField]
    private CreatureBark m_combatBark = new CreatureBark(BarkPriority.Purposeful);
    
    [SerializeField]
    private MentalSubProcessTrackMovingTarget m_trackMovingTargetSubProcess = new MentalSubProcessTrackMovingTarget(true);
    [SerializeField]
    private MentalSubProcessShieldAlly m_shieldAllySubProcess = new MentalSubProcessShieldAlly();

    [Tooltip("filling this in compels the owner of this brain to do no harm to any enemy with this ID")]
    [SerializeField]
    private GroupID m_doNoHarmToThisGroup = default(GroupID);

    [Tooltip("You want this to be true for everyone except Old Pro")]
    [SerializeField]
    private bool m_engagesInSearch = true;

    [SerializeField]
    [Tooltip("If set to true, then this creature will act like a guard until marked (edited) by the player")]
    private bool m_guardHomeWhenUnmarked = false;

    private BodyComponent m_enemyTarget = null;
    /// <summary>
    /// Negative means the next attack is due: the first idle think takes -1 down to, for example,
    /// -1.2, which is below zero, so the attack happens.
    /// </summary>
    private float m_timeUntilNextAttack = -1f;
    /// <summary>
    /// Starting at infinity means the under-3.5-seconds check in CalculateIfGenuineThreat fails
    /// until the first action-end stimulus resets it.
    /// </summary>
    private float m_timeSinceLastAttack = float.PositiveInfinity;
    private float m_searchTimer = -1f;

    private bool m_enemySightedWithinYellingDistance = false;
    private bool m_posesGenuineThreatToEnemy = false;

    /// <summary>
    /// Null means no waypoint is in use; new waypoints come from the brain's GetAppleTarget.
    /// </summary>
    private AllyWaypoint m_currentWaypoint = null;

    /// <summary>
    /// Formation range of 3 to 5, used when there is no current action data or the target belongs
    /// to the do-no-harm group.
    /// </summary>
    private static RangedFloat kDefaultFormationRange = new RangedFloat(3f, 5f);

    public override void InitializeMentalStateDerived()
    {
        RegisterStimDelegate(typeof(BrainStimActionEnd), new StimFilter(StimFilterOnActionEnd));
        RegisterStimDelegate(typeof(BrainStimPathingFail), new StimFilter(StimFilterPathingFail));
        RegisterStimDelegate(typeof(BrainStimPathingSuccess), new StimFilter(StimFilterPathingSuccess));
        RegisterStimDelegate(typeof(BrainStimAllyWaypointRemoval), new StimFilter(StimFilterAllyWaypointRemoval));
        RegisterStimDelegate(typeof(BrainStimPointOfInterest), new StimFilter(StimFilterPointOfInterest));

        // Registration order sets the order of every fan-out: the tracking sub process runs before
        // the shielding one.
        RegisterSubProcess(m_trackMovingTargetSubProcess);
        RegisterSubProcess(m_shieldAllySubProcess);
    }


    private bool StimFilterOnActionEnd(BrainStim stim)
    {
        BrainStimActionEnd actionEndStim = stim as BrainStimActionEnd;

        RangedFloat actionInterval = actionEndStim.m_actionData.m_actionInterval;

        // Draws a random delay from the finished action's interval; for example, an interval of 1
        // to 2 might give 1.6 s. That countdown only drops during idle thinks while the search
        // timer is positive.
        m_timeUntilNextAttack = actionInterval.GetRandomValue();
        // Counts this body as having just attacked, which for the next 3.5 s sends
        // CalculateIfGenuineThreat into its recent-attack branch.
        m_timeSinceLastAttack = 0f;

        return true;
    }

    private bool StimFilterPathingFail(BrainStim stim)
    {
        // The stimulus's closest destination is not used; the tracking sub process is only told
        // that pathing failed.
        m_trackMovingTargetSubProcess.OnPathingFail();
        return true;
    }

    private bool StimFilterPathingSuccess(BrainStim stim)
    {
        BrainStimPathingSuccess pathingSuccessStim = stim as BrainStimPathingSuccess;

        m_trackMovingTargetSubProcess.OnPathingSuccess(pathingSuccessStim.m_navigableDestination);

        return true;
    }

    private bool StimFilterAllyWaypointRemoval(BrainStim stim)
    {
        BrainStimAllyWaypointRemoval removalStim = stim as BrainStimAllyWaypointRemoval;
        AllyWaypoint removedWaypoint = removalStim.m_removedWaypoint;

        // A null removed waypoint clears the current one. A match switches to the alternative,
        // which may itself be null. Any other removal leaves the current waypoint unchanged.
        if (null == removedWaypoint)
        {
            m_currentWaypoint = null;
        }
        else if (removedWaypoint == m_currentWaypoint)
        {
            m_currentWaypoint = removalStim.m_alternativeWaypoint;
        }

        return true;
    }

    private bool StimFilterPointOfInterest(BrainStim stim)
    {
        BrainStimPointOfInterest poiStim = stim as BrainStimPointOfInterest;
        TMCPointOfInterest poi = poiStim.m_pointOfInterest;

        BodyComponentNPC enemyNPC = m_enemyTarget as BodyComponentNPC;
        // When the enemy is an NPC in combat, a point of interest is ignored if the enemy is
        // closer than 8 plus the last known pathing distance to that point. For example, a pathing
        // distance of 4 gives 12, so an enemy 10 away keeps this state. A non-NPC enemy, or one
        // that is not in combat, always leads to the request below.
        if(enemyNPC && enemyNPC.GetBrain().IsInCombat())
        {
            //If our enemy is doing something, then only react to POIs close to their position. Otherwise you may leave them to chase a noise across the level
            float distanceToOwner = (m_enemyTarget.GetColliderCenter() - m_owningBrainAI.m_body.GetColliderCenter()).magnitude;
            float idealDistance = 8 + m_owningBrainAI.GetLastKnownPathingDistanceFromPOI(poi);
            if (distanceToOwner < idealDistance)
            {
                return true;
            }
        }

        // Asks the FSM for the scripted interest state; all of these filters return true, whether
        // or not they acted.
        MentalStateScripted.RequestInterest request = new MentalStateScripted.RequestInterest(poiStim.m_pointOfInterest);
        m_owningBrainAI.m_aiBrainFSM.RequestStateChange(request);
        return true;
    }

    protected override void OnEnterStateDerived(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        MentalStateCombat.Request combatRequest = stateRequest as MentalStateCombat.Request;

        // Entering requires a MentalStateCombat.Request. A null intended enemy leaves the AI
        // target unset until CheckForTargets reads an enemy from the brain.
        m_enemyTarget = combatRequest.m_rIntendedEnemy;
        m_trackMovingTargetSubProcess.SetTargetBody(m_enemyTarget);

        // Send the enemy's game object to AIBrain to "attack"
        if (null != m_enemyTarget)
        {
            m_owningBrainAI.SetAITarget((m_enemyTarget as Component).gameObject);
        }

        // Timers are reset on every entry: there is no recent attack, the first attack comes on
        // the first idle think, and the full search window is available.
        m_timeSinceLastAttack = float.PositiveInfinity;
        m_timeUntilNextAttack = -1f;
        m_searchTimer = kTimeBeforeGivingUpToSearch;

        m_enemySightedWithinYellingDistance = false;
        m_posesGenuineThreatToEnemy = false;
        
        PrepareFormationRange();

        m_owningBrainAI.m_body.ForceWalkingSpeed(false);
    }

    private void PrepareFormationRange()
    {
        // An unmarked home guard gets no formation range; its destination becomes home, and a
        // search timeout sends it to patrol.
        if(m_guardHomeWhenUnmarked && !m_owningBrainAI.m_body.HasBeenMarkedByPlayer())
        {
            m_owningBrainAI.ClearFormationRange();
            return;
        }

        ActionData actionData = m_owningBrainAI.m_body.GetCurrentActionData();
        // Uses the default range when the body has no current action data or the target is in the
        // do-no-harm group, and the action's own formation range otherwise.
        bool okayToSwarmEnemy = null == actionData || ( m_enemyTarget && m_enemyTarget.GetSelfIdentifierFromBody() == m_doNoHarmToThisGroup );
        if(okayToSwarmEnemy)
        {
            m_owningBrainAI.SetFormationRange(kDefaultFormationRange);
        }
        else
        {
            m_owningBrainAI.SetFormationRange(actionData.m_formationRange);
        }
    }


    private void CheckForTargets(float secondsSinceLastThought)
    {
        // Both flags are cleared on every think, so they only describe the current think; with no
        // enemy they stay false.
        m_enemySightedWithinYellingDistance = false;
        m_posesGenuineThreatToEnemy = false;

        BodyComponentNPC selfBody = m_owningBrainAI.m_body;

        BodyComponent target = m_owningBrainAI.GetEnemyBody();
        // The brain decides the enemy. On a change, any ability in use is cancelled, the tracker
        // is retargeted and the formation range is worked out again.
        if (target != m_enemyTarget)
        {
            // target changed on us.  Cancel previous target
            selfBody.CancelAbilityUsage();
            m_enemyTarget = target;
            m_trackMovingTargetSubProcess.SetTargetBody(m_enemyTarget);
            PrepareFormationRange();
        }

        bool enemyInSight = m_owningBrainAI.CanSeeCurrentTarget();
        if (null == m_enemyTarget)
        {
            //No enemy target, so do nothing
            return;
        }

        if (enemyInSight)
        {
            m_searchTimer = kTimeBeforeGivingUpToSearch;

            // Compares squared distances: an enemy 8 away gives 64, which is under 100, so it
            // counts as within yelling distance.
            float distance = (selfBody.GetColliderCenter() - m_enemyTarget.GetColliderCenter()).sqrMagnitude;
            m_enemySightedWithinYellingDistance = distance < UtilityMethods.Square(kYellingDistance);

            CalculateIfGenuineThreat();
        }
        else
        {
            // While the enemy is unseen, the timer falls by each think interval and can go below
            // zero.
            m_searchTimer -= secondsSinceLastThought;
        }

        // Waypoints are updated before the timeout check below, so a hand-off uses the current
        // waypoint.
        CheckForWaypoints();

        // Grows by each think interval until an action-end stimulus resets it to zero.
        m_timeSinceLastAttack += secondsSinceLastThought;

        // Within the search window the AI target is reasserted, and the attack countdown runs only
        // on idle thinks against a target outside the do-no-harm group.
        if (m_searchTimer > 0f)
        {
            m_owningBrainAI.SetAITarget((m_enemyTarget as Component).gameObject);

            if ( selfBody.IsIdle() && m_enemyTarget.GetSelfIdentifierFromBody() != m_doNoHarmToThisGroup )
            {
                m_timeUntilNextAttack -= secondsSinceLastThought;
                bool readyToAttack = m_timeUntilNextAttack < 0f;

                if (readyToAttack)
                {
                    PresentAggression(enemyInSight);
                }
            }
        }
        else if (null != m_currentWaypoint)
        {
            // On timeout the waypoint state is tried first, then patrol for an unmarked guard,
            // then search. If none applies, the state stays in combat with nothing more to do.
            MentalStateWaypoints.Request request = new MentalStateWaypoints.Request(m_currentWaypoint);
            m_owningBrainAI.m_aiBrainFSM.RequestStateChange(request);
        }
        else if ( m_guardHomeWhenUnmarked && !m_owningBrainAI.m_body.HasBeenMarkedByPlayer() )
        {
            MentalStatePatrol.Request request = new MentalStatePatrol.Request();
            m_owningBrainAI.m_aiBrainFSM.RequestStateChange(request);
        }
        else if (m_engagesInSearch)
        {
            // Give up and go looking.
            MentalStateSearch.Request request = new MentalStateSearch.Request(m_trackMovingTargetSubProcess.GetRecommendedDestination(), false);
            m_owningBrainAI.m_aiBrainFSM.RequestStateChange(request);
        }
    }

    private void CalculateIfGenuineThreat()
    {
        // The threat is only calculated when GetFinalShippingGame returns null; in every other
        // case it is set to true.
        if (null == GlobalManagers.GetInstance().GetFinalShippingGame())
        {
            BodyComponentNPC selfBody = m_owningBrainAI.m_body;
            // Being within yelling distance, or able to navigate to the target, is enough to count
            // as a threat.
            m_posesGenuineThreatToEnemy = m_enemySightedWithinYellingDistance ||
                                            m_trackMovingTargetSubProcess.AbleToNavigateToTarget();

            if (m_posesGenuineThreatToEnemy == false)
            {
                // After an attack in the last 3.5 s, or while a ranged or melee action is running,
                // a creature hostile to the player's group is a threat. Any other creature is a
                // threat only within twice its effective action range, checked squared: a range of
                // 3 gives 6, so 36.
                if ( m_timeSinceLastAttack < 3.5f || selfBody.IsPerformingRangedAction() || selfBody.IsPerformingMeleeAction() )
                {
                    BehaviorComCreature selfBehaviorCapabilities = selfBody.GetBehaviorCapabilities(true) as BehaviorComCreature;
                    bool enemyGroupIsEnemyOfThePlayer;
                    if (selfBehaviorCapabilities.IsEnemy(GroupID.ThePlayerID, out enemyGroupIsEnemyOfThePlayer))
                    {
                        m_posesGenuineThreatToEnemy = true;
                    }
                    else
                    {
                        float distance = (selfBody.GetColliderCenter() - m_enemyTarget.GetColliderCenter()).sqrMagnitude;
                        m_posesGenuineThreatToEnemy = distance < UtilityMethods.Square(2.0f * selfBody.GetEffectiveActionRange());
                    }
                }
                else
                {
                    // With no recent attack or action running, the creature is a threat only
                    // within its action range.
                    m_posesGenuineThreatToEnemy = selfBody.IsWithinActionRange(m_enemyTarget);
                }
            }
        }
        else
        {
            m_posesGenuineThreatToEnemy = true;            
        }
    }

    private void PresentAggression(bool enemyInSight)
    {
        BodyComponentNPC selfBody = m_owningBrainAI.m_body;
        if (m_posesGenuineThreatToEnemy)
        {
            BodyComponentNPC m_enemyTargetNPC = m_enemyTarget as BodyComponentNPC;

            if (m_enemySightedWithinYellingDistance)
            {
                // Broadcasts from this body's head with the enemy as perpetrator and this body as
                // victim, reaching NPCs within s_broadcastDistance.
                GlobalManagers.GetInstance().m_NPCManager.BroadcastBrainStimToAllNPCs(selfBody, new BrainStimEnemyConfirmed(m_enemyTarget, selfBody, false), selfBody.GetHeadPosition(), BrainStimEnemyConfirmed.s_broadcastDistance, false);

                // TEMP HACK FOR TRACTOR BEAM
                // Temporary hack to test GrabONE executables in Weapon Shop..

                if (m_enemyTargetNPC && m_enemyTargetNPC.CanFly() && selfBody.HasCheatModeMelee())  // HACK for GrabOne for Weapon Shop. Swarmers CheatMode "Melee" to indicate tractor beam.  If it's tractor beam, FORCE you and make you flail.
                {
                    float jerkAroundStrength = 2.5f;
                    // Pushes a flying NPC enemy with zero damage and a force of 2.5 times the
                    // offset from the enemy to this body, which points toward this body.
                    Vector3 selfCenter = (selfBody.GetColliderCenter() - m_enemyTargetNPC.GetColliderCenter());
                    Vector3 forceVector = jerkAroundStrength * selfCenter;
                    m_enemyTargetNPC.TakeDamage(0, selfBody, DamageType.TractorBeam, forceVector, 0.25f);
                }
                // END TEMP HACK
            }

            // A taunt is sent only when the enemy is in sight, is an NPC, this brain's ally is the
            // player, and the enemy's brain is not already targeting this body.
            if (enemyInSight && null != m_enemyTargetNPC && WorldManager.s_PlayerBody == m_owningBrainAI.GetAllyBody())
            {
                BrainComponentAI enemyBrainAI = m_enemyTargetNPC.GetBrain();
                if(null != enemyBrainAI && enemyBrainAI.GetEnemyBody() != selfBody )
                {
                    // Enemies who are actually fighting the player can be taunted by the player's allies
                    enemyBrainAI.ReceiveBrainStim(new BrainStimTaunt(m_owningBrainAI.m_body));
                }
            }


        }

        // check if they are doing something already that allows them to use their ability
        //  if so, then don't disrupt their ability so that they can finish that action
        bool canAttack = false == m_owningBrainAI.m_body.HasSupportAction();
        // The cutscene check is only made when GetFinalShippingGame returns null.
        if (null == GlobalManagers.GetInstance().GetFinalShippingGame())
        {
            canAttack &= false == WorldManager.s_PlayerBody.m_InCutscene && false == WorldManager.s_PlayerBody.m_InPartialCutscene;   // HACK.  Don't attack the player while they're in a cutscene, even if they're clearly in active combat with us.  This can look and feel weird if we kill our target during a combat cutscene.
        }
        if (!canAttack)
        {
            return;
        }

        // due to trap-avoidance, sometimes MSCombat can abort before using it's ability
        // meanwhile, MSAvoidTrap overrides that, handing off the action to MSCombat, which uses the stale action data
        // this might only be a problem for traps that use the melee strategies
        // if this causes issues, add more explicit ids to melee/ranged strategyIds
        if (!m_owningBrainAI.m_body.HasRangedAction())
        {
            if (m_owningBrainAI.IsAvoidingTraps())
            {
                canAttack = false;
            }
        }

        // The attack is requested whether or not the threat flag is set; that flag only controls
        // the broadcast and the taunt above.
        if (canAttack)
        {
            selfBody.RequestAbilityUsage(m_enemyTarget);
        }
    }


    private void CheckForWaypoints()
    {
        bool weCanAttack = m_owningBrainAI.m_body.CanAttack();
        // Waypoints are only used by bodies that cannot attack or that have a ranged action. Other
        // bodies drop their waypoint and get back the formation range it had cleared.
        bool mayWaypoint = !weCanAttack || m_owningBrainAI.m_body.HasRangedAction();
        if (false == mayWaypoint)
        {
            if (m_currentWaypoint)
            {
                PrepareFormationRange();
            }


            m_currentWaypoint = null;
            return;
        }

        // With no waypoint, the brain's apple target is adopted. With one, it is dropped when the
        // apple target disappears, and otherwise it advances along the chain once the body is near
        // it.
        bool waypointChanged = null == m_currentWaypoint;
        if (waypointChanged)
        {
            m_currentWaypoint = m_owningBrainAI.GetAppleTarget();

        }
        else
        {
            if (null == m_owningBrainAI.GetAppleTarget())
            {
                m_currentWaypoint = null;
            }
            else
            {
                Vector3 brainPosition = (m_owningBrainAI as Component).transform.position;

                Vector3 currentWaypointSuggestedDestination = m_currentWaypoint.GetSuggestedDestination();
                float proximityThresholdSq = m_owningBrainAI.GetWaypointProximityThresholdSq();

                // A flying body ignores height only when the squared vertical gap is under the
                // threshold. For example, with a threshold of 4: 1.5 below gives 2.25 and is
                // flattened, while 3 below gives 9 and counts. A walking body always compares
                // horizontally.
                if (m_owningBrainAI.m_body.CanFly())
                {
                    float yDifference = UtilityMethods.Square(Mathf.Abs(currentWaypointSuggestedDestination.y - brainPosition.y));
                    if (yDifference < proximityThresholdSq)
                    {
                        currentWaypointSuggestedDestination.y = brainPosition.y;
                    }
                }
                else
                {
                    currentWaypointSuggestedDestination.y = brainPosition.y;
                }

                float distanceToWaypointSq = (brainPosition - currentWaypointSuggestedDestination).sqrMagnitude;
                if (distanceToWaypointSq < proximityThresholdSq)
                {
                    // On the last waypoint in a chain the body stays put, because there is no next
                    // waypoint to move to.
                    if (null != m_currentWaypoint.m_nextWaypoint)
                    {
                        m_currentWaypoint = m_currentWaypoint.m_nextWaypoint;
                    }
                }
            }
        }

        // A newly adopted waypoint clears the formation range. Otherwise, a body that cannot
        // attack clears it only if it has the teleport-other attribute.
        if ( waypointChanged && null != m_currentWaypoint )
        {
            // Once we have a waypoint, we don't care about how close or far we are from our landing spot.
            m_owningBrainAI.ClearFormationRange();
        }
        else if(!weCanAttack)
        {
            bool clearFormationRangeWithoutWeapons = null != m_owningBrainAI.m_body.GetSpecialAttribute<SpecialAttributeTeleportOther>();
            if(clearFormationRangeWithoutWeapons)
            {
                m_owningBrainAI.ClearFormationRange();
            }
        }
    }

    protected override void ThinkMentalStateDerived(float secondsSinceLastThought)
    {
        // First let's figure who should be our target
        CheckForTargets(secondsSinceLastThought);

        CreatureVoice myVoice = m_owningBrainAI.m_body.GetVoice();
        if(!myVoice.IsBarking())
        {
            // After a successful bark, unless barking incessantly, barks of the same priority are
            // held off for a random combat interval from the audio config.
            bool shouldBark = myVoice.AttemptBark(m_combatBark);
            if (shouldBark && !m_barkIncessantly)
            {
                TMCConfigAudio audioConfig = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
                myVoice.InhibitBarks(m_combatBark.m_barkPriority, audioConfig.m_barkIntervalsCombat.GetRandomValue());
            }
        }
    }

    public override void TickMentalStateDerived(float fDeltaSeconds)
    {
        bool enemyNotNull = null != m_enemyTarget;
        // The body looks at the enemy when it is seen, or even unseen for a do-no-harm target, but
        // not at the player while the player rides this body; otherwise the forced look is
        // cleared.
        bool idLookAtEnemy = enemyNotNull && (m_owningBrainAI.CanSeeCurrentTarget() || m_enemyTarget.GetSelfIdentifierFromBody() == m_doNoHarmToThisGroup);

        if (idLookAtEnemy)
        {
            bool avoidBeingRidden = m_enemyTarget.IsPlayer() && m_owningBrainAI.m_body.IsBeingRiddenLikeAPonyByThePlayer();
            idLookAtEnemy = avoidBeingRidden == false;
        }

        if (idLookAtEnemy)
        {
            m_owningBrainAI.m_body.m_bodySockets.ForceBodyLook(m_enemyTarget);
        }
        else
        {
            m_owningBrainAI.m_body.m_bodySockets.ForceBodyLook(null);
        }
    }

    protected override void OnExitStateDerived(FSMStateRequest pendingStateRequest)
    {
        // sometimes we're put on hold waiting for the player to get near our target
        m_owningBrainAI.m_body.CancelAbilityUsage();

        // Exit removes the ability use, enemy, AI target, formation range and forced look, so the
        // next state starts with no combat leftovers.
        m_owningBrainAI.ClearEnemyBody();

        //Shut off our AITarget so we forget who we want to attack
        m_owningBrainAI.SetAITarget(null);

        m_owningBrainAI.ClearFormationRange();

        //Shut off our forced look
        m_owningBrainAI.m_body.m_bodySockets.ForceBodyLook(null);
    }

    // only really used for cutscenes
    public override bool IsStateFinished()
    {
        // The state is finished once CheckForTargets has read a null enemy from the brain, or
        // after it was entered with a null intended enemy.
        return (m_enemyTarget == null);
    }

    public override string GetMentalStateDebugInfo()
    {
        // Timers are shown to one decimal place and can be negative.
        string debugInfo = "\tSearch in " + m_searchTimer.ToString("0.0") + "s\n";
        debugInfo += "\tAttack in " + m_timeUntilNextAttack.ToString("0.0") + " seconds\n";
        debugInfo += "\tGenuineThreat: " + m_posesGenuineThreatToEnemy + "\n";
        if (m_currentWaypoint)
        {
            debugInfo += "\tStationing at a Waypoint\n";
        }

        return debugInfo;
    }

    public override Quaternion GetMentalStateRotationFocus()
    {
        Quaternion focusRotation;

        BodyComponent shieldingBodyComponent = m_shieldAllySubProcess.GetCurrentShieldingTarget();

        // A shielding target takes priority over the enemy, so this body faces the ally it is
        // shielding.
        if(shieldingBodyComponent)
        {
            //This sets us up to push our body between the shieldTarget and the attacker
            focusRotation = Quaternion.LookRotation( shieldingBodyComponent.GetColliderCenter() - m_owningBrainAI.transform.position, m_owningBrainAI.transform.up );
        }
        else
        {
            GameObject useNavigationDestination;

            // The body faces the enemy when it is seen, when the brain is in formation, or when
            // the body cannot navigate; otherwise it follows its movement intention.
            bool enemyTracked = (null != m_enemyTarget && (m_owningBrainAI.CanSeeCurrentTarget() || m_owningBrainAI.IsInFormation(out useNavigationDestination) || false == m_owningBrainAI.m_body.CanNavigate()));
            focusRotation = enemyTracked ? Quaternion.LookRotation(m_enemyTarget.GetColliderCenter() - m_owningBrainAI.transform.position, m_owningBrainAI.transform.up) : m_owningBrainAI.GetRotationFromMovementIntention();
        }

        return focusRotation;
    }

    public override Vector3 GetMentalStateDestination()
    {
        // Destination priority: the current waypoint, then home for an unmarked guard, then the
        // tracker's recommendation.
        if (m_currentWaypoint)
        {
            return m_currentWaypoint.GetSuggestedDestination();
        }
        else
        {
            if (m_guardHomeWhenUnmarked && !m_owningBrainAI.m_body.HasBeenMarkedByPlayer())
            {
                Vector3 home;
                Quaternion rotation;
                m_owningBrainAI.GetHomeLocationAndRotation(out home, out rotation); 
                return home;
            }

            return m_trackMovingTargetSubProcess.GetRecommendedDestination();
        }
    }

    public override MovementSpeed GetMentalStateMovementSpeed()
    {
        // Uses the tracker's recommended speed instead of the base state's Run.
        return m_trackMovingTargetSubProcess.GetRecommendedMovementSpeed();
    }

    public bool PosesGenuineThreatToEnemy()
    { 
        // Returns the result of the most recent think, which resets the flag to false before
        // working it out again.
        return m_posesGenuineThreatToEnemy;
    }
}
