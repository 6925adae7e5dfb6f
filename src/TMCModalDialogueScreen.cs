/*
 * A modal message box that stops game time and takes over input until the player confirms or
 * cancels. SetModalText supplies the text, the purpose and a callback, and must run before the
 * screen starts, because StartScreenDerived reads the purpose to decide which buttons to show.
 * Start stops time, disables player input, saves and then unlocks the cursor, and pushes itself as
 * an input eater. Stop undoes each of those steps and then reports, through the callback, whether
 * the dialog was canceled.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

[System.Serializable()]
public class TMCModalDialogueScreen : TMCScreen, TMCInputEaterInterface
{
    public enum Purpose
    {
        Notification,
        Query
    }
        
    /// <summary>
    /// The callback receives the dialog that finished and whether it ended through cancel, which
    /// includes being stopped before any button was pressed.
    /// </summary>
    public delegate void DialogueFinishedDelegate(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled);
    private GameObject m_modalCanvas;
    private Text m_modalText;
    private Button m_cancelButton;
    private Button m_okButton;
    private Text m_cancelText;
    private Text m_continueText;
    private bool m_isFinished;
    /// <summary>
    /// This holds the cursor-lock state from before the dialog opened, so StopScreenDerived can
    /// restore it.
    /// </summary>
    private bool m_wasCursorLocked;
    private bool m_wasCanceled;
    private Purpose m_dialogPurpose;
    private DialogueFinishedDelegate m_dialogueFinishedDelegate;

    public TMCModalDialogueScreen() : base(TMCScreenPriority.ModalDialog) { }

    /// <summary>
    /// FindChild returning null makes this throw, so the named button must exist directly under the
    /// parent.
    /// </summary>
    private static Button BindButton(Transform parent, string name, UnityAction method)
    {
        Button button = parent.FindChild(name).GetComponent<Button>();
        button.onClick.AddListener(method);
        return button;
    }

    protected override void InitScreenDerived()
    {
        // The prefab is loaded from Resources, and the field is then overwritten with a new
        // instance, so the screen owns its own canvas copy.
        m_modalCanvas = Resources.Load("Prefabs/UI/ModalCanvas") as GameObject;
        m_modalCanvas = UnityEngine.Object.Instantiate(m_modalCanvas) as GameObject;
        Transform myCanvasTransform = m_modalCanvas.transform;
        Transform modalBackground = myCanvasTransform.FindChild("ModalBackground");
        m_modalText = ((Text)modalBackground.FindChild("ModalText").GetComponent<Text>());

        m_okButton = myCanvasTransform.FindChild("ContinueButton").GetComponent<Button>();
        m_continueText = (Text)m_okButton.transform.FindChild("Continue").GetComponent<Text>();
        m_cancelButton = myCanvasTransform.FindChild("CancelButton").GetComponent<Button>();
        m_cancelText = (Text)m_cancelButton.transform.FindChild("Cancel").GetComponent<Text>();

        // The Button that BindButton returns is discarded. The fields above already hold the same
        // buttons, found by the same names.
        BindButton(myCanvasTransform, "ContinueButton", OnOKButtonClicked);

        BindButton(myCanvasTransform, "CancelButton", OnCancelButtonClicked);

        // The canvas starts hidden and is shown only by StartScreenDerived.
        m_modalCanvas.SetActive(false);
    }

    /// <summary>
    /// Calling this after start changes the text right away, but the purpose takes effect only at
    /// the next start.
    /// </summary>
    public void SetModalText(string text, Purpose dialogPurpose, DialogueFinishedDelegate dialogueFinishedDelegate)
    {
        m_modalText.text = text;
        m_dialogPurpose = dialogPurpose;
        m_dialogueFinishedDelegate = dialogueFinishedDelegate;
    }

    protected override void StartScreenDerived() 
    {
        // These steps are undone by StopScreenDerived: time stopper, player input, cursor lock,
        // input eater.
        GlobalManagers.GetInstance().AddTimeStopper(this);
        PlayerInput.InputEnabled = false; // not synchonized with TimeStop.
        m_wasCursorLocked = WorldManager.m_PlayerCursorLocked; // manage this directly as we just checked the screen instead of using the TimeStopper mechanism.
        UtilityMethods.LockPlayerCursorToMouseLook(false);
        // A Notification shows a single Continue button. A Query relabels the two buttons as Yes
        // and No and shows the cancel button. Both branches set its active state, so a value left
        // over from a previous use does not carry over.
        switch (m_dialogPurpose)
        {
            case Purpose.Notification:
                m_continueText.text = TMCStrings.CONTINUE;
                m_cancelButton.gameObject.SetActive(false);
                break;
            case Purpose.Query:
                m_cancelText.text = TMCStrings.NO;
                m_continueText.text = TMCStrings.YES;
                m_cancelButton.gameObject.SetActive(true);
                break;
        }
        m_modalCanvas.SetActive(true);
        m_isFinished = false;
        m_wasCanceled = true; // by default, if the modal dialog is forcibly removed, treat it as canceled.
        // The screen is pushed last, once the dialog is ready. From then on it receives menu
        // actions through OnInputAction.
        TMCInputManager.PushInputEater(this);
    }

    /// <summary>
    /// MenuSelect acts like OK and MenuExit acts like Cancel. It returns true for every action,
    /// including ones it ignores.
    /// </summary>
    public bool OnInputAction(TMCInputAction action)
    {
        switch (action)
        {
            case TMCInputAction.MenuSelect:
                OnOKButtonClicked();
                break;
            case TMCInputAction.MenuExit:
                OnCancelButtonClicked();
                break;
        }
        return true;
    }

    private void OnOKButtonClicked()
    {
        m_isFinished = true;
        m_wasCanceled = false;
    }

    private void OnCancelButtonClicked()
    {
        m_isFinished = true;
        m_wasCanceled = true;
    }

    protected override void ResumeScreenDerived(TMCScreen previousScreen) 
    {
        // grab keyboard/joystick controls for menu navigation:
        // force the cursor back to the "OK" button in case we ever
        // support mixed mouse/keyboard controls.
        m_okButton.Select();
    }

    protected override void PauseScreenDerived() 
    {
    }

    protected override void StopScreenDerived() 
    {
        // The delegate is copied and the field cleared before the call. If the callback sets up a
        // new delegate through SetModalText, that new delegate is kept and the old one cannot run
        // twice.
        m_modalCanvas.SetActive(false);
        GlobalManagers.GetInstance().RemoveTimeStopper(this);
        PlayerInput.InputEnabled = true;
        UtilityMethods.LockPlayerCursorToMouseLook(m_wasCursorLocked);
        TMCInputManager.PopInputEater(this);
        MindSpaceUIManager.ExitModalHelp();
        if (m_dialogueFinishedDelegate != null)
        {
            DialogueFinishedDelegate callDelegate = m_dialogueFinishedDelegate;
            m_dialogueFinishedDelegate = null;
            callDelegate(this, m_wasCanceled);
        }
    }

    protected override void UpdateScreenDerived(float deltaSeconds)
    {
    }

    protected override void OnGUIScreenDerived()
    {
    }

    /// <summary>
    /// This becomes true only through the OK or Cancel handlers, which keyboard input reaches
    /// through OnInputAction.
    /// </summary>
    public override bool IsScreenFinished()
    {
        return m_isFinished;
    }

    public override bool IsModal()
    {
        return true;
    }
}
