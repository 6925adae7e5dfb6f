/*
 * Draws a fading on-screen label naming a targeted creature or well. For a marked creature the
 * player can inspect, it also draws a stack of info boxes in the lower-left corner, framed and
 * joined to the label by lines. SetBodyInfo, SetMapCreatureInfo and SetMapWellInfo fill in the
 * text, colour and measured sizes and restart the fade; they measure with the GUI styles that
 * InitScreenDerived creates and ResumeScreenDerived sizes, so those must run first.
 * UpdateScreenDerived counts the fade down and places the label, OnGUIScreenDerived draws
 * everything with an alpha falling from 1 to 0, and IsScreenFinished ends the screen when the fade
 * runs out. In map mode the label position comes from a supplied screen point rather than the
 * world camera.
 */
using InControl;
using System;
using System.Linq;
using UnityEngine;

[Serializable]
class TMCTargetedBodyInfoScreen : TMCScreen
{
    /// <summary>
    /// Sets how many seconds a label stays up after the last Set call. It is also the divisor that
    /// turns m_fadeTimer into alpha.
    /// </summary>
    public static float kFadeDuration = 0.8f;

    /// <summary>
    /// UpdateScreenDerived counts this down from kFadeDuration, and every Set method resets it. It
    /// may fall below zero, which IsScreenFinished treats as done.
    /// </summary>
    private float m_fadeTimer = kFadeDuration;
    private Color m_infoColor;
    private GUIStyle m_infoBoxGUIStyle;
    private GUIStyle m_tooltipGUIStyle;
    private GUIStyle m_lineGUIStyle;
    /// <summary>
    /// Screen rects of the six inspection boxes. SetBodyInfo lays them out, and each is drawn only
    /// while its matching text is non-empty.
    /// </summary>
    private Rect m_statUpgradeRect = new Rect();
    private Rect m_movementRect = new Rect();
    private Rect m_actionRect = new Rect();
    private Rect m_specialsRect = new Rect();
    private Rect m_enemiesRect = new Rect();
    private Rect m_alliesRect = new Rect();
    private string m_statUpgradeText = string.Empty;
    private string m_movementText = string.Empty;
    private string m_actionText = string.Empty;
    private string m_specialsText = string.Empty;
    private string m_enemiesText = string.Empty;
    private string m_alliesText = string.Empty;
    private string m_creatureName;
    private bool m_showInspectionInfo;
    /// <summary>
    /// Hold the top and bottom centre of the box stack and its right edge. The frame and the lines
    /// to the creature name use them as anchors.
    /// </summary>
    private Vector2 m_boxConnectionPointTop = new Vector2();
    private Vector2 m_boxConnectionPointBottom = new Vector2();
    private float m_boxConnectionRightEdge;
    private BodyComponent m_targetedBody;
    /// <summary>
    /// Holds the measured on-screen size of the name label. It is reused for clamping in
    /// UpdateScreenDerived and for the label rect.
    /// </summary>
    private Vector2 m_tooltipRectDimensions;
    private Vector2 m_targetGUIPoint = Vector2.zero;
    private bool m_bodyIsOnscreen;
    private Rect m_horizontalLine = new Rect();
    private Rect m_verticalLine = new Rect();
    /// <summary>
    /// Shared by all instances. Each use sets all of its fields first, so no value carries over
    /// between draws.
    /// </summary>
    private static Rect s_scratchRect = new Rect();
    /// <summary>
    /// Fixed at construction. True means the map view, which takes positions from callers; false
    /// means the world view, which projects the targeted body through the world camera.
    /// </summary>
    private readonly bool m_mapInfo;
    private Vector3 m_targetScreenPointFromMap = Vector3.zero;

    public TMCTargetedBodyInfoScreen(bool mapInfo) : base(TMCScreenPriority.Ambient)
    {
        m_mapInfo = mapInfo;
    }

    /// <summary>
    /// Left margin of the info boxes in pixels: a twentieth of the screen width, using integer
    /// division, so 1920 gives 96.
    /// </summary>
    private static int GetBoxLeft()
    {
        return Screen.width/20;
    }
    
    /// <summary>
    /// Gap between the box stack and the bottom of the screen, for example 54 at a height of 1080.
    /// </summary>
    private static int GetBoxBottom()
    {
        return Screen.height/20;
    }
    
