/*
 * Drives a creature to a point of interest and plays a reaction there. Entering the state, or
 * getting a point-of-interest stim, loads the point's clip, a random reaction radius and a random
 * minimum duration, and makes the point the AI target. Each tick first checks whether to break off
 * into combat, then aims the look at the point, then advances a two-step substate: approach until
 * inside the radius, then count the duration down. The state ends when that countdown passes the
 * body's scripted check, or when the point is disabled or inactive. Exit undoes the animation, the
 * target and the forced look.
 */
using UnityEngine;
using System;

[Serializable]
class MentalStateScripted : MentalState
{
    /// <summary>
    /// While getting into position the creature moves toward the point's reaction position; while
    /// reacting it stands and the duration counts down.
    /// </summary>
    enum ScriptedSubstate
    {
        GettingIntoPosition,
        Reacting,
    }

    ScriptedSubstate m_scriptedSubstate;
    AnimationClip m_animClip;
    TMCPointOfInterest m_pointOfInterest;
    /// <summary>
    /// Drawn once per point and squared when used, so the approach threshold stays fixed for the
    /// whole visit.
    /// </summary>
    float m_reactionRadius;
    /// <summary>
    /// Seconds left in the reaction; it only decreases while the substate is Reacting.
    /// </summary>
    float m_reactionDuration;
    /// <summary>
    /// Set only by the reaction countdown and cleared on entry, so a previous visit cannot end a
    /// new one at once.
    /// </summary>
    bool m_isFinished;

    /// <summary>
    /// Request that enters this state aimed at a given point; OnEnterStateDerived reads the point
    /// from it.
    /// </summary>
    public class RequestInterest : FSMStateRequest
    {
        public readonly TMCPointOfInterest m_pointOfInterest;

        public RequestInterest(TMCPointOfInterest pointOfInterest) : base(typeof(MentalStateScripted))
        {
            m_pointOfInterest = pointOfInterest;
        }
    }

    public override void InitializeMentalStateDerived()
    {
        RegisterStimDelegate(typeof(BrainStimPointOfInterest), StimFilterPointOfInterest);
    }

    /// <summary>
    /// Returns false for requests to patrol, to follow or to start another scripted visit; any
    /// other request may interrupt.
    /// </summary>
    public override bool CanBeInterrupted(FSMStateRequest stateRequest)
    {
        var requestState = stateRequest.GetRequestID();
        bool canBeInterrupted = true;
        canBeInterrupted &= requestState != typeof( MentalStatePatrol );
        canBeInterrupted &= requestState != typeof( MentalStateFollow );
        canBeInterrupted &= requestState != typeof( MentalStateScripted );
        return canBeInterrupted;
    }

    /// <summary>
    /// Always consumes the stim. A stim for the current point, or any stim while reacting, changes
    /// nothing. Otherwise the new point replaces the current one and the visit restarts at the
    /// approach step, with a newly drawn radius and duration.
    /// </summary>
    bool StimFilterPointOfInterest(BrainStim stim)
    {
        var poiStim = stim as BrainStimPointOfInterest;
        var pointOfInterest = poiStim.m_pointOfInterest;
        if(pointOfInterest == m_pointOfInterest)
        {
            return true;
        }

        if(m_scriptedSubstate == ScriptedSubstate.Reacting)
        {
            return true;
        }

        m_pointOfInterest = pointOfInterest;
        m_animClip = m_pointOfInterest.m_reactionAnim;
        m_reactionRadius = m_pointOfInterest.m_reactionRadius.GetRandomValue();
        m_reactionDuration = m_pointOfInterest.m_minReactionDuration.GetRandomValue();
        m_scriptedSubstate = ScriptedSubstate.GettingIntoPosition;
        m_owningBrainAI.SetAITarget(m_pointOfInterest.gameObject);
        return true;
    }

