/*
 * Holds an NPC body in a trapped state. Entry sets the animator's trapped flag, deactivates the
 * brain, stops motion and ability use, fires the body's trapped event and starts a looping audio
 * cue on the body. Exit clears the flag, reactivates the brain and stops that loop.
 */
using UnityEngine;

[System.Serializable]
class BodyStateTrapped : BodyState
{
    public class Request : FSMStateRequest
    {
        public Request()
            : base(typeof(BodyStateTrapped))
        {
        }
    }

    /// <summary>
    /// Runtime-only handle to the looping cue, kept so OnExitState can stop it.
    /// </summary>
    [System.NonSerialized]
    private SECTR_AudioCueInstance m_trappedBodyLoopInstance;

    public override void InitializeBodyStateDerived()
    {
    }

    public override bool CanBeInterrupted(FSMStateRequest stateRequest)
    {
        FSMUniqueStateID requestID = stateRequest.GetRequestID();
        // Only idle or ghosted requests may interrupt; any other request, a repeated trap
        // included, is refused while trapped.
        bool canBeInterrupted = (typeof(BodyStateIdle) == requestID) ||
            (typeof(BodyStateGhosted) == requestID);

        return canBeInterrupted;
    }

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        m_owningBodyNPC.GetAnimDriver().TriggerTrapped(true);
        m_owningBodyNPC.GetBrain().DeActivateBrain();
        m_owningBodyNPC.ClearVelocityMotorsAndImpulses();
        m_owningBodyNPC.TriggerPlaymakerBodyEvent(PlaymakerBodyEventType.Trapped);
        m_owningBodyNPC.CancelAbilityUsage();

        TMCConfigAudio audioConfig = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
        m_trappedBodyLoopInstance = SECTR_AudioSystem.Play(audioConfig.m_trappedBodyLoopCue, m_owningBody.transform, Vector3.zero, true);
    }

    public override void TickState(float fDeltaSeconds)
    {
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
        m_owningBodyNPC.GetAnimDriver().TriggerTrapped(false);
        m_owningBodyNPC.GetBrain().ReActivateBrain();
        m_trappedBodyLoopInstance.Stop(false);
    }
}
