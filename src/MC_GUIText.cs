/*
 * Creates world-space TextMesh labels for the mind space, lays each one out through
 * MindSpaceUIManager and adds it to the creature text list. Every SpawnGUIText overload funnels
 * into the full overload, which adds this component and calls Initialize. A positive timeout makes
 * the label a timed text that is queued with the manager. A timed label stays idle until
 * ShowTimedText is called; after that, Update shows it, can scale it in, counts it down in real
 * time and destroys it. Labels that are not timed only run the optional color cycling.
 */
using UnityEngine;
using System.Linq;



public class MC_GUIText : MonoBehaviour
{

    /* Objects */
    public TextMesh m_Text;

    protected MeshRenderer TextRenderer;

    /* Scaling */
    protected Vector3 m_OriginalScale;
    /// <summary>
    /// Seconds left before a shown timed label is destroyed. It only counts down after the first
    /// shown frame and only while no modal text is displayed.
    /// </summary>
    private float fTimeoutTime;
    protected bool m_isShowingTimedText = false;
    private bool m_scaleIn;
    /// <summary>
    /// Set on the first Update after ShowTimedText, so the countdown and the scale-in start on the
    /// frame after that.
    /// </summary>
    private bool m_hasDrawnForAtLeastOneFrame = false;
    private float m_ScaleTime = 0.2f;
    private float m_timeAlive = 0.0f;

    /* Color Cycling */
    private bool m_colorCycling;

    /* Internals */
    private MeshRenderer m_textRenderer;
    private string m_originalText = string.Empty;

    protected virtual void Initialize(string PrintText, Transform TextPos, Color textColor, float size, TextAnchor anchor, TextAlignment alignment, float timeout, bool btimesout, Font font, bool bScalesIn)
    {
        // add mesh renderer to this gameobject
        m_textRenderer = gameObject.AddComponent<MeshRenderer>();
        m_textRenderer.material = MindSpaceUIManager.MindFontMat;
        m_textRenderer.material.SetColor("_Color", textColor);
        m_Text = gameObject.AddComponent<TextMesh>();
        m_Text.font = font;

        transform.position = TextPos.position;
        transform.rotation = TextPos.rotation;
        m_Text.characterSize = size;
        m_Text.alignment = alignment;
        m_Text.anchor = anchor;
        m_originalText = PrintText;
        m_Text.text = PrintText;
        m_Text.color = textColor;
        m_scaleIn = bScalesIn;
        m_OriginalScale = transform.localScale;

        // Layout width is twice the larger of the x and z half-extents, so a label rotated along
        // either horizontal axis reserves its full span. With word spacing on, a size of 0.1 adds
        // another 0.25.
        float offset = Mathf.Max(m_textRenderer.bounds.extents.x, m_textRenderer.bounds.extents.z) * 2.0f;

        if (MindSpaceUIManager.s_addSpaceToWords)
        {
            offset += m_Text.characterSize * 2.5f;
        }


        MindSpaceUIManager.LineEnd(offset, TextPos);

        MindSpaceUIManager.m_mindSpaceInstance.m_mindSpaceCreatureText.Add(gameObject);

        m_scaleIn = bScalesIn;

        fTimeoutTime = timeout;
        m_isShowingTimedText = false;


        // Only timed labels are queued. Until ShowTimedText sets the showing flag, Update does
        // nothing for them except color cycling.
        if (btimesout)
        {
            MindSpaceUIManager.QueueHelpText(this);
        }

    }

    public static GameObject SpawnGUIText(string text, Transform inTransform, Color color, float size, TextAnchor anchor, TextAlignment alignment,
                                                                float Timeout, Font font, bool bScaleIn)
    {
        GameObject text_object = new GameObject(text);
        text_object.tag = SaveLoadManager.kExcludeFromSaveLoadTag; // don't save these text holders!
        text_object.transform.position = inTransform.position;
        text_object.transform.rotation = inTransform.rotation;
        MC_GUIText TextScript = text_object.AddComponent<MC_GUIText>();
        // A timeout of zero or less gives a label that never expires.
        TextScript.Initialize(text, inTransform, color, size, anchor, alignment, Timeout, Timeout > 0f, font, bScaleIn);
        return text_object;
    }


