/*
 * Leads a creature along a linked chain of ally waypoints. Entry takes the starting waypoint and
 * refreshes collidability. Each tick moves on to the next waypoint when the creature is close
 * enough or a skip is flagged, and keeps the current waypoint as the AI target. Each think hands
 * off to combat when there is an enemy, drops the waypoint when there is no apple target, tracks
 * time stuck in pathfinding, may bark and sets the body look. A shield-ally sub-process runs
 * alongside. The state ends when the waypoint is gone or inactive, or when the brain is not in the
 * mood for apples.
 */
using UnityEngine;
using System;

[Serializable]
class MentalStateWaypoints : MentalState
{
    public class Request : FSMStateRequest 
    {
        public readonly AllyWaypoint m_startingWaypoint;
        public Request(AllyWaypoint startingWaypoint) : base(typeof(MentalStateWaypoints)) 
        {
            m_startingWaypoint = startingWaypoint;
        }
    }

    /// <summary>
    /// Seconds of accumulated stuck pathing before the creature skips to the next waypoint.
    /// </summary>
    const float kPatienceAllowedForWaypoints = 3.0f;

    /// <summary>
    /// Squared arrival distance: 2.2 + 0.2 plus the body's effective radius. For example, a radius
    /// of 0.6 gives 3.0 squared, which is 9.
    /// </summary>
    float m_wayPointProximityThresholdSq;

    AllyWaypoint m_currentWaypoint;
    /// <summary>
    /// Set when the chain ends; the creature then stops advancing and may turn toward its ally.
    /// </summary>
    bool m_lookAtAlly;
    /// <summary>
    /// One-shot flag that the next tick consumes to advance regardless of distance.
    /// </summary>
    bool m_induceNextWaypoint;
    /// <summary>
    /// Grows while pathing is stuck and shrinks back toward zero otherwise, so short stalls do not
    /// add up.
    /// </summary>
    float m_timeBeingStuck;

    [SerializeField]
    CreatureBark m_waypointBark = new CreatureBark(BarkPriority.Purposeful);

    [SerializeField]
    MentalSubProcessShieldAlly m_shieldAllySubProcess = new MentalSubProcessShieldAlly();

    public override void InitializeMentalStateDerived()
    {
        // Computed once at initialization, so later changes to the body's radius are not
        // reflected.
        m_wayPointProximityThresholdSq = UtilityMethods.Square( 2.2f + 0.2f + m_owningBrainAI.m_body.GetEffectiveRadius() );
        RegisterStimDelegate(typeof(BrainStimPathingFail), StimFilterPathingFail);
        RegisterStimDelegate(typeof(BrainStimAllyWaypointRemoval), StimFilterAllyWaypointRemoval);
        RegisterSubProcess(m_shieldAllySubProcess);
    }

    /// <summary>
    /// A failed path makes the next tick skip to the next waypoint.
    /// </summary>
    bool StimFilterPathingFail(BrainStim stim)
    {
        m_induceNextWaypoint = true;
        return true;
    }

    /// <summary>
    /// A null removed waypoint clears the current one, which makes IsStateFinished return true.
    /// Removing the current waypoint switches to the given alternative. Other removals are ignored.
    /// </summary>
    bool StimFilterAllyWaypointRemoval(BrainStim stim)
    {
        var waypointStim = stim as BrainStimAllyWaypointRemoval;
        var removedWayPoint = waypointStim.m_removedWaypoint;

        if (null == removedWayPoint)
        {
            m_currentWaypoint = null;
        }
        else if ( removedWayPoint == m_currentWaypoint)
        {
            m_currentWaypoint = waypointStim.m_alternativeWaypoint;
        }

        return true;
    }

    protected override void OnEnterStateDerived(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        var request = stateRequest as MentalStateWaypoints.Request;
        m_currentWaypoint = request.m_startingWaypoint;

        m_lookAtAlly = false;
        m_induceNextWaypoint = false;
        m_timeBeingStuck = 0.0f;

        m_owningBrainAI.m_body.InduceCollidabilityRefresh();

        m_owningBrainAI.m_body.ForceWalkingSpeed(false);

    }