    protected override void OnEnterStateDerived(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        // Reset here so that the reaction from an earlier visit does not count as finished.
        m_isFinished = false;
        var request = stateRequest as MentalStateScripted.RequestInterest;
        m_pointOfInterest = request.m_pointOfInterest;

        m_animClip = m_pointOfInterest.m_reactionAnim;
        m_reactionRadius = m_pointOfInterest.m_reactionRadius.GetRandomValue();
        m_reactionDuration = m_pointOfInterest.m_minReactionDuration.GetRandomValue();
        m_scriptedSubstate = ScriptedSubstate.GettingIntoPosition;

        m_owningBrainAI.SetAITarget(m_pointOfInterest.gameObject);
    }

    /// <summary>
    /// Breaks off into combat only when the enemy is an NPC that is already in combat and is closer
    /// in straight-line distance than the last known path distance to the point. For example, an
    /// enemy 8 units away with the point 12 path units away gives a combat request. Otherwise the
    /// point is set as the target again on every tick.
    /// </summary>
    void CheckForTargets()
    {
        if (null == m_pointOfInterest)
        {
            return;
        }

        // Bodies that are not creatures return here, before the point is set as the target again.
        var behaviorCapabilities = m_owningBrainAI.m_body.GetBehaviorCapabilities() as BehaviorComCreature;
        if(null == behaviorCapabilities)
        {
            return;
        }

        var enemyBody = m_owningBrainAI.GetEnemyBody();
        if (null != enemyBody)
        {
            var enemyNPCBody = enemyBody as BodyComponentNPC;
            // An enemy that is not an NPC casts to null, so it never triggers the chase.
            bool inCombat = enemyNPCBody && enemyNPCBody.GetBrain().IsInCombat();

            if (inCombat)
            {
                // chase them!
                float distanceToEnemy = (enemyBody.GetColliderCenter() - m_owningBrainAI.m_body.GetColliderCenter()).magnitude;
                float distanceFromPOI = m_owningBrainAI.GetLastKnownPathingDistanceFromPOI(m_pointOfInterest);
                if(distanceToEnemy < distanceFromPOI)
                {
                    var combatRequest = new MentalStateCombat.Request(enemyBody);
                    m_owningBrainAI.m_aiBrainFSM.RequestStateChange(combatRequest);
                    return;
                }
            }
        }

        m_owningBrainAI.SetAITarget(m_pointOfInterest.gameObject);
    }

    protected override void ThinkMentalStateDerived(float secondsSinceLastThought)
    {
        // Do nothing
    }

    /// <summary>
    /// Called on every tick from TickMentalStateDerived.
    /// </summary>
    void CheckPositionState(float fDeltaSeconds)
    {
        switch (m_scriptedSubstate)
        {
            case ScriptedSubstate.GettingIntoPosition:
                Vector3 destination = GetMentalStateDestination();
                // When the destination lies within the body's height plane, its height is set to
                // the body's, so the radius test becomes horizontal; otherwise the vertical gap
                // counts too.
                if(UtilityMethods.IsTargetWithinBodyHeightPlane(m_owningBrainAI.m_body, destination))
                {
                    destination.y = m_owningBrainAI.transform.position.y;
                }
                var vectorFromDestination = destination - m_owningBrainAI.transform.position;
                var sqrDistanceFromDestination = vectorFromDestination.sqrMagnitude;
                // Compares squared values; for example, a radius of 2 gives a threshold of 4, so a
                // creature 1.5 units away (2.25) starts reacting.
                if (sqrDistanceFromDestination <=  m_reactionRadius * m_reactionRadius)
                {
                    // Without a clip the creature still switches to reacting and triggers the
                    // point, but no scripted animation is entered.
                    if(null != m_animClip)
                    {
                        m_owningBrainAI.m_body.EnterScriptedState(m_animClip, true, true, m_pointOfInterest.m_loopAnim);
                    }
                    m_scriptedSubstate = ScriptedSubstate.Reacting;
                    // Runs once per visit: the substate has already left the approach step, and
                    // the stim filter ignores new points while reacting.
                    m_pointOfInterest.OnFrob(m_owningBrainAI.m_body);
                }
                break;
            case ScriptedSubstate.Reacting:
                // For example, a 3 second duration with 0.5 second ticks goes negative on the
                // seventh tick.
                m_reactionDuration -= fDeltaSeconds;
                if(m_reactionDuration < 0.0f)
                {
                    bool bInScriptedState;
                    // Once the time is up, the state finishes when IsScripted returns false or its
                    // out flag is true; while neither holds, the check repeats on every tick.
                    m_isFinished = ! m_owningBrainAI.m_body.IsScripted(out bInScriptedState) || bInScriptedState;
                }
                break;
        }
    }

