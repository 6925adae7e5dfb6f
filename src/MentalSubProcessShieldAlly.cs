/*
 * Lets a creature with a support action shield an ally during its parent state's thinking. Each
 * think picks the target, asking the player brain for a suggestion when the ally is the player.
 * When the body is idle and the target can benefit, it requests the ability on that target.
 * Acquiring a target adds this body's shield capacity to it and releasing removes it; releasing
 * also cancels a shield action in progress.
 */
using UnityEngine;
using System;

[Serializable]
// This sub process is shared within the same mental state.  It must be reset after the parent state is exited.
public class MentalSubProcessShieldAlly : MentalSubProcess
{
    /// <summary>
    /// Passed to CanBenefitFromShield as its threshold.
    /// </summary>
    private const float kPercentSatisfaction = 0.8f;

    BodyComponent m_currentShieldingTarget;

    /// <summary>
    /// True only after a think that requested the ability; GetCurrentShieldingTarget reports the
    /// target only then.
    /// </summary>
    bool m_currentlyAttemptingAction;

    public override void StartSubProcess()
    {
    }

    public override void TickSubProcess(float fDeltaSeconds)
    {
    }
    
    public override void ThinkSubProcess(float timeSinceLastThought)
	{
        m_currentlyAttemptingAction = false;

        if(!m_owningBrainAI.m_body.HasSupportAction())
        {
            UnacquireAlly();
            return;
        }

        // A busy body keeps its current target without re-checking it.
        if(!m_owningBrainAI.m_body.IsIdle())
        {
            return;
        }

        CheckAllyBody();

        if(null == m_currentShieldingTarget)
        {
            return;
        }

        if(!m_currentShieldingTarget.CanBenefitFromShield(kPercentSatisfaction))
        {
            return;
        }

        m_currentlyAttemptingAction = true;
        m_owningBrainAI.m_body.RequestAbilityUsage(m_currentShieldingTarget);
    }

    public override void StopSubProcess()
    {
        UnacquireAlly();
    }

    /// <summary>
    /// Releases the previous target first, so this body's capacity sits on one target at a time.
    /// Capacity is added only when a shield action is already current.
    /// </summary>
    void AcquireAlly(BodyComponent allyBody)
    {
        UnacquireAlly();
        m_currentShieldingTarget = allyBody;

        // if we got here by attempting the action
        var actionData = m_owningBrainAI.m_body.GetCurrentActionData() as ActionDataShieldAlly;

        if (actionData)
        {
            m_currentShieldingTarget.AddShieldCapacity(m_owningBrainAI.m_body);
        }
    }

    void UnacquireAlly()
    {
        var actionData = m_owningBrainAI.m_body.GetCurrentActionData() as ActionDataShieldAlly;
        
        if (actionData)
        {
            m_owningBrainAI.m_body.CancelAbilityUsage();
        }

        if(null == m_currentShieldingTarget)
        {
            return;
        }

        m_currentShieldingTarget.RemoveShieldCapacity(m_owningBrainAI.m_body);
        m_currentShieldingTarget = null;
    }

    public BodyComponent GetCurrentShieldingTarget()
    {
        return m_currentlyAttemptingAction ? m_currentShieldingTarget : null;
    }

    void CheckAllyBody()
    {
        BodyComponent allyBody = m_owningBrainAI.GetAllyBody();
        if(WorldManager.s_PlayerBody == allyBody)
        {
            allyBody = WorldManager.s_PlayerBrain.SuggestAnAllyToShield(m_owningBrainAI.m_body);
        }

        // The same target changes nothing, so its capacity is not added twice.
        if (m_currentShieldingTarget == allyBody)
        {
            return;
        }

        if(null == allyBody)
        {
            UnacquireAlly();
        }
        else
        {
            AcquireAlly(allyBody);
        }
    }
}
