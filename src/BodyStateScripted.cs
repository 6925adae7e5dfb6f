/*
 * Plays one scripted animation clip on an NPC body with root motion on, and finishes once the
 * clip's length has elapsed. The nested Request carries the clip and its flags. OnEnterState
 * copies them, hands the clip to the anim driver, sets the scripted trigger, clears velocity
 * motors and impulses and cancels ability use; OnExitState turns the trigger and root motion back
 * off. TickState counts the remaining time down, refilling it for a looping clip, and HasLooped
 * reports that at least one pass has run out.
 */
using UnityEngine;

[System.Serializable]
internal class BodyStateScripted : BodyState
{
    public class Request : FSMStateRequest
    {
        public readonly AnimationClip   m_animClip;
        public readonly bool            m_animInterruptable;
        public readonly bool            m_applyGravity;
        public readonly bool            m_loopAnim;

        public Request(AnimationClip animClip, bool bInterruptableAnim, bool applyGravity, bool loopAnim)
            :   base(typeof(BodyStateScripted))
        {
            m_animClip = animClip;
            m_animInterruptable = bInterruptableAnim;
            m_applyGravity = applyGravity;
            m_loopAnim = loopAnim;
        }
    }

    AnimationClip       m_animClip;
    float               m_animationTimeRemaining;
    bool                m_animInterruptable;
    bool                m_isLooping;
    bool                m_applyGravity;
    bool                m_hasLooped;

    public override void InitializeBodyStateDerived()
    {
    }

    public override bool CanBeInterrupted(FSMStateRequest stateRequest)
    {
        if (!m_animInterruptable)
        {
            return false;
        }

        FSMUniqueStateID requestID = stateRequest.GetRequestID();
        // Even an interruptible scripted state refuses another scripted request, so one scripted
        // clip can't cut off another.
        bool canBeInterrupted = (typeof(BodyStateScripted) != requestID);

        return canBeInterrupted;
    }

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        Request request = stateRequest as Request;

        m_animClip = request.m_animClip;
        m_applyGravity = request.m_applyGravity;
        // With no clip the remaining time stays 0, so IsStateFinished is true right away.
        m_animationTimeRemaining = 0;
        m_isLooping = false;
        m_hasLooped = false;

        AnimTreeDriverCreature animTree = m_owningBodyNPC.GetAnimDriver();

        if (null != m_animClip)
        {
            animTree.SetScriptedAnim(m_animClip);
            m_isLooping = request.m_loopAnim;
            m_animationTimeRemaining = m_animClip.length;
        }

        m_animInterruptable = request.m_animInterruptable;

        animTree.TriggerScripted(true);
        animTree.SetRootMotion(true);
        m_owningBodyNPC.ClearVelocityMotorsAndImpulses();
        m_owningBodyNPC.CancelAbilityUsage();
    }

    public bool HasLooped()
    {
        return m_hasLooped;
    }

    public override void TickState(float fDeltaSeconds)
    {
        m_animationTimeRemaining -= fDeltaSeconds;

        // Strictly below zero: a remaining time of exactly 0 ends the state through
        // IsStateFinished without setting m_hasLooped.
        if(m_animationTimeRemaining < 0.0f)
        {
            m_hasLooped = true;

            if (m_isLooping && m_animClip)
            {
                // The refill drops the overshoot: a 2 s clip at -0.03 s restarts at 2.0, not 1.97.
                m_animationTimeRemaining = m_animClip.length;
            }
        }
    }
    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
        AnimTreeDriverCreature animTree = m_owningBodyNPC.GetAnimDriver();
        animTree.TriggerScripted(false);
        animTree.SetRootMotion(false);
        m_owningBodyNPC.ClearVelocityMotorsAndImpulses();
    }
    public override bool IsStateFinished()
    {
        // A looping clip is refilled in TickState as soon as it goes negative, so it normally
        // never reports finished on its own; a non-looping or clipless state ends once the
        // countdown reaches zero.
        bool finishedAnimation = (m_animationTimeRemaining <= 0.0f);

        return finishedAnimation;
    }

    public override string GetBodyStateDebugInfo()
    {
        string info = string.Empty;

        if(m_animClip)
        {
            info += "\tAnimClip: " + m_animClip.name + " (";
            // A looping clip shows no countdown because it restarts every pass.
            if(m_isLooping)
            {
                info += "Looping";
            }
            else
            {
                info += "TimeRemaining: " + m_animationTimeRemaining.ToString("0.0");
            }

            info += ")\n";
        }

        return info;
    }

    public override bool IsAffectedByGravity()
    {
        return m_applyGravity;
    }
}
