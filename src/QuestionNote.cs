/*
 * Floats a text note above this object and fades it with the player's distance. Awake decides from
 * the usage intention whether the component runs and caches the display string, text colour and
 * background. Update recomputes the anchor point and alpha each frame, and OnGUI reads both to
 * draw the label twice through one shared GUIStyle, resetting the style's background and text
 * colour before each pass.
 */
using UnityEngine;

public class QuestionNote : MonoBehaviour
{
    public enum UsageIntention { EditorOnly, DevBuildOnly, InGame };

    /// <summary>
    /// Any value other than InGame is also shown in brackets ahead of the note text.
    /// </summary>
    public UsageIntention m_usageIntention = UsageIntention.EditorOnly;

    [SerializeField]
    [Tooltip("Text displayed on this note")]
    string m_note = ">?";

    [Tooltip("Add this value to world y position to raise where this text gets displayed")]
    [SerializeField]
    float m_heightAdjustment = 2;

    public RangedFloat m_visibilityRadii = new RangedFloat(10, 15);

    public bool m_stripBackgroundDuringGameplay = true;

    public GUIStyle m_guiStyle = null;



    /// <summary>
    /// Written by Update and read by OnGUI; below 0.001 the note is not drawn.
    /// </summary>
    float m_visibilityAlpha = 0;

    string m_displayString = string.Empty;

    Color m_textColor;

    Texture2D m_backgroundTexture = null;

    Vector3 m_objectCenter;


    // Use this for initialization
    void Awake ()
    {
        // InGame has no case, so such notes keep whatever enabled state they were given.
        switch (m_usageIntention)
        {
            case UsageIntention.EditorOnly:
                {
                    enabled = false;
                }
                break;

            case UsageIntention.DevBuildOnly:
                {
                    enabled = DebugConsoleScript.IsInDEVMode();
                }
                break;
        }

        m_displayString = CalculateDisplayString();
        m_textColor = m_guiStyle.normal.textColor;

        // Captured once here; OnGUI writes it back into the style for the first pass and clears it
        // for the second.
        m_backgroundTexture = m_stripBackgroundDuringGameplay? null : m_guiStyle.normal.background;

        CalculateObjectCenter();
    }

    void CalculateObjectCenter()
    {
        m_objectCenter = transform.position;
        m_objectCenter.y += m_heightAdjustment;
    }

    void Update ()
    {
        CalculateObjectCenter();

        // Alpha is 1 inside the inner radius, 0 beyond the outer radius, and in between one minus
        // the ratio RangedFloat reports for this distance.
        float distanceFromPlayer = (WorldManager.s_PlayerObject.transform.position - m_objectCenter).magnitude;
        if (distanceFromPlayer < m_visibilityRadii.m_min)
        {
            m_visibilityAlpha = 1;
        }
        else if (distanceFromPlayer > m_visibilityRadii.m_max)
        {
            m_visibilityAlpha = 0;
        }
        else
        {
            m_visibilityAlpha = 1 - m_visibilityRadii.GetRatio(distanceFromPlayer);
        }
    }
    
    Rect CovertScreenPositionToRect(Vector2 screenPosition)
    {
        m_guiStyle.fixedWidth = Screen.width / 2;

        Vector2 retVal = m_guiStyle.CalcSize(new GUIContent(m_displayString));
        retVal     = m_guiStyle.CalcScreenSize(retVal);

        // Centred on x and raised by its full height: a point at (400, 300) with a 200 by 40 size
        // gives a rect starting at (300, 260).
        Rect returnedRect = new Rect(screenPosition.x - .5f * retVal.x, screenPosition.y - retVal.y, retVal.x, retVal.y);

        return returnedRect;
    }

    public void SetNote(string note)
    {
        m_note = note;

        m_displayString = CalculateDisplayString();
    }

    public string CalculateDisplayString()
    {
        string returnedNote = string.Empty;
        if (m_usageIntention != UsageIntention.InGame)
        {
            // A DevBuildOnly note reading Fix me becomes [DevBuildOnly], a newline, then Fix me.
            returnedNote = "[" + m_usageIntention + "]\n";
        }

        returnedNote = returnedNote + m_note;
        return returnedNote;
    }

    void OnGUI()
    {
        if (m_note.Length == 0)
        {
            return;
        }

        if (m_visibilityAlpha < .001f)
        {
            return;
        }

        // Obscure note if game is paused
        if (WorldManager.s_isWorldSimulationPaused)
        {
            return;
        }

        // NOTE: In the shipping game, only render text while placement is in progress
        TMCFinalShippingGame designerGame = GlobalManagers.GetInstance().GetFinalShippingGame();
        if ((null != designerGame) && !designerGame.IsPlacementInProgress())
        {
            return;
        }

        Vector3 worldPosition = m_objectCenter;

        Vector3 screenSpacePoint = WorldManager.s_worldCamera.WorldToScreenPoint(worldPosition);

        // Only points in front of the camera have positive z; GUI coordinates grow downward, so y
        // is flipped against the screen height.
        if (screenSpacePoint.z > 0)
        {
            Vector2 displayNoteWindowScreenPoint = new Vector2(screenSpacePoint.x, Screen.height - screenSpacePoint.y);
                 
            Rect displayWindowRect = CovertScreenPositionToRect(displayNoteWindowScreenPoint);

            m_textColor.a = m_visibilityAlpha;
            Color backgroundTextColor = Color.black;
            backgroundTextColor.a = m_visibilityAlpha;

            m_guiStyle.normal.background = m_backgroundTexture;           
            m_guiStyle.normal.textColor = backgroundTextColor;
            GUI.Label(displayWindowRect, m_displayString, m_guiStyle);
                        
            // Outline
            {
                // The second pass shifts one pixel up and left and draws in the note's own colour
                // with no background, over the black first pass.
                displayWindowRect.x -= 1;
                displayWindowRect.y -= 1;

                m_guiStyle.normal.background = null;
                m_guiStyle.normal.textColor = m_textColor;
                GUI.Label(displayWindowRect, m_displayString, m_guiStyle);                
            }            
        }
    }
}
