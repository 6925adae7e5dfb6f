/*
 * Music trigger placement state: entry turns on the reticle and placement canvas but, unlike most
 * placement states, does not start the editing music. Each tick shows the music name label only
 * while no modal is active. Exit turns off the reticle, music placement mode and label and clears
 * the current UI.
 */
using System;

[Serializable]
public class TMCShippingGameStatePlacingMusicTrigger : TMCShippingGameState
{
    public TMCShippingGameStatePlacingMusicTrigger(): base() {}

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        m_owningGame.m_LevelLayoutControl.ActivatePlayerReduxReticle(true);
        m_owningGame.SetCurrentUI(m_owningGame.m_LevelLayoutControl.m_PlacementCanvas);
    }

    public override void TickState(float fDeltaSeconds)
    {
        m_owningGame.m_LevelLayoutControl.m_musicNameText.enabled = 
            !(GlobalManagers.GetInstance().m_screenManager.IsAnyModalActive());
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
        m_owningGame.m_LevelLayoutControl.ActivatePlayerReduxReticle(false);
        m_owningGame.m_LevelLayoutControl.ToggleMusicPlacement(false);
        // Needed because TickState, which last set the label, stops once the state is left.
        m_owningGame.m_LevelLayoutControl.m_musicNameText.enabled = false;
        m_owningGame.SetCurrentUI(null);
    }

    public class Request : FSMStateRequest
    {
        public Request() : base(typeof(TMCShippingGameStatePlacingMusicTrigger)) {}
    }
}
