/*
 * Performs one whole life fill into the request's target on entry and finishes at once. The fill
 * runs only if the target exists and CanStartFill allows it. The blood line then turns on at the
 * target's focal point and a surge sized by the player's health loss is sent with the fill flag
 * set.
 */
using UnityEngine;

[System.Serializable]
class PlayerBodyStateFilling : BodyState
{
    public class Request : FSMStateRequest
    {
        public readonly FillDrainInterface m_fillDrainTarget;
        public Request(FillDrainInterface fillDrainTarget)
            : base(typeof(PlayerBodyStateFilling))
        {
            m_fillDrainTarget = fillDrainTarget;
        }
    }

    public override void InitializeBodyStateDerived()
    {
    }

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        FillDrainInterface fillDrainInterface = (stateRequest as Request).m_fillDrainTarget;

        bool startedFill;
        if (null != fillDrainInterface && fillDrainInterface.CanStartFill(out startedFill))
        {
            int previousHealth = m_owningBodyPlayer.GetCurrentHealth();
            
            fillDrainInterface.StartLifeFill();
            fillDrainInterface.DoLifeFill(m_owningBodyPlayer);
            fillDrainInterface.StopLifeFill();

            // Health given up by the fill, floored at 1: going from 80 to 60 sends 20, while no
            // change sends 1.
            int healthDelta = Mathf.Max(1, previousHealth - m_owningBodyPlayer.GetCurrentHealth());

            WorldManager.s_PlayerFunctionsScript.BloodLine.BloodLineOn(fillDrainInterface.GetFillDrainFocalPoint());
            WorldManager.s_PlayerFunctionsScript.BloodLine.SendLifeSurge(healthDelta, true);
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