    public override void TickMentalStateDerived(float fDeltaSeconds)
    {
        // The combat check runs first and may request a state change before the look and substate
        // steps run.
        CheckForTargets();

        // Looks at the point's focus only while the current target is visible; otherwise the
        // forced look is cleared.
        if(null != m_pointOfInterest && m_owningBrainAI.CanSeeCurrentTarget())
        {
            m_owningBrainAI.m_body.m_bodySockets.ForceTransformLook(m_pointOfInterest.GetLookFocus());
        }
        else
        {
            m_owningBrainAI.m_body.m_bodySockets.ForceTransformLook(null);
        }
        CheckPositionState(fDeltaSeconds);
    }

    public override bool IsStateFinished()
    {
        bool finished = m_isFinished;
        if (!finished && null != m_pointOfInterest)
        {
            // A point that is disabled or deactivated mid-visit ends the state even before the
            // reaction completes.
            finished = !m_pointOfInterest.enabled || !m_pointOfInterest.gameObject.activeInHierarchy;
        }
        return finished;
    }

    protected override void OnExitStateDerived(FSMStateRequest pendingStateRequest)
	{
        // ExitScriptedState is called whenever a clip was loaded, whether or not the reaction step
        // was reached.
        if(null != m_animClip)
        {
            m_owningBrainAI.m_body.ExitScriptedState();
        }

        m_owningBrainAI.SetAITarget(null);
        m_owningBrainAI.m_body.m_bodySockets.ForceTransformLook(null);
    }

    public override string GetMentalStateDebugInfo()
    {
        string toString = "\t" + m_scriptedSubstate.ToString() + "\n";
        if(null != m_animClip)
        {
            toString += "\tAnimClip: " + m_animClip.name + "\n";
        }
        if (null != m_pointOfInterest)
        {
            toString += "\tPoint of Interest: " + m_pointOfInterest.name + "\n";
        }

        return toString;
    }

    public override Vector3 GetMentalStateDestination()
    {
        // With no point, the destination is the creature's own position, so there is no offset to
        // travel.
        var destination = m_owningBrainAI.transform.position;
        if (null != m_pointOfInterest)
        {
            destination = m_pointOfInterest.GetReactionPosition();
        }
        return destination;
    }

    public override Quaternion GetMentalStateRotationFocus()
    {
        // Faces the point's look focus while it is visible; otherwise faces along the movement
        // intention.
        if (null != m_pointOfInterest && m_owningBrainAI.CanSeeCurrentTarget())
        {
            var lookDirection = (m_pointOfInterest.GetLookFocus().position - m_owningBrainAI.transform.position);
            return Quaternion.LookRotation(lookDirection, m_owningBrainAI.transform.up);
        }

        return m_owningBrainAI.GetRotationFromMovementIntention();
    }

    /// <summary>
    /// Only the approach step moves, at the point's approach speed, or at a walk when there is no
    /// point; reacting stands still.
    /// </summary>
    public override MovementSpeed GetMentalStateMovementSpeed()
    {
        var movementSpeed = MovementSpeed.Stand;
        switch (m_scriptedSubstate)
        {
            case ScriptedSubstate.GettingIntoPosition:
                if (null != m_pointOfInterest)
                {
                    movementSpeed = m_pointOfInterest.m_approachSpeed;
                }
                else
                {
                    movementSpeed = MovementSpeed.Walk;
                }
                break;
        }

        return movementSpeed;
    }
}
