/*
 * Runs a melee attack driven by an ActionAbility. The request names the victim and the action, and
 * entry starts the action, the melee animation and an optional sound. The action then advances
 * each tick and decides when the state ends. The body turns halfway toward the victim on each
 * rotation query and moves at twice its movement speed along the brain's velocity intention.
 */
using System;
using UnityEngine;

public class MeleeAttackRequest : FSMStateRequest
{
    public readonly GameObject m_rIntendedVictim;
    public readonly ActionAbility m_drivingAction;

    public MeleeAttackRequest(GameObject rIntendedVictim, ActionAbility drivingAction) : base(typeof(BodyStateMeleeAttack))
    {
        m_rIntendedVictim = rIntendedVictim;
        m_drivingAction = drivingAction;
    }
}

[Serializable]
class BodyStateMeleeAttack : BodyState
{
    [SerializeField]
    SECTR_AudioCue m_meleeCue = null;

    Vector3 m_velocityIntentionInWorldSpace = Vector3.zero;

    private ActionAbility m_drivingAction = null;

    private GameObject m_intendedVictim = null;

    public override void InitializeBodyStateDerived()
    {
    }

    /// <summary>
    /// Refuses any request that has no intended victim.
    /// </summary>
    public override bool CanEnterState(FSMStateRequest stateRequest)
    {
        MeleeAttackRequest request = stateRequest as MeleeAttackRequest;

        bool canEnter = null != request.m_rIntendedVictim;

        return canEnter;
    }

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        MeleeAttackRequest request = stateRequest as MeleeAttackRequest;

        m_drivingAction = request.m_drivingAction;
        m_intendedVictim = request.m_rIntendedVictim;

        m_drivingAction.OnActionStart();

        m_owningBodyNPC.m_creatureLOD.DelayDormancy();

        m_owningBodyNPC.GetAnimDriver().TriggerMelee(true);

        if (m_meleeCue)
        {
            SECTR_AudioSystem.Play(m_meleeCue, m_owningBody.transform, Vector3.zero, false);
        }
    }

    public override void TickState(float fDeltaSeconds)
    {
        m_drivingAction.UpdateActionDuringAttack(fDeltaSeconds);

        Quaternion unusedRotationIntentionWorldSpace;
        BrainComponentAI brain = m_owningBodyNPC.GetBrain();
        brain.GetBodyIntentions(out m_velocityIntentionInWorldSpace, out(unusedRotationIntentionWorldSpace));
    }

    public override bool IsStateFinished()
    {
        bool complete = m_drivingAction.IsActionFinished();

        return complete;
    }

    /// <summary>
    /// Forwards the damage animation event only when the driving action is a melee ability; other
    /// action types ignore it.
    /// </summary>
    public void OnMeleeDamageAnimEvent(float duration)
    {
        ActionAbilityMelee action = m_drivingAction as ActionAbilityMelee;

        if (null != action)
        {
            action.OnMeleeDamageAnimEvent(duration);
        }
    }

    /// <summary>
    /// The body is told the action ended before the melee animation trigger is cleared.
    /// </summary>
    public override void OnExitState(FSMStateRequest pendingStateRequest)
	{
        m_owningBodyNPC.OnActionEnd(m_drivingAction);

        m_owningBodyNPC.GetAnimDriver().TriggerMelee(false);
    }

    public override Vector3 GetVelocityIntention()
    {
        Vector3 result = Vector3.zero;

        if (null != m_owningBodyNPC)
        {
            result = 2.0f * m_owningBodyNPC.GetMovementSpeed() * m_velocityIntentionInWorldSpace;
        }
        return result;
    }

    /// <summary>
    /// Slerps halfway from the current rotation toward the victim, so if the body takes this
    /// rotation each frame the gap halves each time: 90 degrees becomes 45, then 22.5. Without a
    /// victim the current rotation is kept.
    /// </summary>
    public override Quaternion GetIntendedBodyRotation()
    {
        if (m_intendedVictim)
        {
            Quaternion rotation = Quaternion.LookRotation(m_intendedVictim.transform.position - m_owningBodyNPC.transform.position, m_owningBodyNPC.transform.up);
            rotation = Quaternion.Slerp(m_owningBodyNPC.transform.rotation, rotation, 0.5f);
            return rotation;
        }

        return m_owningBodyNPC.transform.rotation;
    }

    public override string GetBodyStateDebugInfo()
    {
        string output = "";
        output += "\tMeleeAction: " + m_drivingAction.ToString() + "\n";
        return output;
    }
}
