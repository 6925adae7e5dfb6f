/*
 * A one-shot player state: on entry it recalls all apples through the NPC manager and tries to
 * show the switch-tools tutorial. It reports finished straight away, so nothing happens on tick or
 * exit.
 */
using UnityEngine;

[System.Serializable]
class PlayerBodyStateRemovingAllyWaypoint : BodyState
{
    public override void                    InitializeBodyStateDerived()    {}

    public override void                    OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        GlobalManagers.GetInstance().m_NPCManager.RecallAllApples();

        GlobalManagers.GetInstance().m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.SwitchTools);
    }

    public override void                    TickState(float fDeltaSeconds)     {}

    /// <summary>
    /// The state is finished from the moment it is entered; all of its work happens in
    /// OnEnterState.
    /// </summary>
    public override bool                    IsStateFinished()   { return true; }

    public override void                    OnExitState(FSMStateRequest pendingStateRequest)    {}

    public class Request : FSMStateRequest
    {
        public Request()    : base( typeof( PlayerBodyStateRemovingAllyWaypoint ) ) {}
    }
}
