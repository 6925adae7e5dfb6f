/*
 * Main tile-building state. Entry starts the editing music, shows the start marker and hides the
 * end marker, enables the reticle, controls UI and builder canvas, and hides the placement canvas.
 * It also plays the next unplayed line from the game's edit VO thread when one exists, then calls
 * DoHome. On the first entry it shows a cyan welcome line with the player's persona name, which
 * TickState fades and then hides, pausing while a modal is open. Leaving the state also marks the
 * welcome as done, so it never shows twice for one instance.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class TMCShippingGameStatePlacingTiles : TMCShippingGameState
{
    public TMCShippingGameStatePlacingTiles() : base() {}

    protected override void InitializeGameStateDerived()
    {
        // Runs during InitializeGameState, so m_welcomeText must already be assigned in the
        // inspector when the machine is initialised.
        m_welcomeText.gameObject.SetActive(false);
    }

    [NonSerialized]
    private bool m_hasBeenWelcomed;

    /// <summary>
    /// Reset to 3 seconds on each entry that still owes a welcome.
    /// </summary>
    [NonSerialized]
    private float m_welcomeDuration = 3.0f;

    [SerializeField]
    private Text m_welcomeText = null;

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        m_owningGame.PlayEditingMusic();

        m_owningGame.m_startMarker.SetActive(true);
        m_owningGame.m_endMarker.SetActive(false);

        m_owningGame.m_LevelLayoutControl.ActivatePlayerReduxReticle(true);
        m_owningGame.m_LevelLayoutControl.SetControlsUIActive(true);

        m_owningGame.m_LevelLayoutControl.m_BuilderCanvas.SetActive(true);
        m_owningGame.m_LevelLayoutControl.m_PlacementCanvas.SetActive(false);

        m_welcomeText.gameObject.SetActive(!m_hasBeenWelcomed);
        if (!m_hasBeenWelcomed)
        {
            m_welcomeDuration = 3.0f;
            m_welcomeText.color = Color.cyan;
            m_welcomeText.text =
                TMCStrings.REDUX_WELCOME + ", " + GlobalManagers.GetInstance().m_steamManager.GetPersonaName();
        }

        var narrativeThreadManager = GlobalManagers.GetInstance().m_narrativeThreadManager;
        var unplayedAction = narrativeThreadManager.GetNextUnplayedActionPrefab(m_owningGame.m_proEditVO);

        // A VO is played only when the thread returned a next unplayed action.
        if (unplayedAction)
        {
            narrativeThreadManager.PlayNarrativeAction(m_owningGame.m_proEditVO, unplayedAction);
        }

        this.m_owningGame.m_LevelLayoutControl.DoHome();
    }

    public override void TickState(float fDeltaSeconds)
    {
        if (m_hasBeenWelcomed)
        {
            return;
        }

        if (GlobalManagers.GetInstance().m_screenManager.IsAnyModalActive())
        {
            return;
        }

        if (m_welcomeDuration > 0.0f)
        {
            // Alpha is the remaining time over 2 seconds, clamped to 0..1. The text stays fully
            // cyan from 3s down to 2s, is at half alpha at 1s and is transparent at 0s.
            m_welcomeText.color =
                Color.Lerp(new Color(0.0f, 1.0f, 1.0f, 0.0f), Color.cyan, Mathf.Clamp01(m_welcomeDuration / 2.0f));
            // Counts down only while no modal is active, because the modal check above returns
            // first.
            m_welcomeDuration -= fDeltaSeconds;
        }
        else
        {
            // Setting the flag makes every later tick and entry skip the greeting.
            m_hasBeenWelcomed = true;
            m_welcomeText.gameObject.SetActive(false);
        }
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
        // Leaving before the fade ends still counts as welcomed, so re-entering does not restart
        // the greeting.
        m_hasBeenWelcomed = true;
        m_welcomeText.gameObject.SetActive(false);
        // Called on every exit, however the state was left.
        m_owningGame.m_LevelLayoutControl.OnTileCompletion();
    }

    public class Request : FSMStateRequest
    {
        public Request() : base(typeof(TMCShippingGameStatePlacingTiles)) {}
    }
}
