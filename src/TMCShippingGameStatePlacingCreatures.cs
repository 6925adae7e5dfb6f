/*
 * Creature placement state: entry starts the editing music, turns on the placement reticle and
 * makes the placement canvas the current UI. While it runs, the creature name label shows only
 * when no modal is up. Exit hides the label, the reticle and creature placement mode and clears
 * the current UI.
 */
using System;

[Serializable]
public class TMCShippingGameStatePlacingCreatures : TMCShippingGameState
{
    public TMCShippingGameStatePlacingCreatures(): base() {}

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        m_owningGame.PlayEditingMusic();
        m_owningGame.m_LevelLayoutControl.ActivatePlayerReduxReticle(true);
        m_owningGame.SetCurrentUI(m_owningGame.m_LevelLayoutControl.m_PlacementCanvas);
    }

    public override void TickState(float fDeltaSeconds)
    {
        // Re-evaluated every tick, so the label comes back as soon as a modal closes.
        m_owningGame.m_LevelLayoutControl.m_creatureNameText.enabled =
            !(GlobalManagers.GetInstance().m_screenManager.IsAnyModalActive());
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
        // Turned off explicitly because TickState no longer runs after exit.
        m_owningGame.m_LevelLayoutControl.m_creatureNameText.enabled = false;
        m_owningGame.m_LevelLayoutControl.ActivatePlayerReduxReticle(false);
        m_owningGame.m_LevelLayoutControl.ToggleCreaturePlacement(false);
        m_owningGame.SetCurrentUI(null);
    }

    public class Request : FSMStateRequest
    {
        public Request() : base(typeof(TMCShippingGameStatePlacingCreatures)) {}
    }
}
