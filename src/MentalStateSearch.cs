/*
 * Makes a creature search around a location. Entry picks the first search point: the exact
 * location when it is investigating a player teleport it can reach, a random nearby pathing node
 * when the body can navigate, or the location itself with a short stare when it cannot. Each think
 * may hand off to an apple, enemy or ally state, runs down a give-up timer, alternates between
 * staring and moving to new random points, and may bark. The state ends when the give-up timer
 * drops below zero.
 */
using UnityEngine;
using System;

[Serializable]
class MentalStateSearch : MentalState
{
    public class Request : FSMStateRequest
    {
        public readonly Vector3 m_startingSearchLocation;
        public readonly bool m_investigatePlayerTeleport;

        public Request(Vector3 startingSearchLocation, bool investigatePlayerTeleport) : base(typeof(MentalStateSearch))
        {
            m_startingSearchLocation = startingSearchLocation;
            m_investigatePlayerTeleport = investigatePlayerTeleport;
        } 
    }

    /// <summary>
    /// Total search seconds in the navigating cases; it is not refreshed when new points are
    /// picked, so the search ends about 25 seconds after entry.
    /// </summary>
    static float kSearchDuration = 25.0f;
    /// <summary>
    /// Each stare lasts a random 2 to 3 seconds.
    /// </summary>
    static RangedFloat kLookDuration = new RangedFloat(2.0f, 3.0f);

    Vector3 m_searchPoint;
    /// <summary>
    /// While true, CheckForTargets skips all handoffs unless the player is riding the creature; it
    /// is cleared when the next stare starts.
    /// </summary>
    bool m_investigatingLastKnownPosition = false;

    [SerializeField]
    CreatureBark m_searchBark = new CreatureBark(BarkPriority.Casual);

    /// <summary>
    /// Running on entry; it changes to jogging after a stare ends, so later legs are slower.
    /// </summary>
    MovementSpeed m_searchMovementSpeed = MovementSpeed.Run;

    /// <summary>
    /// A value of -1 marks an idle timer; a look timer above zero means the creature stares in
    /// place.
    /// </summary>
    float m_giveUpTimer = -1.0f;
    float m_lookTimer = -1.0f;

    public override void InitializeMentalStateDerived()
    {
        RegisterStimDelegate(typeof(BrainStimPathingFail), StimFilterPathingFail);
        RegisterStimDelegate(typeof(BrainStimPointOfInterest), StimFilterPointOfInterest);
    }

    /// <summary>
    /// A failed path starts a stare; when the stare ends, a new random point is picked near the
    /// current one.
    /// </summary>
    bool StimFilterPathingFail(BrainStim stim)
    {
        AcquireNextSearchPoint();
        return true;
    }

    /// <summary>
    /// Any point of interest immediately requests the scripted visit state.
    /// </summary>
    bool StimFilterPointOfInterest(BrainStim stim)
    {
        var poiStim = stim as BrainStimPointOfInterest;
        var request = new MentalStateScripted.RequestInterest(poiStim.m_pointOfInterest);
        m_owningBrainAI.m_aiBrainFSM.RequestStateChange(request);
        return true;
    }

    protected override void OnEnterStateDerived(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        var request = stateRequest as MentalStateSearch.Request;

        // can we move to the last known position of the player
        bool canNavigate = m_owningBrainAI.m_body.CanNavigate();
        // Flying bodies skip the ground path check. A walking creature that cannot path to the
        // location falls through to the random-offset branch.
        m_investigatingLastKnownPosition = request.m_investigatePlayerTeleport && canNavigate && (m_owningBrainAI.m_body.CanFly() || UtilityMethods.CanPathAlongGround(m_owningBrainAI, request.m_startingSearchLocation));
        
        if(m_investigatingLastKnownPosition)
        {            
            m_searchPoint = request.m_startingSearchLocation;
            m_lookTimer = -1.0f;
            m_giveUpTimer = kSearchDuration;
        }
        else if (canNavigate)
        {           
            // The creature walks straight to a random nearby point, without staring first.
            m_searchPoint = CalculateRandomOffset( request.m_startingSearchLocation );
            m_giveUpTimer = kSearchDuration;
        }
        else
        {
            m_searchPoint = request.m_startingSearchLocation;
            // Without navigation the creature only stares; the give-up time equals the stare, so
            // the state ends about when the stare ends.
            m_lookTimer = kLookDuration.GetRandomValue();
            m_giveUpTimer = m_lookTimer;
        }
        m_searchMovementSpeed = MovementSpeed.Run;
    }

    /// <summary>
    /// Picks the nearest pathing node within 15 units on X and Z of startingPoint; keeps
    /// startingPoint if none is found or it cannot be reached.
    /// </summary>
    private Vector3 CalculateRandomOffset(Vector3 startingPoint)
    {
        var searchPoint = startingPoint;
        // pick a new random location nearby
        float randomOffsetLength = 15.0f;

        // The offsets are uniform within a 30 by 30 square centred on the start; the nearest-node
        // lookup settles the height.
        float randomX = UnityEngine.Random.Range(-randomOffsetLength, randomOffsetLength);
        float randomZ = UnityEngine.Random.Range(-randomOffsetLength, randomOffsetLength);

        var randomOffset = new Vector3(randomX, 0.0f, randomZ);

        // The offset is added to startingPoint, which is also used as the fallback.
        var node = AstarPath.active.GetNearest(startingPoint + randomOffset, BrainComponentAI.s_defaultPathingConstraint).node;
        if (node != null)
        {
            var nextSearchPoint = (Vector3)node.position;
            // A body that cannot navigate, or cannot reach the node, keeps the starting point.
            if (m_owningBrainAI.m_body.CanNavigate())
            {
                bool canReachSearchPoint = m_owningBrainAI.m_body.CanFly() || UtilityMethods.CanPathAlongGround(m_owningBrainAI, nextSearchPoint);

                if (canReachSearchPoint)
                {
                    searchPoint = nextSearchPoint;
                }
            }
        }

        return searchPoint;
    }

