/*
 * Shows queued, timed, coloured help messages one at a time on an instantiated canvas, fading each
 * in and out through alpha and a distortion material value. SetNonModalPopupText appends to three
 * parallel queues (text, duration, colour). UpdateScreenDerived counts down the current message
 * and, when it expires, takes the next entry from all three queues together, or reports the screen
 * finished once they are empty. Pause and resume toggle canvas visibility, and stop empties the
 * queues and the text. InitScreenDerived must run first, because every other method uses the
 * canvas and text it creates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[System.Serializable]
class TMCPopUpHelpScreen : TMCScreen
{
    /// <summary>
    /// Seconds taken to blend a message in after it appears, and to blend it out before its timer
    /// ends.
    /// </summary>
    private const float BlurTime = 0.25f;

    [SerializeField]
    private Canvas m_popUpHelpCanvasPrefab = null;

    private Canvas m_popUpHelpCanvasInstance = null;
    private Text m_popUpText = null;

    private bool m_isFinished = false;
    private float m_timer = 0;
    private float m_distortionTime = 0;
    /// <summary>
    /// The three queues stay in step: the entries at the same position belong to one message, and
    /// every enqueue, dequeue and clear touches all three.
    /// </summary>
    private Queue<float> m_timerQueue = new Queue<float>(8);
    private Queue<string> m_queuedHelp = new Queue<string>(8);
    private Queue<Color> m_queuedColor = new Queue<Color>(8);

    public TMCPopUpHelpScreen() : base(TMCScreenPriority.PopupHelp) {}

    protected override void InitScreenDerived()
    {
        m_popUpHelpCanvasInstance = GameObject.Instantiate(m_popUpHelpCanvasPrefab) as Canvas;
        m_popUpHelpCanvasInstance.gameObject.SetActive(true);
        // Requires the prefab to have a direct child named "HelpText" that carries a Text
        // component.
        m_popUpText = m_popUpHelpCanvasInstance.transform.FindChild("HelpText").GetComponent<Text>();
        // Create a material for the help text distortion effect. This should only be required for this object.
        Material newDistortionMat = new Material(m_popUpText.material);
        // UpdateScreenDerived later sets "_DistStrength" on this copy rather than on the material
        // it was copied from.
        m_popUpText.material = newDistortionMat;
        m_popUpHelpCanvasInstance.enabled = false;
    }

    public void SetNonModalPopupText(string text, float time, Color color, 
        bool clearPreviousQueue)
    {
        // Clearing the queues and zeroing the timer lets the new message replace the current one
        // on the next update with a positive delta, because the timer then drops below zero.
        if (clearPreviousQueue)
        {
            m_queuedHelp.Clear();
            m_timerQueue.Clear();
            m_queuedColor.Clear();
            m_timer = 0.0f;
        }
        else if (m_popUpText.text.Equals(text) || m_queuedHelp.Contains(text))
        {
            return;
        }

        m_queuedHelp.Enqueue(text);
        m_timerQueue.Enqueue(time);
        m_queuedColor.Enqueue(color);
        // Resets the finished flag so that a screen which ran out of messages reports unfinished
        // again.
        m_isFinished = false;
    }

    protected override void StartScreenDerived()
    {
        m_timer = 0.0f;
        m_distortionTime = 0.0f;
    }

    protected override void ResumeScreenDerived(TMCScreen previousScreen)
    {
        m_popUpHelpCanvasInstance.enabled = true;
    }

    protected override void PauseScreenDerived()
    {
        m_popUpHelpCanvasInstance.enabled = false;
    }

    protected override void StopScreenDerived()
    {
        m_timerQueue.Clear();
        m_queuedHelp.Clear();
        m_queuedColor.Clear();
        m_popUpText.text = string.Empty;
    }

    protected override void UpdateScreenDerived(float deltaSeconds)
    {
        m_timer -= deltaSeconds;
        if (m_timer < 0.0f) 
        {
            if (m_timerQueue.Count > 0)
            {
                m_timer = m_timerQueue.Dequeue();
                m_popUpText.text = m_queuedHelp.Dequeue();
                m_popUpText.color = m_queuedColor.Dequeue();
                // Restarts the fade-in for the newly shown message.
                m_distortionTime = BlurTime;
            }
            else 
            {
                // The last message's text stays in place; only the flag changes.
                m_isFinished = true;
                return;
            }
        }

        // The first term fades the message in and the second fades it out. For a 3 s message, 0.1
        // s after it appears the distortion time is 0.15, giving 0.6 + 0 = 0.6 and an alpha of
        // 0.4. With 0.05 s left, the first term is clamped to 0 and the second is 1 − 0.2 = 0.8,
        // giving an alpha of 0.2.
        float distortionStrength = Mathf.Lerp(0.0f, 1.0f, Mathf.Clamp01(m_distortionTime / BlurTime)) +
            Mathf.Lerp(1.0f, 0.0f, Mathf.Clamp01(m_timer / BlurTime));

        Color col = m_popUpText.color;
        col.a = 1.0f - distortionStrength;
        m_popUpText.color = col;
        m_popUpText.material.SetFloat("_DistStrength", distortionStrength);
        // Decremented only after use, so the frame that shows a new message renders at full
        // distortion and zero alpha.
        m_distortionTime -= deltaSeconds;
    }

    protected override void OnGUIScreenDerived()
    {
    }

    public override bool IsScreenFinished()
    {
        return m_isFinished;
    }
}
