/*
 * A menu button that starts a new game through a small state machine that Clicked and Update drive
 * together. Clicked acts only when new games are allowed and the button is waiting. It asks for
 * confirmation through a modal dialog when a valid save with the tutorial flag exists; otherwise
 * it starts right away. Starting locks the cursor, hides every menu button and ButtonSpaz
 * renderer, plays the blackout effect, stops the menu music and enters the fading state. Update
 * counts the fade down in real time, then loads LevelLoad once and stays in DidEeeet.
 */
using UnityEngine;

public class NewGameButton : MenuButton {

    public string LevelLoad;
   
    public PostAnimationFX m_BlackOutEffect;
    public MainMenuSequence m_MenuControl;
    public GameObject m_menuCamera;
    /// <summary>
    /// Static, so it gates every NewGameButton; while it is false, Clicked does nothing and returns
    /// false.
    /// </summary>
    public static bool bNewGameAvailable = true;
    private enum NewGameDoingState { 
        WaitingForEeeet, 
        ConfirmingEeeet, 
        FadingEeeet,
        DoingEeeet, 
        DidEeeet
    };
    private NewGameDoingState m_newGameDoingState;
    
    /// <summary>
    /// Seconds counted down while FadingEeeet before the load. It is never reset, which is
    /// consistent with DidEeeet being a final state.
    /// </summary>
    private float m_fadeTime = 1.0f;

    void Start() {
        m_newGameDoingState = NewGameDoingState.WaitingForEeeet;
    }
    
    public override bool Clicked() {
        if (bNewGameAvailable && NewGameDoingState.WaitingForEeeet == m_newGameDoingState) {
            bool bSaveFileExists;
            bool bSaveFileTutorial;
            
            // Confirmation happens only when a valid save exists and its tutorial flag is set;
            // every other case starts immediately.
            if (SaveLoadManager.DoesValidSaveFileExist(out bSaveFileExists, out bSaveFileTutorial) && bSaveFileTutorial) {
                ConfirmNewGame();
            } else {
                DoEeeet();
            }
            
            return true;
        }
        
        // Returned while a confirmation, fade or load is under way, so repeated clicks are
        // ignored.
        return false;
    }
    
    void ConfirmNewGame() {
        m_newGameDoingState = NewGameDoingState.ConfirmingEeeet;
        
        // Pop a dialog up to confirm
        GlobalManagers.GetInstance().m_screenManager.ShowModalDialogue(
            TMCStrings.CONFIRM_NEWGAME,
            TMCModalDialogueScreen.Purpose.Query,
            this.OnNewGameConfirmed
        );
    }
    
    void OnNewGameConfirmed(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled) {
        if (wasCanceled) {
            // A cancel returns the button to waiting, so a later click can start the flow again.
            m_newGameDoingState = NewGameDoingState.WaitingForEeeet;
        } else {
            DoEeeet();
        }
    }
    
    void DoEeeet() {
        Screen.lockCursor = true;
        WorldManager.m_PlayerCursorLocked = true;

        MenuButton[] allButtons = FindObjectsOfType<MenuButton>() as MenuButton[];
        for (int cntr = 0; cntr < allButtons.Length; ++cntr) {
            allButtons[cntr].renderer.enabled = false;
        }

        ButtonSpaz[] allSpazes = FindObjectsOfType<ButtonSpaz>() as ButtonSpaz[];
        for (int cntr = 0; cntr < allSpazes.Length; ++cntr) {
            allSpazes[cntr].renderer.enabled = false;
        }

        FXManager.PlayScreenEffect(m_BlackOutEffect);

        m_MenuControl.StopMusic();
        
        m_newGameDoingState = NewGameDoingState.FadingEeeet;        
    }

    void Update() {
        switch (m_newGameDoingState) {
        case NewGameDoingState.DoingEeeet:
            // The state moves on before the load call, so the load is requested only once.
            m_newGameDoingState = NewGameDoingState.DidEeeet;
            GlobalManagers.GetInstance().LoadLevelWithPROgress(LevelLoad, false, false);
            break;
        
        case NewGameDoingState.FadingEeeet:
                if (m_fadeTime <= 0.0f) {
                    m_newGameDoingState = NewGameDoingState.DoingEeeet;
                } else {
                    // With a 1.0 s fade at 60 frames per second, about 60 frames pass before the
                    // switch to DoingEeeet, and the load comes on the frame after that.
                    m_fadeTime -= UtilityMethods.GetSafeDeltaRealTime();
                }
            break;
        
        default:
            break;
        }
    }
}
