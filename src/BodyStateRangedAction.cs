/*
 * Drives an NPC body through a ranged action in two phases: an intro/loop phase that ticks the
 * driving ActionAbility until it reports finished, then an outro phase timed against the outro
 * clip's length. OnEnterState copies the action and target from a RangedActionRequest, starts the
 * action and sets the ranged-start animation trigger. TickState moves between the phases, and
 * IsStateFinished is true only in the outro once its timer passes the duration. OnExitState
 * notifies the owning body and clears whichever trigger the current phase left set. While active
 * the body asks for no movement and turns halfway toward the victim on each rotation request.
 */
using UnityEngine;

[System.Serializable]
class BodyStateRangedAction : BodyState
{
    enum RangedActionState
    {
        IntroToLoop,
        Outro,
    }

    /// <summary>
    /// Fallback outro length in seconds, used until the animator reports the real clip duration.
    /// </summary>
    private static float kDefaultOutroDuration = 0.1f;

    private RangedActionState   m_rangedActionState;
    private ActionAbility       m_drivingAction;
    private GameObject          m_intendedVictim;

    private float               m_outroTimer;
    private float               m_outroDuration = kDefaultOutroDuration;
    /// <summary>
    /// Stays false until the animator returns the outro clip's duration; it is reset on each entry
    /// into the outro, so the lookup is retried every tick until it succeeds.
    /// </summary>
    private bool                m_outroDurationVerified;

	public override void InitializeBodyStateDerived()
	{
	}

    public override bool CanEnterState(FSMStateRequest stateRequest)
    {
        RangedActionRequest rangedActionRequest = stateRequest as RangedActionRequest;

        // Entry is refused when the request has no target, because GetIntendedBodyRotation reads
        // the victim's position.
        bool canEnterState = (null != rangedActionRequest.m_rIntendedVictim);

        return canEnterState;
    }

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        RangedActionRequest rangedActionRequest = stateRequest as RangedActionRequest;

        m_drivingAction = rangedActionRequest.m_drivingAction;
        m_intendedVictim = rangedActionRequest.m_rIntendedVictim;

        m_drivingAction.OnActionStart();

        m_owningBodyNPC.m_creatureLOD.DelayDormancy();

        AnimTreeDriverCreature animTree = m_owningBodyNPC.GetAnimDriver();
        animTree.TriggerRangedStart(true);
        m_rangedActionState = RangedActionState.IntroToLoop;
    }
    public override void TickState(float fDeltaSeconds)
    {
        AnimTreeDriverCreature animTree = m_owningBodyNPC.GetAnimDriver();

        switch (m_rangedActionState)
        {
            case RangedActionState.IntroToLoop:
                {
                    if (m_drivingAction.IsActionFinished())
                    {
                        // Swapping the start flag for the end flag moves the animator from the
                        // loop to the outro; the outro timer then starts from zero with the
                        // default duration.
                        m_rangedActionState = RangedActionState.Outro;
                        animTree.TriggerRangedStart(false);
                        animTree.TriggerRangedEnd(true);

                        m_outroTimer = 0.0f;
                        m_outroDuration = kDefaultOutroDuration;
                        m_outroDurationVerified = false;
                    }
                    else
                    {
                        m_drivingAction.UpdateActionDuringAttack(fDeltaSeconds);
                    }
                    break;
                }

            case RangedActionState.Outro:
                {
                    if (!m_outroDurationVerified)
                    {
                        // While the call returns false, m_outroDuration keeps its 0.1 s default;
                        // once it succeeds the reported length is kept and no further lookups are
                        // made for this outro.
                        m_outroDurationVerified = animTree.RequestCurrentClipDuration("BaseLayer.RangedOutro", ref m_outroDuration);
                    }

                    m_outroTimer += fDeltaSeconds;
                    break;
                }
        }
    }
    public override bool IsStateFinished()
    {
        // The comparison is strict: with a 0.5 s outro, a timer of exactly 0.5 is not finished
        // yet, and the state ends on the next tick that pushes it past 0.5.
        bool stateFinished = (RangedActionState.Outro == m_rangedActionState) && (m_outroTimer > m_outroDuration);

        return stateFinished;
    }
    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
        m_owningBodyNPC.OnActionEnd(m_drivingAction);

        AnimTreeDriverCreature animTree = m_owningBodyNPC.GetAnimDriver();
        // Only the trigger belonging to the phase being left is still set, so only that one is
        // cleared.
        switch (m_rangedActionState) // for state we're leaving
        {
            case RangedActionState.IntroToLoop:
            {
                animTree.TriggerRangedStart(false);
                break;
            }

            case RangedActionState.Outro:
            {
                animTree.TriggerRangedEnd(false);
                break;
            }
        }
    }

    public override Vector3 GetVelocityIntention()
    {
        return Vector3.zero;
    }

    public override Quaternion GetIntendedBodyRotation()
    {
        // Looks from the body toward the victim, keeping the body's own up vector so its tilt is
        // preserved.
        Quaternion intendedBodyRotation = Quaternion.LookRotation(m_intendedVictim.transform.position - m_owningBodyNPC.transform.position, m_owningBodyNPC.transform.up);
        // Blending halfway from the current rotation closes half the remaining angle per call: a
        // 90° offset becomes 45°, then 22.5° on the next call if the victim holds still.
        intendedBodyRotation = Quaternion.Slerp(m_owningBodyNPC.transform.rotation, intendedBodyRotation, 0.5f);
        return intendedBodyRotation;
    }

    public override string GetBodyStateDebugInfo()
    {
        string debugInfo = "\tRangedAction: " + m_drivingAction.ToString() + "\n";
        debugInfo += "\t" + m_rangedActionState.ToString() + "\n";

        if (null != m_intendedVictim)
        {
            debugInfo += "\tVictim: " + m_intendedVictim.name + "\n";
        }

        return debugInfo;
    }

    public ActionAbility GetDrivingAction()
    {
        return m_drivingAction;
    }
}
