/*
 * Modal reader that shows a page of text over a backing image, fading in when opened and fading
 * out after any input action. While it runs, it registers itself as a time stopper and pushes
 * itself as an input eater; both are undone in StopScreenDerived. OpenPageText and OnInputAction
 * only set the open flag and restart the fade timer, and UpdateScreenDerived turns those two
 * values into the alpha of the text and backing. The screen reports finished once it is closed and
 * the fade-out has run out. InitScreenDerived must run before OpenPageText, because it locates the
 * image and text.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[Serializable]
class TMCReadableTextScreen : TMCScreen, TMCInputEaterInterface
{
    /// <summary>
    /// Length of both the fade-in and the fade-out in seconds, and of the input inhibit in
    /// OpenPageText.
    /// </summary>
    private const float kFadeDuration = 0.25f;

    [SerializeField]
    private Canvas m_devLogCanvasPrefab = null;

    private bool m_isOpen = false;

    [NonSerialized]
    private Canvas m_devLogCanvasInstance = null;
    [NonSerialized]
    private Image m_devLogBacking = null;
    [NonSerialized]
    private Text m_devLogText = null;

    /// <summary>
    /// Starts at the full duration, so a screen updated before any page is opened still runs a full
    /// fade-out before it reports finished.
    /// </summary>
    private float m_fadeTimer = kFadeDuration;

    public TMCReadableTextScreen() : base(TMCScreenPriority.ModalDialog)
    {
    }

    public void OpenPageText(string pageText)
    {
        m_devLogText.text = pageText;
        TMCInputManager.InhibitInput(kFadeDuration, false);
        m_isOpen = true;
        m_fadeTimer = kFadeDuration;
        // Full opacity lasts only until the next update, which sets alpha from the restarted
        // timer: after a 0.05 s frame the timer is 0.2 and alpha is 1 − 0.8 = 0.2.
        m_devLogText.color = new Color(1f, 1f, 1f, 1f);
        m_devLogBacking.color = new Color(1f, 1f, 1f, 1f);
    }

    protected override void InitScreenDerived()
    {
        m_devLogCanvasInstance = GameObject.Instantiate(m_devLogCanvasPrefab) as Canvas;
        m_devLogCanvasInstance.enabled = false;
        m_devLogCanvasInstance.gameObject.SetActive(true);
        // Needs the Image to be a direct child of the canvas and the Text to be a direct child of
        // that Image.
        m_devLogBacking = m_devLogCanvasInstance.transform.GetComponentAmongstFirstLevelChildren<Image>();
        m_devLogText = m_devLogBacking.transform.GetComponentAmongstFirstLevelChildren<Text>();
        m_devLogText.text = string.Empty; // Clear the pre-populated text called "Text".
    }

    protected override void StartScreenDerived()
    {
        // Paired with the removal and pop in StopScreenDerived.
        GlobalManagers.GetInstance().AddTimeStopper(this);
        TMCInputManager.PushInputEater(this);
    }

    protected override void ResumeScreenDerived(TMCScreen previousScreen)
    {
        m_devLogCanvasInstance.enabled = true;
    }

    protected override void PauseScreenDerived()
    {
        m_devLogCanvasInstance.enabled = false;
    }

    protected override void StopScreenDerived()
    {
        GlobalManagers.GetInstance().RemoveTimeStopper(this);
        TMCInputManager.PopInputEater(this);
    }

    public bool OnInputAction(TMCInputAction action)
    {
        // Any input action closes the reader.
        m_isOpen = false;
        // Returns true for every action, and the fade-out restarts from full opacity.
        m_fadeTimer = kFadeDuration;
        return true;
    }

    protected override void UpdateScreenDerived(float deltaSeconds)
    {
        if (m_isOpen)
        {
            if (m_fadeTimer > 0.0f)
            {
                m_fadeTimer -= deltaSeconds;
                Color col = Color.white;
                // Alpha rises from 0 to 1 as the timer falls: with 0.1 s left it is 1 − 0.4 = 0.6.
                col.a = Mathf.Clamp01(1.0f - m_fadeTimer / kFadeDuration);
                m_devLogText.color = col;
                m_devLogBacking.color = col;
            }
            else
            {
                m_devLogText.color = Color.white;
                m_devLogBacking.color = Color.white;
            }
        }
        else
        {
            m_fadeTimer -= deltaSeconds;
            Color col = Color.white;
            // Alpha falls with the timer and is not clamped: with 0.1 s left it is 0.4.
            col.a = m_fadeTimer / kFadeDuration;
            m_devLogText.color = col;
            m_devLogBacking.color = col;
        }
    }

    protected override void OnGUIScreenDerived()
    {
    }

    public override bool IsScreenFinished()
    {
        // Both conditions are needed: closing alone would end the screen before the fade-out is
        // visible.
        return !m_isOpen && m_fadeTimer <= 0.0f;
    }

    public override bool IsModal()
    {
        return true;
    }
}
