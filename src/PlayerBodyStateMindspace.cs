/*
 * Keeps the player in a mindspace state that does nothing on entry, tick or exit. It lasts only
 * while the brain's action intention is Mindspace, and any other intention finishes it on the next
 * check.
 */
using UnityEngine;

[System.Serializable]
class PlayerBodyStateMindspace : BodyState
{
    public class Request : FSMStateRequest
    {
        public Request()
            : base(typeof(PlayerBodyStateMindspace))
        {
        }
    }

    public override void InitializeBodyStateDerived()
    {
    }

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
    }

    public override void TickState(float fDeltaSeconds)
    {
    }
    public override bool IsStateFinished()
    {
        BrainComponentPlayer playerBrain = m_owningBodyPlayer.GetPlayerBrain();

        PlayerActionIntention playerActionIntention = playerBrain.GetPlayerActionIntention();

        bool inMindspace = (PlayerActionIntention.Mindspace == playerActionIntention);
        return !inMindspace;
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
    }
}
