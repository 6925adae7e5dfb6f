/*
 * Performs one whole life drain on entry and then finishes at once. The drain runs only on the
 * brain's current fill/drain target, and only if that target allows a drain from the world
 * camera's position. The blood line then turns on at the target's focal point, a surge sized by
 * the player's health gain is sent, and the drain cue plays.
 */
using UnityEngine;

[System.Serializable]
class PlayerBodyStateDraining : BodyState
{
    public class Request : FSMStateRequest
    {
        public Request()
            : base(typeof(PlayerBodyStateDraining))
        {
        }
    }

    public override void InitializeBodyStateDerived()
    {
    }

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        BrainComponentPlayer playerBrain = m_owningBodyPlayer.GetPlayerBrain();
        FillDrainInterface fillDrainInterface = playerBrain.GetFillDrainTarget();

        // With no target, or one that refuses, entry does nothing and the state still ends on the
        // next check.
        if (null != fillDrainInterface && fillDrainInterface.CanStartDrain(WorldManager.s_worldCamera.transform.position))
        {
            int previousHealth = m_owningBodyPlayer.GetCurrentHealth();
            
            fillDrainInterface.StartLifeDrain();
            fillDrainInterface.DoLifeDrain(m_owningBodyPlayer);
            fillDrainInterface.StopLifeDrain();

            // Health gained by the drain, floored at 1 so the surge is never empty: going from 40
            // to 65 sends 25, while no gain or a loss sends 1.
            int healthDelta = Mathf.Max(1, m_owningBodyPlayer.GetCurrentHealth() - previousHealth);

            WorldManager.s_PlayerFunctionsScript.BloodLine.BloodLineOn(fillDrainInterface.GetFillDrainFocalPoint());
            WorldManager.s_PlayerFunctionsScript.BloodLine.SendLifeSurge(healthDelta, false);

            TMCConfigAudio audioConfig = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
            SECTR_AudioSystem.Play(audioConfig.m_drainCue, m_owningBodyPlayer.transform, Vector3.zero, false);
        }
    }

    public override void TickState(float fDeltaSeconds)
    {
    }
    /// <summary>
    /// Always true, so the state lasts only as long as its entry.
    /// </summary>
    public override bool IsStateFinished()
    {
        // we do all the work on enter
        return true;
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
    }
}