    /// <summary>
    /// An enemy hands off to combat. Having no apple target clears the waypoint, which ends the
    /// state. Bodies that are not creatures skip both checks.
    /// </summary>
    void CheckForTargets()
    {
        var behaviorCapabilities = m_owningBrainAI.m_body.GetBehaviorCapabilities() as BehaviorComCreature;
        if (null == behaviorCapabilities)
        {
            return;
        }


        var enemyBody = m_owningBrainAI.GetEnemyBody();
        if (null != enemyBody)
        {
            var combatRequest = new MentalStateCombat.Request(enemyBody);
            m_owningBrainAI.m_aiBrainFSM.RequestStateChange(combatRequest);
            return;
        }

        var appleTarget = m_owningBrainAI.GetAppleTarget();
        if (null == appleTarget)
        {
            m_currentWaypoint = null;
        }
    }

    protected override void ThinkMentalStateDerived(float secondsSinceLastThought)
    {
        CheckForTargets();

        // An inactive current waypoint flags a skip and resets the stuck timer and the ally look.
        if (null != m_currentWaypoint && ! m_currentWaypoint.gameObject.activeSelf)
        {
            m_timeBeingStuck = 0.0f;
            m_induceNextWaypoint = true;
            m_lookAtAlly = false;
        }
        else if (m_owningBrainAI.IsPathfindingStuck())
        {
            // For example, with thinks 1 second apart, the fourth consecutive stuck think reaches
            // 4, which is above 3, and forces a skip.
            m_timeBeingStuck += secondsSinceLastThought;
            if (m_timeBeingStuck > kPatienceAllowedForWaypoints)
            {
                m_timeBeingStuck = 0.0f;
                m_induceNextWaypoint = true;
            }
        }
        else
        {
            m_timeBeingStuck -= secondsSinceLastThought;
            if(m_timeBeingStuck < 0.0f)
            {
                m_timeBeingStuck = 0.0f;
            }
        }

        var voice = m_owningBrainAI.m_body.GetVoice();
        if (!voice.IsBarking() && voice.AttemptBark(m_waypointBark))
        {
            var audioConfig = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
            voice.InhibitBarks(m_waypointBark.m_barkPriority, audioConfig.m_barkIntervalsWaypoints.GetRandomValue());
        }

        var allyBody = m_owningBrainAI.GetAllyBody();
        // Looks at the ally only after the chain has ended, when the ally exists and the current
        // target is visible. A player ally is ignored while that player rides this creature.
        bool shouldLookAtAlly = m_lookAtAlly && null != allyBody && m_owningBrainAI.CanSeeCurrentTarget();

        if(shouldLookAtAlly)
        {
            bool allyIsPlayer = allyBody.IsPlayer() && m_owningBrainAI.m_body.IsBeingRiddenLikeAPonyByThePlayer();
            shouldLookAtAlly = ! allyIsPlayer;
        }

        if (shouldLookAtAlly)
        {
            m_owningBrainAI.m_body.m_bodySockets.ForceBodyLook(allyBody);
        }
        else
        {
            m_owningBrainAI.m_body.m_bodySockets.ForceBodyLook(null);
        }
    }

