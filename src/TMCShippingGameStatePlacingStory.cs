/*
 * Story placement state: entry starts the editing music, turns on the placement reticle and makes
 * the placement canvas the current UI, and nothing happens per tick. Exit turns off the reticle
 * and story placement mode and clears the current UI.
 */
using System;

[Serializable]
public class TMCShippingGameStatePlacingStory : TMCShippingGameState
{
    public TMCShippingGameStatePlacingStory() : base() {}

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        m_owningGame.PlayEditingMusic();
        m_owningGame.m_LevelLayoutControl.ActivatePlayerReduxReticle(true);
        m_owningGame.SetCurrentUI(m_owningGame.m_LevelLayoutControl.m_PlacementCanvas);
    }

    public override void TickState(float fDeltaSeconds)
    {
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
        m_owningGame.m_LevelLayoutControl.ActivatePlayerReduxReticle(false);
        m_owningGame.m_LevelLayoutControl.ToggleStoryPlacement(false);
        m_owningGame.SetCurrentUI(null);
    }

    public class Request : FSMStateRequest
    {
        public Request() : base(typeof(TMCShippingGameStatePlacingStory)) {}
    }
}