    /// <summary>
    /// Sizes one info box to its text and places it directly above the boxes already placed, so the
    /// first call sits lowest. totalHeight grows by each box's height and sets the new y in GUI
    /// coordinates, which run down from the top. At a height of 1080 with a 54 margin, boxes of
    /// height 20 then 30 get y values of 1006 then 976. largestRectWidth keeps the widest box so
    /// far.
    /// </summary>
    private void CalculateRect(ref Rect rectToCalculate, string text, ref float totalHeight, ref float largestRectWidth)
    {
        Vector2 textSize = m_infoBoxGUIStyle.CalcSize(new GUIContent(text));
        textSize = m_infoBoxGUIStyle.CalcScreenSize(textSize);
        rectToCalculate.width = textSize.x;
        largestRectWidth = Mathf.Max(largestRectWidth, rectToCalculate.width);

        rectToCalculate.height = textSize.y;
        rectToCalculate.x = GetBoxLeft();
        totalHeight += rectToCalculate.height;
        rectToCalculate.y = Screen.height - totalHeight - GetBoxBottom();
    }
    
    /// <summary>
    /// Returns the world point the label hangs from: the body's fill/drain focal point lifted by
    /// 0.8 of its effective height. The lift is scaled down in proportion when the camera is closer
    /// than 3 units. For example, a body 2 high seen from 1.5 units is lifted 1.6 × 0.5 = 0.8.
    /// </summary>
    private static Vector3 GetTooltipPosition(BodyComponent targetedBody)
    {
        Vector3 focalPoint = targetedBody.GetFillDrainFocalPoint();

        Transform cameraTransform = WorldManager.s_worldCamera.transform;
        float distanceFromCamera = (cameraTransform.position - focalPoint).magnitude;

        float bodyHeight = targetedBody.GetEffectiveHeight();
        float distanceToStartAdjusting = 3f;
        float minimumAdjustment = 0.8f * bodyHeight;
        float adjustment = minimumAdjustment;
        if (distanceFromCamera < distanceToStartAdjusting)
        {
            adjustment *= distanceFromCamera / distanceToStartAdjusting;
        }
        focalPoint.y += adjustment;

        return focalPoint;
    }