    public override void TickMentalStateDerived(float fDeltaSeconds)
    {
        if(null == m_currentWaypoint)
        {
            return;
        }

        var location = m_owningBrainAI.transform.position;
        var destination = (Vector3) m_currentWaypoint.GetSuggestedDestination();
        // Walking bodies always compare horizontally. Flying bodies ignore height only when the
        // vertical gap is inside the threshold, so a waypoint far above or below still counts as
        // not reached.
        if (m_owningBrainAI.m_body.CanFly())
        {
            float deltaHeightSq = UtilityMethods.Square( Mathf.Abs(destination.y - location.y));
            if (deltaHeightSq < m_wayPointProximityThresholdSq)
            {
                destination.y = location.y;
            }
        }
        else
        {
            destination.y = location.y;
        }

        var sqrDistanceFromDestination = (location - destination).sqrMagnitude;
        // Once the chain has ended, m_lookAtAlly keeps this branch firing on every tick, so a next
        // link that appears later is followed.
        if ( m_lookAtAlly || m_induceNextWaypoint || sqrDistanceFromDestination < m_wayPointProximityThresholdSq)
        {
            m_induceNextWaypoint = false;
            if (null == m_currentWaypoint.m_nextWaypoint)
            {
                m_lookAtAlly = true;
            }
            else
            {
                var nextWaypoint = m_currentWaypoint.m_nextWaypoint;
                // A waypoint linked to itself is treated as the end of the chain.
                m_lookAtAlly = nextWaypoint == m_currentWaypoint;
                m_currentWaypoint = nextWaypoint;
            }
        }

        // Set on every tick, so the current waypoint stays the movement target.
        m_owningBrainAI.SetAITarget(m_currentWaypoint.gameObject);
    }

    public override bool IsStateFinished()
    {
        return null == m_currentWaypoint || ! m_currentWaypoint.gameObject.activeSelf || ! m_owningBrainAI.InTheMoodForApples();
    }

    protected override void OnExitStateDerived(FSMStateRequest pendingStateRequest)
    {
        // Undoes the entry and tick side effects: the target, the formation range, collidability
        // and the forced body look.
        m_owningBrainAI.SetAITarget(null);
        m_owningBrainAI.ClearFormationRange();
        m_owningBrainAI.m_body.InduceCollidabilityRefresh();

        m_owningBrainAI.m_body.m_bodySockets.ForceBodyLook(null);
    }

    public override string GetMentalStateDebugInfo()
    {
        string toString = "\tLookAtAlly: " + m_lookAtAlly + "\n";
        toString += "\tTimeBeingStuck: " + m_timeBeingStuck.ToString("0.0") + "\n";
        toString += "\tInduceNextWaypoint: " + m_induceNextWaypoint + "\n";
        if (null != m_currentWaypoint)
        {
            toString += "\tDistanceFromWaypoint: " + (m_currentWaypoint.GetSuggestedDestination() - m_owningBrainAI.transform.position).magnitude.ToString("0.0") + "\n";
        }

        return toString;
    }

    public override Vector3 GetMentalStateDestination()
    {
        if (null == m_currentWaypoint)
        {
            return m_owningBrainAI.transform.position;
        }

        return m_currentWaypoint.GetSuggestedDestination();
    }

    public override Quaternion GetMentalStateRotationFocus()
    {
        // Shielding takes priority over the ally look, and the ally look over the movement
        // direction. In ally-look mode the rotation stays as it is when there is no ally or the
        // player is riding the creature.
        var rotation = m_owningBrainAI.transform.rotation;

        var shieldTarget = m_shieldAllySubProcess.GetCurrentShieldingTarget();
        if(shieldTarget)
        {
            rotation = Quaternion.LookRotation(shieldTarget.GetColliderCenter() - m_owningBrainAI.transform.position, m_owningBrainAI.transform.up);
        }
        else if(m_lookAtAlly)
        {
            var allyBody = m_owningBrainAI.GetAllyBody();
            bool allyIsNPC = null != allyBody && ! m_owningBrainAI.m_body.IsBeingRiddenLikeAPonyByThePlayer();
            if (allyIsNPC)
            {
                rotation.SetLookRotation(allyBody.transform.position - m_owningBrainAI.transform.position, m_owningBrainAI.transform.up);
            }
        }
        else
        {
            rotation = m_owningBrainAI.GetRotationFromMovementIntention();
        }
        
        return rotation;
    }

    public override MovementSpeed GetMentalStateMovementSpeed()
    {
        return MovementSpeed.Run;
    }

    /// <summary>
    /// Returns the squared threshold, so callers must compare it against squared distances.
    /// </summary>
    public float GetProximityThresholdSq()
    {
        return m_wayPointProximityThresholdSq;
    }
}
