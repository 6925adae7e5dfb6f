/*
 * Shows short status messages as a stack of lines in the screen's top-right corner, keeps each on
 * screen for a time set by its length, then fades the box out once nothing is left to show.
 * QueueInfo puts text in a pending queue. Each UpdateScreenDerived call moves at most one pending
 * line into the display queue, spaced by a delay, ages the oldest displayed line, and rebuilds the
 * joined text and its measured size. OnGUIScreenDerived draws that text and a border on each GUI
 * pass. The screen counts as finished when the fade timer runs out, and any new message restarts
 * that timer.
 */
using UnityEngine;

using System;
using System.Collections.Generic;


[Serializable]
class TMCScrollingInfoScreen : TMCScreen
{
    /// <summary>
    /// Display time per line is its length divided by this rate, so a 30-character line stays about
    /// 2 seconds.
    /// </summary>
    private static float kCharsPerSecond = 15.0f;
    private static float kFadeDuration = 1.0f;
    private static float kTimeBetweenLines = 0.5f;
    private static int kMaxDisplayedLines = 8;

    private Queue<Pair<string,float>>.Enumerator m_infoDisplayIterator;
    private float m_lineAddTimer = 0.0f;

    private string m_displayedText = string.Empty;
    private string m_lastDisplayedText = string.Empty;
    /// <summary>
    /// Messages wait here until a display slot is free and the line delay has run out; each
    /// displayed entry pairs its text with its remaining seconds.
    /// </summary>
    private Queue<string> m_pendingInfoQueue = new Queue<string>();
    private Queue<Pair<string,float>> m_infoDisplayQueue = new Queue<Pair<string,float>>();
    /// <summary>
    /// Starts full so a fresh screen draws opaque; it only counts down while no line is displayed.
    /// </summary>
    private float m_fadeTimer = kFadeDuration;

    private GUIStyle m_gUIStyle = null;
    private GUIStyle m_lineGUIStyle = null;
    private Vector2 m_rectDimensions = new Vector2();
    private Rect m_horizontalLine = new Rect();
    private Rect m_verticalLine = new Rect();
    private static Rect s_scratchWindowRect = new Rect();

    public TMCScrollingInfoScreen() : base(TMCScreenPriority.Ambient)
    { }

    public void QueueInfo(string info)
    {
        // Flattens the message to one line; the single Replace pass collapses each pair of spaces,
        // so four spaces become two.
        info = info.Replace('\n', ' ');
        info = info.Replace("  ", " ");

        info = info.Trim();
        
        m_pendingInfoQueue.Enqueue(info);
        m_fadeTimer = kFadeDuration;
    }

    protected override void InitScreenDerived()
    {
        m_gUIStyle = m_owningManager.CloneInfoGUIStyle();
        m_lineGUIStyle = m_owningManager.CloneLineGUIStyle();
        m_gUIStyle.alignment = TextAnchor.LowerRight;
    }

    protected override void StartScreenDerived()
    { }

    protected override void ResumeScreenDerived(TMCScreen previousScreen)
    {
        // Font size tracks screen height, so a 1080-pixel screen gives 14.
        m_gUIStyle.fontSize = Screen.height / 75;
    }

    protected override void PauseScreenDerived()
    { }

    protected override void StopScreenDerived()
    { }