    /// <summary>
    /// Sets the name, colour and inspection boxes for a targeted body and restarts the fade. Only
    /// BodyComponentNPC bodies get allegiance colouring and inspection boxes; any other body keeps
    /// the yellow default and its plain name.
    /// </summary>
    public void SetBodyInfo(BodyComponent targetedBody, string prefix, string creatureName)
    {
        m_targetedBody = targetedBody;
        Color creatureColor = Color.yellow;

        BehaviorComCreature behaviorThing = null;
        BodyComponentNPC bodyComponentNPC = targetedBody as BodyComponentNPC;
        if (null != bodyComponentNPC)
        {
            behaviorThing = bodyComponentNPC.GetBehaviorCapabilities(bUseGroupThink: true) as BehaviorComCreature;
            TMCAllegiance draggableAllegiance = behaviorThing.DetermineAllegianceToHero();
            TMCOptions options = GlobalManagers.GetInstance().m_options;
            bool colorBlindMode = options.m_colorBlindMode;

            // Enemies turn red and allies green, while neutrals stay yellow. In colour-blind mode
            // a HOSTILE, FRIENDLY or NEUTRAL line is also placed above the name.
            switch (draggableAllegiance)
            {
                case TMCAllegiance.Enemy:
                    if (colorBlindMode)
                    {
                        creatureName = TMCStrings.HOSTILE + "\n" + creatureName;
                    }
                    creatureColor = Color.red;
                    break;
                case TMCAllegiance.Ally:
                    if (colorBlindMode)
                    {
                        creatureName = TMCStrings.FRIENDLY + "\n" + creatureName;
                    }
                    creatureColor = Color.green;
                    break;
                case TMCAllegiance.Neutral:
                    if (colorBlindMode)
                    {
                        creatureName = TMCStrings.NEUTRAL + "\n" + creatureName;
                    }
                    break;
            }
        }

        // Inspection boxes appear only for an NPC that the player is able to inspect and has
        // marked.
        m_showInspectionInfo = (null != bodyComponentNPC)
            && WorldManager.s_playerInventory.m_playerCanInspect
            && bodyComponentNPC.HasBeenMarkedByPlayer();
        m_creatureName = prefix + creatureName;
        m_infoColor = creatureColor;
        m_fadeTimer = kFadeDuration;

        // The label is measured with the prefix and any colour-blind line included, at the tooltip
        // style's current font size. A font change in ResumeScreenDerived therefore affects only
        // labels set after it.
        m_tooltipRectDimensions = m_tooltipGUIStyle.CalcSize(new GUIContent(m_creatureName));
        m_tooltipRectDimensions = m_tooltipGUIStyle.CalcScreenSize(m_tooltipRectDimensions);

        if (m_showInspectionInfo)
        {
            behaviorThing.BuildMindspacePreview(out m_statUpgradeText, out m_movementText, out m_actionText, out m_specialsText, out m_enemiesText, out m_alliesText);

            float largestRectWidth = 0f;
            float totalHeight = 0f;

            // Boxes are placed from the bottom up, allies first and stat upgrades last, so stat
            // upgrades end up on top. An empty text skips both measuring and drawing, so its rect
            // keeps its previous value and is never shown.
            if (m_alliesText.Length > 0)
            {
                CalculateRect(ref m_alliesRect, m_alliesText, ref totalHeight, ref largestRectWidth);
            }

            if (m_enemiesText.Length > 0)
            {
                CalculateRect(ref m_enemiesRect, m_enemiesText, ref totalHeight, ref largestRectWidth);
            }

            if (m_specialsText.Length > 0)
            {
                CalculateRect(ref m_specialsRect, m_specialsText, ref totalHeight, ref largestRectWidth);
            }

            if (m_actionText.Length > 0)
            {
                CalculateRect(ref m_actionRect, m_actionText, ref totalHeight, ref largestRectWidth);
            }

            if (m_movementText.Length > 0)
            {
                CalculateRect(ref m_movementRect, m_movementText, ref totalHeight, ref largestRectWidth);
            }

            if (m_statUpgradeText.Length > 0)
            {
                CalculateRect(ref m_statUpgradeRect, m_statUpgradeText, ref totalHeight, ref largestRectWidth);
            }

            // Make all the boxes the same width.
            if (totalHeight > 0f)
            {
                // totalHeight is zero only when all six texts were empty. Every rect gets the
                // common width, including unused ones, which are not drawn anyway.
                m_statUpgradeRect.width = largestRectWidth;
                m_movementRect.width = largestRectWidth;
                m_actionRect.width = largestRectWidth;
                m_specialsRect.width = largestRectWidth;
                m_enemiesRect.width = largestRectWidth;
                m_alliesRect.width = largestRectWidth;
            }
            else // There are not any infoTexts at all.
            {
                // With no texts, a single LABEL_EMPTY box is measured, so the stack and its frame
                // still have a size.
                m_statUpgradeText = TMCStrings.LABEL_EMPTY;
                CalculateRect(ref m_statUpgradeRect, m_statUpgradeText, ref totalHeight, ref largestRectWidth);
            }

            // Now determine the boxConnection points.
            m_boxConnectionPointBottom.x = GetBoxLeft() + 0.5f * largestRectWidth;
            // The bottom anchor is the centre of the stack's base, the top anchor sits totalHeight
            // above it, and the right edge is GetBoxLeft plus the widest box. With a left of 96
            // and a widest box of 200, the anchors sit at x 196 and the right edge at 296.
            m_boxConnectionPointBottom.y = Screen.height - GetBoxBottom();

            m_boxConnectionPointTop.x = m_boxConnectionPointBottom.x;
            m_boxConnectionPointTop.y = m_boxConnectionPointBottom.y - totalHeight;

            m_boxConnectionRightEdge = m_boxConnectionPointBottom.x + 0.5f * largestRectWidth;
        }
    }

    /// <summary>
    /// Map version of SetBodyInfo: the label position is supplied rather than projected, and a
    /// MAP_SUMMON line is placed above the name.
    /// </summary>
    public void SetMapCreatureInfo(BodyComponent targetedBody, string creatureLabel, Vector3 targetScreenPointFromMap)
    {
        m_targetScreenPointFromMap = targetScreenPointFromMap;
        SetBodyInfo(targetedBody, TMCStrings.MAP_SUMMON + "\n", creatureLabel);
    }