    /// <summary>
    /// Handoffs are tried in order: apples, then enemies, then allies. The first match requests its
    /// state and stops the check. Enemy and ally checks run only for creature bodies.
    /// </summary>
    void CheckForTargets()
    {
        if(m_investigatingLastKnownPosition && !m_owningBrainAI.m_body.IsBeingRiddenLikeAPonyByThePlayer())
        {
            return;
        }

        var appleTarget = m_owningBrainAI.GetAppleTarget();
        if(null != appleTarget)
        {
            var waypointRequest = new MentalStateWaypoints.Request(appleTarget);
            m_owningBrainAI.m_aiBrainFSM.RequestStateChange(waypointRequest);
            return;
        }

        var behaviorCapabilities = m_owningBrainAI.m_body.GetBehaviorCapabilities() as BehaviorComCreature;
        if(null == behaviorCapabilities)
        {
            return;
        }

        var enemyBody = m_owningBrainAI.GetEnemyBody();
        if(null != enemyBody)
        {
            var combatRequest = new MentalStateCombat.Request(enemyBody);
            m_owningBrainAI.m_aiBrainFSM.RequestStateChange(combatRequest);
            return;
        }

        var allyBody = m_owningBrainAI.GetAllyBody();
        if(null != allyBody)
        {
            var followRequest = new MentalStateFollow.Request();
            m_owningBrainAI.m_aiBrainFSM.RequestStateChange(followRequest);
            return;
        } 
    }

    protected override void ThinkMentalStateDerived(float secondsSinceLastThought)
    {
        CheckForTargets();

        // The give-up time runs down on every think, whether the creature is staring or moving.
        m_giveUpTimer -= secondsSinceLastThought;

        if (m_lookTimer > 0.0f)
        {
            m_lookTimer -= secondsSinceLastThought;
            // When a stare ends, a new nearby point is picked and the speed drops to jogging.
            if(m_lookTimer <= 0.0f)
            {
                m_searchPoint = CalculateRandomOffset(m_searchPoint);
                m_searchMovementSpeed = MovementSpeed.Jog;
            }
        }
        else
        {
            // Arrival is measured horizontally: a squared distance below 0.5, about 0.71 units,
            // starts a new stare.
            var distanceFromDestination = m_owningBrainAI.transform.position - m_searchPoint;
            distanceFromDestination.y = 0.0f;
            float sqrMagnitude = distanceFromDestination.sqrMagnitude;
            if (sqrMagnitude < 0.5f)
            {
                AcquireNextSearchPoint();
            }
        }

        var voice = m_owningBrainAI.m_body.GetVoice();
        // After a successful bark, barks of that priority are held off for a random search
        // interval taken from the audio config.
        if (!voice.IsBarking() && voice.AttemptBark(m_searchBark))
        {
            var audioConfig = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
            voice.InhibitBarks(m_searchBark.m_barkPriority, audioConfig.m_barkIntervalsSearch.GetRandomValue());
        }
    }

    /// <summary>
    /// Starting a stare also leaves last-known-position mode, which lets target handoffs run again.
    /// </summary>
    void AcquireNextSearchPoint()
    {
        m_lookTimer = kLookDuration.GetRandomValue();
        m_investigatingLastKnownPosition = false;
    }

    /// <summary>
    /// All per-frame work for this state happens in ThinkMentalStateDerived instead.
    /// </summary>
    public override void TickMentalStateDerived(float fDeltaSeconds)
    {
    }

    protected override void OnExitStateDerived(FSMStateRequest pendingStateRequest)
    {
    }

    public override bool IsStateFinished()
    {
        // The give-up timer is set on entry, so the state never finishes before the first think.
        return m_giveUpTimer < 0.0f;
    }

    public override Vector3 GetMentalStateDestination()
    {
        return m_searchPoint;
    }

    public override string GetMentalStateDebugInfo()
    {
        string toString = m_investigatingLastKnownPosition ? "\tSearching to Last Known Location\n" : "\tGiveup Search in " + m_giveUpTimer.ToString("0.0") + "s\n";
        toString += m_lookTimer > 0.0f ? "\tStaring for " + m_lookTimer.ToString("0.0") + " seconds\n" : "\tDistance from search point: " + (m_searchPoint - m_owningBrainAI.transform.position).magnitude.ToString("0.0") + "\n";
        return toString;
    }

    public override MovementSpeed GetMentalStateMovementSpeed()
    {
        // Stands while staring; otherwise moves at the current search speed.
        if (m_lookTimer > 0.0f)
        {
            return MovementSpeed.Stand;
        }

        return m_searchMovementSpeed;
    }
}
