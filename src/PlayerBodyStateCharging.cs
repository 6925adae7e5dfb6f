/*
 * Runs the player's charge. Entry starts the charge animation and a looping cue; after one second
 * of ticks the loop stops, a completion cue plays, all owned allies are summoned and the charge
 * ends as completed. The state ends early when the player can't inspect, wasn't alive and well
 * last frame, or stops intending to charge. Exit then ends an uncompleted charge as failed and
 * stops the loop.
 */
using UnityEngine;

[System.Serializable]
class PlayerBodyStateCharging : BodyState
{
    [SerializeField]
    public SECTR_AudioCue m_chargeLoopCue;

    [SerializeField]
    public SECTR_AudioCue m_chargeCompletionCue;

    public class Request : FSMStateRequest
    {
        public Request()
            : base(typeof(PlayerBodyStateCharging))
        {
        }
    }

    /// <summary>
    /// Seconds of continuous charging before allies are summoned.
    /// </summary>
    const float kChargeDuration = 1.0f;

    /// <summary>
    /// Runtime-only fields reset on each entry; m_chargeCompleted makes the completion run once per
    /// entry.
    /// </summary>
    [System.NonSerialized]
    SECTR_AudioCueInstance m_chargeLoopAudioInstance;
    [System.NonSerialized]
    float m_chargeTimer;
    [System.NonSerialized]
    bool m_chargeCompleted;

    public override void InitializeBodyStateDerived()
    {
    }

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        m_chargeCompleted = false;
        m_chargeTimer = kChargeDuration;
        WorldManager.s_PlayerFunctionsScript.BloodLine.PlayChargeAnim();
        m_chargeLoopAudioInstance = SECTR_AudioSystem.Play(m_chargeLoopCue, m_owningBody.transform, Vector3.zero, true);
    }

    public override void TickState(float fDeltaSeconds)
    {
        // After completion the state stays until released, without summoning again.
        if (m_chargeCompleted)
        {
            return;
        }

        m_chargeTimer -= fDeltaSeconds;

        // Strictly below zero, so with 0.016 s ticks completion lands on the 63rd tick, about
        // 1.008 s in.
        if (m_chargeTimer < 0.0f)
        {
            m_chargeLoopAudioInstance.Stop(false);
            SECTR_AudioSystem.Play(m_chargeCompletionCue, m_owningBody.transform, Vector3.zero, false);

            GlobalManagers.GetInstance().m_NPCManager.SummonAllOwnedAllies();
            m_chargeCompleted = true;
            WorldManager.s_PlayerFunctionsScript.BloodLine.EndCharge(true);
        }
    }
    public override bool IsStateFinished()
    {
        if (!WorldManager.s_playerInventory.m_playerCanInspect)
        {
            return true;
        }

        if(!m_owningBodyPlayer.WasAliveAndWellLastFrame())
        {
            return true;
        }

        PlayerActionIntention intention = m_owningBodyPlayer.GetPlayerBrain().GetPlayerActionIntention();
        bool stopCharging = (PlayerActionIntention.Charge != intention);

        return stopCharging;
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
        // A completed charge has already called EndCharge(true), so only an interrupted charge
        // reports false here.
        if (!m_chargeCompleted)
        {
            WorldManager.s_PlayerFunctionsScript.BloodLine.EndCharge(false);
        }

        // After completion the loop was already stopped once in TickState; it is stopped again
        // here either way.
        if(m_chargeLoopAudioInstance)
        {
            m_chargeLoopAudioInstance.Stop(false);
        }
    }
}