    /// <summary>
    /// Shows a well on the map with a cyan label, no body and no inspection boxes. Because
    /// m_targetedBody is null, the screen only stays up in map mode. Outside map mode,
    /// IsScreenFinished reports done at once and OnGUIScreenDerived draws nothing.
    /// </summary>
    public void SetMapWellInfo(WellObjectScript well, string wellLabel, Vector3 targetScreenPointFromMap)
    {
        m_targetScreenPointFromMap = targetScreenPointFromMap;

        m_targetedBody = null;
        m_showInspectionInfo = false;
        m_creatureName = wellLabel;
        m_infoColor = Color.cyan;
        m_fadeTimer = kFadeDuration;

        m_tooltipRectDimensions = m_tooltipGUIStyle.CalcSize(new GUIContent(m_creatureName));
        m_tooltipRectDimensions = m_tooltipGUIStyle.CalcScreenSize(m_tooltipRectDimensions);
    }

    protected override void InitScreenDerived()
    {
        // Styles come from the owning manager's Clone methods and are adjusted here: box text is
        // left-aligned and the label is centred.
        m_infoBoxGUIStyle = m_owningManager.CloneInfoGUIStyle();
        m_infoBoxGUIStyle.alignment = TextAnchor.MiddleLeft;

        m_tooltipGUIStyle = m_owningManager.CloneTooltipGUIStyle();
        m_tooltipGUIStyle.alignment = TextAnchor.MiddleCenter;

        // The map label gets 5 pixels of padding on every side and the world label gets none. Both
        // have their border and margin set to zero.
        if (m_mapInfo)
        {
            m_tooltipGUIStyle.border = new RectOffset();
            m_tooltipGUIStyle.padding = new RectOffset(5, 5, 5, 5);
            m_tooltipGUIStyle.margin = new RectOffset();
        }
        else
        {
            m_tooltipGUIStyle.border = new RectOffset();
            m_tooltipGUIStyle.padding = new RectOffset();
            m_tooltipGUIStyle.margin = new RectOffset();
        }

        m_lineGUIStyle = m_owningManager.CloneLineGUIStyle();
    }

    protected override void StartScreenDerived()
    {
    }

    protected override void ResumeScreenDerived(TMCScreen previousScreen)
    {
        // Font sizes follow the screen height, using integer division. At 1080 the box text is 14,
        // and the label is 21 on the map or 25 in the world view.
        m_infoBoxGUIStyle.fontSize = Screen.height/75;
        if (m_mapInfo)
        {
            m_tooltipGUIStyle.fontSize = Screen.height/50;
        }
        else
        {
            m_tooltipGUIStyle.fontSize = Screen.height/42;
        }
    }

    protected override void PauseScreenDerived()
    {
    }

    protected override void StopScreenDerived()
    {
    }

    protected override void UpdateScreenDerived(float deltaSeconds)
    {
        // The timer keeps falling past zero, and IsScreenFinished stops the screen once it reaches
        // zero.
        m_fadeTimer -= deltaSeconds;

        // In world mode m_targetedBody is projected every frame, so the label follows a moving
        // body.
        Vector3 targetScreenPoint = m_mapInfo ? m_targetScreenPointFromMap : WorldManager.s_worldCamera.WorldToScreenPoint(GetTooltipPosition(m_targetedBody));
        // A projected z at or below zero means the point is behind the camera. The name label is
        // then skipped, but the info boxes are still drawn.
        m_bodyIsOnscreen = targetScreenPoint.z > 0f;
        if (m_bodyIsOnscreen)
        {
            // x is clamped so the centred label stays fully on screen: a width of 1920 and a label
            // width of 200 allow 100 to 1820. Screen y runs up from the bottom, so it is flipped
            // to GUI y, which runs down. It is capped at two label heights above the bottom
            // because one height is added next.
            float targetX = Mathf.Clamp(targetScreenPoint.x, 0.5f*m_tooltipRectDimensions.x, Screen.width - 0.5f*m_tooltipRectDimensions.x);
            float targetY = Mathf.Clamp(Screen.height-targetScreenPoint.y, 0f, Screen.height-2f*m_tooltipRectDimensions.y);
            m_targetGUIPoint.Set(targetX, targetY);

            // Turns the centre point into the label's top-left corner and moves it one label
            // height lower. A point at (50, 540) with a 200 by 30 label is drawn from (0, 570).
            m_targetGUIPoint.x -= 0.5f*m_tooltipRectDimensions.x;
            m_targetGUIPoint.y += m_tooltipRectDimensions.y;
        }
    }

