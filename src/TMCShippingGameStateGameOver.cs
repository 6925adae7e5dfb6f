/*
 * Game-over state: it makes the game-over canvas the current UI with a localized failure message,
 * puts the player body into cutscene mode with a free cursor, and blocks the mind-space UI. Each
 * tick routes UI navigation input to the try-again button. Exit reverses each of these steps and
 * locks the cursor back to mouse look.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class TMCShippingGameStateGameOver : TMCShippingGameState
{
    public TMCShippingGameStateGameOver() : base() {}

    [SerializeField]
    private Button m_tryAgainButton = null;

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        m_owningGame.SetCurrentUI(m_owningGame.m_LevelLayoutControl.m_gameOverCanvas);
        WorldManager.s_PlayerBody.m_InCutscene = true;
        UtilityMethods.LockPlayerCursorToMouseLook(false);
        
        m_owningGame.m_failureText.text = UtilityMethods.GetLocalizedString("ShippingGameDeathFail");
                
        var globalManagers = GlobalManagers.GetInstance();
        globalManagers.m_MindSpaceUIManager.AddMindspaceBlocker(this);
    }

    public override void TickState(float fDeltaSeconds)
    {
        TMCInputManager.UpdateNavigationInputForUI(m_tryAgainButton);
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
        // The canvas is deactivated directly as well as having the current UI cleared below.
        m_owningGame.m_LevelLayoutControl.m_gameOverCanvas.SetActive(false);
        WorldManager.s_PlayerBody.m_InCutscene = false;
        UtilityMethods.LockPlayerCursorToMouseLook(true);
        m_owningGame.SetCurrentUI(null);
        var globalManagers = GlobalManagers.GetInstance();
        globalManagers.m_MindSpaceUIManager.RemoveMindspaceBlocker(this);
    }

    public class Request : FSMStateRequest
    {
        public Request() : base(typeof(TMCShippingGameStateGameOver)) {}
    }
}
