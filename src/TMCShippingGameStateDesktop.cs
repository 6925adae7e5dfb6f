/*
 * Desktop state: on entry it pauses the simulation, blocks the mind-space UI and hides the redux
 * reticle and builder canvas. On exit it removes the pauser and blocker registrations it added, so
 * the two methods must stay paired.
 */
using System;

[Serializable]
public class TMCShippingGameStateDesktop : TMCShippingGameState
{
    public TMCShippingGameStateDesktop() : base() {}

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        var globalManagers = GlobalManagers.GetInstance();
        globalManagers.AddSimPauser(this);
        globalManagers.m_MindSpaceUIManager.AddMindspaceBlocker(this);
        m_owningGame.m_LevelLayoutControl.ActivatePlayerReduxReticle(false);
        m_owningGame.m_LevelLayoutControl.m_BuilderCanvas.SetActive(false);
    }

    public override void TickState(float fDeltaSeconds)
    {
        bool _;
        // While inside mind space the cursor is left as it is; otherwise it is unlocked from mouse
        // look on every tick.
        if (MindSpaceUIManager.IsInsideMindSpace(out _))
        {
            return;
        }
        UtilityMethods.LockPlayerCursorToMouseLook(false);
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
        var globalManagers = GlobalManagers.GetInstance();
        globalManagers.RemoveSimPauser(this);
        globalManagers.m_MindSpaceUIManager.RemoveMindspaceBlocker(this);
    }

    public class Request : FSMStateRequest
    {
        public Request() : base(typeof(TMCShippingGameStateDesktop)) {}
    }
}