    protected override void OnGUIScreenDerived()
    {
        // World mode draws nothing without a body or while the world simulation is paused.
        if (!m_mapInfo)
        {
            if (null == m_targetedBody)
            {
                return;
            }

            if (WorldManager.s_isWorldSimulationPaused)
            {
                return;
            }
        }

        // Alpha falls linearly from 1 to 0 over the fade, so 0.4 seconds left gives 0.5.
        float alpha = m_fadeTimer / kFadeDuration;

        DrawCreatureName(alpha);
        
        if (m_showInspectionInfo)
        {
            // The boxes get a cyan backing that fades along with the label.
            Color bgc = Color.cyan;
            bgc.a = alpha;
            GUI.backgroundColor = bgc;

            if (m_statUpgradeText.Length > 0)
            {
                DrawInfo(m_statUpgradeRect, m_statUpgradeText, alpha, m_infoColor);
            }
            if (m_movementText.Length > 0)
            {
                DrawInfo(m_movementRect, m_movementText, alpha, m_infoColor);
            }
            if (m_actionText.Length > 0)
            {
                DrawInfo(m_actionRect, m_actionText, alpha, m_infoColor);
            }
            if (m_specialsText.Length > 0)
            {
                DrawInfo(m_specialsRect, m_specialsText, alpha, m_infoColor);
            }
            if (m_enemiesText.Length > 0)
            {
                DrawInfo(m_enemiesRect, m_enemiesText, alpha, m_infoColor);
            }
            if (m_alliesText.Length > 0)
            {
                DrawInfo(m_alliesRect, m_alliesText, alpha, m_infoColor);
            }

            // Frames the whole stack in the info colour. The top line sits one pixel above the
            // highest box, the left edge sits one pixel left of the boxes, and the right edge is
            // floored to a whole pixel.
            Color lc = m_infoColor;
            lc.a = alpha;
            int leftEdge = GetBoxLeft() - 1;
            int rightEdge = Mathf.FloorToInt(m_boxConnectionRightEdge);
            int topLineY = Mathf.FloorToInt(m_boxConnectionPointTop.y) - 1;
            DrawHorizontalLine(leftEdge, rightEdge, topLineY, lc);
            DrawHorizontalLine(leftEdge, rightEdge, m_boxConnectionPointBottom.y, lc);
            DrawVerticalLine(topLineY, m_boxConnectionPointBottom.y, leftEdge, lc);
            DrawVerticalLine(topLineY, m_boxConnectionPointBottom.y, rightEdge, lc);
        }
    }

    /// <summary>
    /// Draws the name twice: black first, then in the info colour one pixel up and to the left,
    /// which leaves a dark shadow behind the coloured text.
    /// </summary>
    private void DrawCreatureName(float alpha)
    {
        if (!m_bodyIsOnscreen)
        {
            return;
        }

        // Draw the base black tooltip
        s_scratchRect.Set(m_targetGUIPoint.x, m_targetGUIPoint.y, m_tooltipRectDimensions.x, m_tooltipRectDimensions.y);
        // Only the map label has a black background; the world label's background is transparent.
        GUI.backgroundColor = m_mapInfo ? Color.black : Color.clear;
        Color reusableColor = Color.black;
        reusableColor.a = alpha;
        GUI.color = reusableColor;
        GUI.Label(s_scratchRect, m_creatureName, m_tooltipGUIStyle);

        // Draw the colored tooltip on top
        s_scratchRect.x -= 1.0f;
        s_scratchRect.y -= 1.0f;
        reusableColor = m_infoColor;
        reusableColor.a = alpha;
        GUI.color = reusableColor;
        GUI.Label(s_scratchRect, m_creatureName, m_tooltipGUIStyle);

        if (m_showInspectionInfo)
        {
            DrawConnectingLines(m_targetGUIPoint, alpha);
        }
    }