    public static GameObject SpawnGUIText(string text, Transform inTransform)
    {
        // The shorter overloads share these defaults: size 0.1, upper-left anchor, left alignment,
        // no timeout, the mind font and no scale-in.
        GameObject RetGameObject = SpawnGUIText(text, inTransform, MindSpaceUIManager.s_DefaultGUITextColor, 0.1f, TextAnchor.UpperLeft, TextAlignment.Left, 0f, MindSpaceUIManager.MindFont, false);
        return RetGameObject;
    }

    public static GameObject SpawnGUIText(string text, Transform inTransform, Color color)
    {
        GameObject RetGameObject = SpawnGUIText(text, inTransform, color, 0.1f, TextAnchor.UpperLeft, TextAlignment.Left, 0f, MindSpaceUIManager.MindFont, false);
        return RetGameObject;
    }

    public static GameObject SpawnGUIText(string text, Transform inTransform, Color color, float size, TextAnchor anchor, TextAlignment alignment)
    {
        GameObject RetGameObject = SpawnGUIText(text, inTransform, color, size, anchor, alignment, 0f, MindSpaceUIManager.MindFont, false);
        return RetGameObject;
    }

    public static GameObject SpawnGUIText(string text, Transform inTransform, Color color, float size, TextAnchor anchor, TextAlignment alignment, Font font)
    {
        GameObject RetGameObject = SpawnGUIText(text, inTransform, color, size, anchor, alignment, 0f, font, false);
        return RetGameObject;
    }

    public static GameObject SpawnGUIText(string text, Transform inTransform, Color color, float size, TextAnchor anchor, TextAlignment alignment, float Timeout, bool bScaleIn)
    {
        GameObject RetGameObject = SpawnGUIText(text, inTransform, color, size, anchor, alignment, Timeout, MindSpaceUIManager.MindFont, bScaleIn);
        return RetGameObject;
    }

    void Update()
    {
        // skip out if not showing right now
        if (m_isShowingTimedText == false)
        {
            UpdateCyclingColors();
            return;
        }

        // While modal text is up, the label is blanked every frame. Its timer is frozen because
        // the countdown branch is skipped.
        if (MindSpaceUIManager.IsDisplayingModalText())
        {
            m_Text.text = string.Empty;
        }
        else if (m_hasDrawnForAtLeastOneFrame)
        {
            m_Text.text = m_originalText;

            //Timer
            float deltaTime = UtilityMethods.GetSafeDeltaRealTime();
            fTimeoutTime -= deltaTime;
            m_timeAlive += deltaTime;


            if (m_scaleIn)
            {
                // Scale grows linearly from zero to the original over m_ScaleTime. For example,
                // 0.1 s alive with a 0.2 s scale time gives half scale.
                transform.localScale = Vector3.Lerp(Vector3.zero, m_OriginalScale, Mathf.Clamp01(m_timeAlive / m_ScaleTime));
            }


            if (fTimeoutTime < 0)
            {
                // The label leaves the help text queue before its object is destroyed.
                MindSpaceUIManager.DeQueueHelpText(this);
                Destroy(gameObject);
            }
        }
        else
        {
            if (m_scaleIn)
            {
                // On the first shown frame the label starts from zero scale and plays the reward
                // effect, so the scale-in on later frames grows from nothing.
                transform.localScale = Vector3.zero;
                FXManager.PlayEffect(gameObject, TMC_UtilityFX.MINDSPACE_BEHAVIOR_REWARD);
            }


            // role over into being on next frame, when is really shows up
            m_hasDrawnForAtLeastOneFrame = true;
        }
    }



    /*******************
     * COLOR CYCLING
     ********************/

    public void SetColorCycling(bool wantColorCycling)
    {
        m_colorCycling = wantColorCycling;
    }

    private void UpdateCyclingColors()
    {
        if (!m_colorCycling)
        {
            return;
        }

        // Each frame the color is derived from the application's real time since startup and
        // written to the material's _Color property.
        Color newColor = TMC_GUIUtilityMethods.CalculateOldProCycleColor(GlobalManagers.s_appRealTimeSinceStartup);
        m_textRenderer.material.SetColor("_Color", newColor);
    }

    public void ShowTimedText()
    {
        // Enables the renderer and clears the first-frame flag, so the next Update treats this as
        // a fresh show and redoes the zero-scale and effect step.
        this.m_Text.renderer.enabled = true;
        m_isShowingTimedText = true;
        m_hasDrawnForAtLeastOneFrame = false;
    }
}
