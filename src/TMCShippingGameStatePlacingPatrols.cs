/*
 * Patrol placement state: entry turns on the reticle, queues an info message through the screen
 * manager and makes the placement canvas the current UI, without starting the editing music.
 * Nothing happens per tick. Exit turns off the reticle and patrol placement mode and clears the
 * current UI.
 */
using System;

[Serializable]
public class TMCShippingGameStatePlacingPatrols : TMCShippingGameState
{
    public TMCShippingGameStatePlacingPatrols() : base() {}

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        m_owningGame.m_LevelLayoutControl.ActivatePlayerReduxReticle(true);
        GlobalManagers.GetInstance().m_screenManager.QueueInfo("Patrols are not implemented yet");
        m_owningGame.SetCurrentUI(m_owningGame.m_LevelLayoutControl.m_PlacementCanvas);
    }

    public override void TickState(float fDeltaSeconds)
    {
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
        m_owningGame.m_LevelLayoutControl.ActivatePlayerReduxReticle(false);
        m_owningGame.m_LevelLayoutControl.TogglePatrolPlacement(false);
        m_owningGame.SetCurrentUI(null);
    }

    public class Request : FSMStateRequest
    {
        public Request() : base(typeof(TMCShippingGameStatePlacingPatrols)) {}
    }
}