    protected override void UpdateScreenDerived(float deltaSeconds)
    {
        if(WorldManager.s_isWorldSimulationPaused)
        {
            return;
        }

        // The line-add delay gates everything below, including the aging of displayed lines, so
        // line lifetimes only tick once it has run out.
        m_lineAddTimer -= deltaSeconds;

        if(m_lineAddTimer > 0.0f)
        {
            return;
        }
        
        bool displayTextChanged = false;
        if(m_infoDisplayQueue.Count > 0)
        {
            Pair<string,float> infoToDisplay = m_infoDisplayQueue.Peek();
            // Only the oldest line ages; the rest wait their turn, so lines leave one at a time in
            // arrival order.
            infoToDisplay.m_second -= deltaSeconds;
            if(infoToDisplay.m_second < 0.0f)
            {
                m_infoDisplayQueue.Dequeue();
                displayTextChanged = (m_infoDisplayQueue.Count > 0);
            }
        }
        else
        {
            // The fade only counts down once every displayed line has gone.
            m_fadeTimer -= deltaSeconds;
        }

        // Caps the stack at kMaxDisplayedLines; extra messages stay pending.
        if(m_pendingInfoQueue.Count > 0 && m_infoDisplayQueue.Count < kMaxDisplayedLines)
        {
            m_lineAddTimer = kTimeBetweenLines;

            string nextInfo = m_pendingInfoQueue.Dequeue();
            // A message that trimmed to empty gets zero time and is dropped here, though it still
            // uses up a line delay.
            float timeMultiplier = nextInfo.Length / kCharsPerSecond;
            if(timeMultiplier > 0.0f)
            {
                m_infoDisplayQueue.Enqueue(new Pair<string,float>(nextInfo, timeMultiplier));
                displayTextChanged = true;
            }
        }

        if(displayTextChanged)
        {
            m_displayedText = string.Empty;
            m_infoDisplayIterator = m_infoDisplayQueue.GetEnumerator();
            while(m_infoDisplayIterator.MoveNext())
            {
                m_displayedText += m_infoDisplayIterator.Current.m_first + "\n";
            }
        }

        // Remeasures only when the text differs from the last measured text; OnGUIScreenDerived
        // reuses the stored size.
        if(!m_displayedText.Equals(m_lastDisplayedText))
        {
            m_rectDimensions = m_gUIStyle.CalcSize(new GUIContent(m_displayedText));
            m_rectDimensions = m_gUIStyle.CalcScreenSize(m_rectDimensions);

            m_lastDisplayedText = m_displayedText;
        }
    }

    protected override void OnGUIScreenDerived()
    {
        if(WorldManager.s_isWorldSimulationPaused || m_displayedText.Length == 0)
        {
            return;
        }

        int sizeX = Mathf.CeilToInt(m_rectDimensions.x);
        int sizeY = Mathf.CeilToInt(m_rectDimensions.y);

        // For a 1920-wide screen and a 300-wide box, x is 1920 - 300 - 96 = 1524.
        int posX = Screen.width - sizeX - Screen.width/20;//put it on the right with a twentieth-screen border
        int posY = Screen.height/20;//put it at the top with a twentieth-screen border
        s_scratchWindowRect.Set(posX, posY, sizeX, sizeY);

        // Both text passes and the border share this alpha, which goes from 1 to 0 over
        // kFadeDuration.
        float fadeRatio = m_fadeTimer/kFadeDuration;

        Color backgroundColor = Color.black;
        backgroundColor.a = fadeRatio;
        GUI.backgroundColor = backgroundColor;

        Color drawColor = Color.black;
        drawColor.a = fadeRatio;
        GUI.color = drawColor;

        // The black copy drawn first, with a cyan copy one pixel up and left, forms a drop shadow;
        // the border follows the shifted rectangle.
        GUI.Label(s_scratchWindowRect, m_displayedText, m_gUIStyle);

        --s_scratchWindowRect.x;
        --s_scratchWindowRect.y;

        drawColor = Color.cyan;
        drawColor.a = fadeRatio;
        GUI.color = drawColor;
        GUI.Label(s_scratchWindowRect, m_displayedText, m_gUIStyle);


        Color lineColor = drawColor;
        DrawHorizontalLine(s_scratchWindowRect.xMin, s_scratchWindowRect.xMax, s_scratchWindowRect.yMax, lineColor);
        DrawHorizontalLine(s_scratchWindowRect.xMin, s_scratchWindowRect.xMax, s_scratchWindowRect.yMin, lineColor);
        DrawVerticalLine(s_scratchWindowRect.yMax, s_scratchWindowRect.yMin, s_scratchWindowRect.xMin, lineColor);
        DrawVerticalLine(s_scratchWindowRect.yMax, s_scratchWindowRect.yMin, s_scratchWindowRect.xMax, lineColor);
    }

    private void DrawHorizontalLine(float left, float right, float yPosition, Color lineColor)
    {
        GUI.backgroundColor = lineColor;
        // A one-pixel-tall box in the line style, tinted through GUI.backgroundColor.
        m_horizontalLine.Set(left, yPosition, right-left, 1);
        GUI.Box(m_horizontalLine, string.Empty, m_lineGUIStyle);
    }

    private void DrawVerticalLine(float top, float bottom, float xPosition, Color lineColor)
    {
        GUI.backgroundColor = lineColor;
        m_verticalLine.Set(xPosition, top, 1, bottom-top);
        GUI.Box(m_verticalLine, string.Empty, m_lineGUIStyle);
    }

    public override bool IsScreenFinished()
    {
        return (m_fadeTimer <= 0.0f);
    }
}