    /// <summary>
    /// Joins the name to the box stack at a point halfway down the label and 3 pixels left of its
    /// left edge. If that point is above the stack, an L-shaped line runs from the top anchor up to
    /// it; if below, one runs from the bottom anchor down; otherwise a single horizontal line runs
    /// from the stack's right edge. Each case draws only when the point lies right of where its
    /// line starts, and draws a black copy one pixel down or right beneath the coloured line.
    /// </summary>
    private void DrawConnectingLines(Vector2 creatureNamePosition, float alpha)
    {
        creatureNamePosition.y += 0.5f * m_tooltipRectDimensions.y;
        creatureNamePosition.x -= 3f;
        if (m_boxConnectionPointTop.y > creatureNamePosition.y)
        {
            if (creatureNamePosition.x > m_boxConnectionPointTop.x)
            {
                // First draw the black border
                Color reusableColor = Color.black;
                reusableColor.a = alpha;
                DrawHorizontalLine(m_boxConnectionPointTop.x, creatureNamePosition.x, 1f+creatureNamePosition.y, reusableColor);
                DrawVerticalLine(creatureNamePosition.y, m_boxConnectionPointTop.y, 1f+m_boxConnectionPointTop.x, reusableColor);

                // Now draw the colored box on top
                reusableColor = m_infoColor;
                reusableColor.a = alpha;
                DrawHorizontalLine(m_boxConnectionPointTop.x, creatureNamePosition.x, creatureNamePosition.y, reusableColor);
                DrawVerticalLine(creatureNamePosition.y, m_boxConnectionPointTop.y, m_boxConnectionPointTop.x, reusableColor);
            }
        }
        else if (m_boxConnectionPointBottom.y < creatureNamePosition.y)
        {
            if (creatureNamePosition.x > m_boxConnectionPointBottom.x)
            {
                // First draw the black border
                Color reusableColor = Color.black;
                reusableColor.a = alpha;
                DrawHorizontalLine(m_boxConnectionPointBottom.x, creatureNamePosition.x, 1f+creatureNamePosition.y, reusableColor);
                DrawVerticalLine(m_boxConnectionPointBottom.y, creatureNamePosition.y, 1f+m_boxConnectionPointBottom.x, reusableColor);

                // Now draw the colored box on top
                reusableColor = m_infoColor;
                reusableColor.a = alpha;
                DrawHorizontalLine(m_boxConnectionPointBottom.x, creatureNamePosition.x, creatureNamePosition.y, reusableColor);
                DrawVerticalLine(m_boxConnectionPointBottom.y, creatureNamePosition.y, m_boxConnectionPointBottom.x, reusableColor);
            }
        }
        else 
        {
            if (creatureNamePosition.x > m_boxConnectionRightEdge)
            {
                // First draw the black border
                Color reusableColor = Color.black;
                reusableColor.a = alpha;
                DrawHorizontalLine(m_boxConnectionRightEdge, creatureNamePosition.x, 1f+creatureNamePosition.y, reusableColor);
                
                // Now draw the colored box on top
                reusableColor = m_infoColor;
                reusableColor.a = alpha;
                DrawHorizontalLine(m_boxConnectionRightEdge, creatureNamePosition.x, creatureNamePosition.y, reusableColor);
            }
        }
    }

    /// <summary>
    /// Draws a box 1 pixel high from left to right, tinted through GUI.backgroundColor. Callers
    /// order the ends so the width, right minus left, is positive.
    /// </summary>
    private void DrawHorizontalLine(float left, float right, float yPosition, Color lineColor)
    {
        GUI.backgroundColor = lineColor;
        m_horizontalLine.Set(left, yPosition, right - left, 1f);
        GUI.Box(m_horizontalLine, string.Empty, m_lineGUIStyle);
    }

    /// <summary>
    /// Vertical counterpart of DrawHorizontalLine: 1 pixel wide, running from top down to bottom.
    /// </summary>
    private void DrawVerticalLine(float top, float bottom, float xPosition, Color lineColor)
    {
        GUI.backgroundColor = lineColor;
        m_verticalLine.Set(xPosition, top, 1f, bottom - top);
        GUI.Box(m_verticalLine, string.Empty, m_lineGUIStyle);
    }

    /// <summary>
    /// infoRect is a struct passed by value, so shifting it by one pixel for the coloured copy does
    /// not move the stored box rect.
    /// </summary>
    private void DrawInfo(Rect infoRect, string infoText, float alpha, Color infoColor)
    {
        // Start with a black infoText string
        Color reusableColor = Color.black;
        reusableColor.a = alpha;
        GUI.color = reusableColor;
        GUI.Label(infoRect, infoText, m_infoBoxGUIStyle);

        // Now draw the colored string on top
        infoRect.x-= 1f;
        infoRect.y-= 1f;
        reusableColor = infoColor;
        reusableColor.a = alpha;
        GUI.color = reusableColor;
        GUI.Label(infoRect, infoText, m_infoBoxGUIStyle);
    }

    /// <summary>
    /// Done when the fade has run out, or, in world mode, as soon as there is no targeted body. In
    /// map mode a screen with no body keeps running until the fade ends.
    /// </summary>
    public override bool IsScreenFinished()
    {
        if ((m_fadeTimer <= 0f) || (!m_mapInfo && (null == m_targetedBody)))
        {
            return true;
        }

        return false;
    }
}
