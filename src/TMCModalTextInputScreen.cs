/*
 * A modal text-entry box that stops game time and grabs input while the player types.
 * SetupForTextInput fills the prompt texts, the initial value and the callback. Start then unlocks
 * the cursor, shows the canvas and focuses the field. Every update enables OK only when the
 * trimmed text is non-empty. Stop restores the earlier state and passes the cancel flag and the
 * raw field text to the callback. The cancel button, footer and placeholder are optional parts of
 * the canvas and are checked for null before use.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

[System.Serializable()]
public class TMCModalTextInputScreen : TMCScreen, TMCInputEaterInterface
{
    public delegate void InputFinishedDelegate(TMCModalTextInputScreen finishedTextInput, bool wasCanceled, string harvestedText);
    /// <summary>
    /// This is assigned in the Inspector. InitScreenDerived instantiates it, so each screen works
    /// on its own copy.
    /// </summary>
    [SerializeField, Tooltip("The Canvas object representing the visible input field")]
    private Canvas m_modalCanvasPrefab;
    private bool m_wasCursorLocked;
    private bool m_isFinished;
    private bool m_wasCanceled;
    private InputFinishedDelegate m_inputFinishedDelegate;
    private Canvas m_modalCanvasInstance;
    private InputField m_inputField;
    private Button m_okButton;
    private Button m_cancelButton;
    private Text m_headerText;
    private Text m_footerText;
    private Text m_placeholderText;
    private Text m_okText;
    private Text m_cancelText;

    public TMCModalTextInputScreen() : base(TMCScreenPriority.ModalDialog) { }

    /// <summary>
    /// Unlike the dialogue version, this searches the whole hierarchy through FindInChildren and
    /// returns null instead of throwing when the name is missing. A listener is added only when the
    /// button exists.
    /// </summary>
    private static Button BindButton(Transform parent, string name, UnityAction method)
    {
        Button button = null;
        Transform childTransform = UtilityMethods.FindInChildren(parent, name);
        if (childTransform)
        {
            button = childTransform.GetComponent<Button>();
            button.onClick.AddListener(method);
        }
        return button;
    }
    
    protected override void InitScreenDerived()
    {
        // The input field is looked up with FindChild and has no null check, so it must be a
        // direct child named TextInputField.
        m_modalCanvasInstance = UnityEngine.Object.Instantiate(m_modalCanvasPrefab) as Canvas;
        Transform myCanvasTransform = m_modalCanvasInstance.transform;
        m_inputField = myCanvasTransform.FindChild("TextInputField").GetComponent<InputField>();

        m_okButton = BindButton(myCanvasTransform, "OKButton", OnOKButtonClicked);
        if (null != m_okButton)
        {
            // OK starts disabled. UpdateScreenDerived enables it once there is text.
            m_okButton.interactable = false;
            m_okText = UtilityMethods.GetComponentAmongstFirstLevelChildren<Text>(m_okButton.transform);
        }

        m_cancelButton = BindButton(myCanvasTransform, "CancelButton", OnCancelButtonClicked);
        if (null != m_cancelButton)
        {
            m_cancelText = UtilityMethods.GetComponentAmongstFirstLevelChildren<Text>(m_cancelButton.transform);
        }

        // The canvas is hidden here before the remaining lookups run. The header is required,
        // while the footer and placeholder may be absent.
        m_modalCanvasInstance.gameObject.SetActive(false);

        m_headerText = UtilityMethods.FindInChildren(myCanvasTransform, "HeaderText").GetComponent<Text>();
        Transform footerTransform = UtilityMethods.FindInChildren(myCanvasTransform, "FooterText");
        if (footerTransform)
        {
            m_footerText = ((Text)footerTransform.GetComponent<Text>());
        }

        Transform placeholderTransform = UtilityMethods.FindInChildren(myCanvasTransform, "Placeholder");
        if (placeholderTransform)
        {
            m_placeholderText = ((Text)placeholderTransform.GetComponent<Text>());
        }
    }

    /// <summary>
    /// The header and input field are written without checks. The placeholder and footer are
    /// skipped when the canvas lacks them. An empty text value starts the OK button disabled.
    /// </summary>
    public void SetupForTextInput(string text, string placeholderPrompt, string headerText, string footerText, InputFinishedDelegate inputFinishedDelegate)
    {
        m_headerText.text = headerText;
        if (m_placeholderText)
        {
            m_placeholderText.text = placeholderPrompt;
        }
        if (null != m_footerText)
        {
            m_footerText.text = footerText;
        }
        m_inputField.text = text;
        m_inputFinishedDelegate = inputFinishedDelegate;
    }

    protected override void StartScreenDerived()
    {
        // The cancel label is set only when the canvas has a cancel button.
        m_okText.text = TMCStrings.OK;
        if (null != m_cancelText)
        {
            m_cancelText.text = TMCStrings.CANCEL;
        }
        GlobalManagers.GetInstance().AddTimeStopper(this);
        PlayerInput.InputEnabled = false; // not synchonized with TimeStop.
        m_wasCursorLocked = WorldManager.m_PlayerCursorLocked; // manage this directly as we just checked the screen instead of using the TimeStopper mechanism.
        UtilityMethods.LockPlayerCursorToMouseLook(false);
        m_modalCanvasInstance.gameObject.SetActive(true);
        m_isFinished = false;
        m_wasCanceled = true; // by default, if the modal dialog is forcibly removed, treat it as canceled.
        TMCInputManager.PushInputEater(this);
        // The field is focused last, after the canvas is active, so typing goes straight into it.
        m_inputField.Select();

    }

    public bool OnInputAction(TMCInputAction action)
    {
        switch (action)
        {
            case TMCInputAction.MenuSelect:
                if (m_okButton.interactable)
                {
                    OnOKButtonClicked();
                }
                break;
            case TMCInputAction.MenuExit:
                if (null != m_cancelButton)
                {
                    OnCancelButtonClicked();
                }
                break;
        }
        return true;
    }

    private void OnOKButtonClicked()
    {
        m_isFinished = true;
        m_wasCanceled = false;
    }

    public void OnCancelButtonClicked()
    {
        // This guard keeps a cancel that arrives after OK from turning the result into canceled.
        // OK itself has no such guard.
        if (m_isFinished)
            return;
        m_isFinished = true;
        m_wasCanceled = true;
    }

    protected override void ResumeScreenDerived(TMCScreen previousScreen)
    {
    }

    protected override void PauseScreenDerived()
    {
    }

    /// <summary>
    /// The teardown mirrors StartScreenDerived. The callback runs last, after input and cursor have
    /// been restored.
    /// </summary>
    protected override void StopScreenDerived()
    {
        m_modalCanvasInstance.gameObject.SetActive(false);
        GlobalManagers.GetInstance().RemoveTimeStopper(this);
        PlayerInput.InputEnabled = true;
        UtilityMethods.LockPlayerCursorToMouseLook(m_wasCursorLocked);
        TMCInputManager.PopInputEater(this);
        MindSpaceUIManager.ExitModalHelp();
        if (m_inputFinishedDelegate != null)
        {
            // The field is cleared before the call, so a new delegate set by SetupForTextInput
            // inside the callback survives.
            InputFinishedDelegate callDelegate = m_inputFinishedDelegate;
            m_inputFinishedDelegate = null;
            // The text is passed untrimmed, even though the OK check trims it. For example, "  abc
            // " is passed as "  abc ".
            callDelegate(this, m_wasCanceled, m_inputField.text);
        }
    }

    protected override void UpdateScreenDerived(float deltaSeconds)
    {
        if (null != m_okButton)
        {
            // Whitespace does not count as text. For example, "   " trims to length 0 and disables
            // OK, while " a " trims to "a" and enables it. MenuSelect reads this flag too, so the
            // keyboard cannot confirm empty input either.
            m_okButton.interactable = (m_inputField.text.Trim().Length > 0);
        }
    }

    protected override void OnGUIScreenDerived()
    {
    }

    public override bool IsScreenFinished()
    {
        return m_isFinished;
    }

    public override bool IsModal()
    {
        return true;
    }
}
