/*
 * Shows one timed message in a box near the bottom of the screen at ambient priority. Setting a
 * message fades it in, holds it for its duration while its colour drifts from a pulse colour back
 * to the base colour, then fades it out. UpdateScreenDerived advances that state, decides
 * visibility and finds the screen point of an optional callout object. OnGUIScreenDerived then
 * draws shadowed text, lines to that point and optional borders from what it left.
 * InitScreenDerived must run before a message is set, because SetupTooltipBox writes to the style
 * it creates.
 */
using System;
using UnityEngine;

internal class TMCTooltipScreen : TMCScreen
{
	/// <summary>
	/// A message moves through these states in order; Nothing is also the state before any message
	/// is set.
	/// </summary>
	private enum TextBlendState
	{
		Nothing = 0,
		FadingIn = 1,
		Display = 2,
		FadingOut = 3,
	}

	/// <summary>
	/// Seconds for a full fade; alpha is m_fadeTimer divided by this, so 0.1 s into a fade in gives
	/// 0.4.
	/// </summary>
	private static float kFadeDuration = 0.25f;

	/// <summary>
	/// Fractions of screen height kept clear below the box: 0.05 of 1080 rounds up to 54 pixels,
	/// and 0.03 rounds up to 33 in mindspace.
	/// </summary>
	private static float kPercentOffsetFromBottom = 0.05f;

	private static float kPercentOffsetFromBottomInMindspace = 0.03f;

	/// <summary>
	/// Stays between 0 and kFadeDuration and is not reset when a fade starts, so each fade begins
	/// from wherever the last one stopped.
	/// </summary>
	[NonSerialized]
	private float m_fadeTimer;

	[NonSerialized]
	private float m_displayTimer;

	/// <summary>
	/// Counts down from the display duration during display and fade out but not during fade in;
	/// while positive it pulls the text colour toward the pulse colour.
	/// </summary>
	[NonSerialized]
	private float m_pulseTimer;

	[NonSerialized]
	private float m_displayDuration;

	[NonSerialized]
	private TextBlendState m_textBlendState;

	/// <summary>
	/// Zero means CalculateRect uses the full screen width or the default height of a tenth of the
	/// screen.
	/// </summary>
	[NonSerialized]
	private int m_boxWidth;

	[NonSerialized]
	private int m_boxHeight;

	[NonSerialized]
	private float m_textAlpha;

	[NonSerialized]
	private GUIStyle m_tooltipStyle;

	[NonSerialized]
	private GUIStyle m_lineGUIStyle;

	[NonSerialized]
	private bool m_shouldDisplay;

	/// <summary>
	/// Fixed in the constructor: mindspace margin and input check, border drawing, and
	/// corner-offset callout placement.
	/// </summary>
	[NonSerialized]
	private readonly bool m_forMindspace;

	[NonSerialized]
	private readonly bool m_drawBorders;

	[NonSerialized]
	private readonly bool m_offsetForMindspaceButtons;

	[NonSerialized]
	private GameObject m_calloutSource;

	[NonSerialized]
	private string m_tooltipMsg = string.Empty;

	[NonSerialized]
	private Color m_tooltipColor = Color.yellow;

	[NonSerialized]
	private Color m_tooltipPulseColor = Color.white;

	[NonSerialized]
	private Color m_backgroundColor = Color.clear;

	[NonSerialized]
	private Rect m_horizontalLine = default(Rect);

	[NonSerialized]
	private Rect m_verticalLine = default(Rect);

	[NonSerialized]
	private Vector2 m_boxConnectionPointTop = default(Vector2);

	[NonSerialized]
	private Vector2 m_boxConnectionPointBottom = default(Vector2);

	[NonSerialized]
	private Rect m_infoRect = default(Rect);

	/// <summary>
	/// Shared by every instance; OnGUIScreenDerived copies m_infoRect into it so the one-pixel text
	/// offset never moves the stored box.
	/// </summary>
	private static Rect s_scratchRect = default(Rect);

	/// <summary>
	/// GUI coordinates of the callout target, refreshed only while a visible callout source is in
	/// front of the camera.
	/// </summary>
	[NonSerialized]
	private Vector2 m_targetGUIPoint = Vector2.zero;

	public TMCTooltipScreen(bool forMindspace, bool drawBorders, bool offsetForMindspaceButtons)
		: base(TMCScreenPriority.Ambient)
	{
		m_forMindspace = forMindspace;
		m_drawBorders = drawBorders;
		m_offsetForMindspaceButtons = offsetForMindspaceButtons;
	}

	/// <summary>
	/// Creates the styles that layout and drawing need; nothing is shown until a message arrives.
	/// </summary>
	protected override void InitScreenDerived()
	{
		TMCScreenManager screenManager = GlobalManagers.GetInstance().m_screenManager;
		m_tooltipStyle = screenManager.CloneTooltipGUIStyle();
		m_lineGUIStyle = screenManager.CloneLineGUIStyle();
		m_shouldDisplay = false;
	}

	/// <summary>
	/// Font size follows screen height, 1080 / 42 giving 25 after integer division. The callout
	/// lines attach at x = Screen.width / 80 on the box's top and bottom edges.
	/// </summary>
	private void SetupTooltipBox(TextAnchor anchor)
	{
		m_tooltipStyle.alignment = anchor;
		m_tooltipStyle.fontSize = Screen.height / 42;
		CalculateRect(ref m_infoRect, m_tooltipMsg);
		m_boxConnectionPointBottom.x = GetBoxLeft();
		m_boxConnectionPointBottom.y = m_infoRect.yMax;
		m_boxConnectionPointTop.x = m_boxConnectionPointBottom.x;
		m_boxConnectionPointTop.y = m_infoRect.yMin;
	}

	public void SetTooltipMsgWithCallout(string tooltipMsg, float displayDuration, Color tooltipColor, Color tooltipPulseColor, GameObject calloutSource)
	{
		SetTooltipMsg(tooltipMsg, displayDuration, tooltipColor, tooltipPulseColor);
		m_calloutSource = calloutSource;
	}

	/// <summary>
	/// Private entry point behind SetTooltipMsgWithCallout; the literal NEWLINE in the text becomes
	/// a line break.
	/// </summary>
	private void SetTooltipMsg(string tooltipMsg, float displayDuration, Color tooltipColor, Color tooltipPulseColor)
	{
		if (tooltipMsg.Length > 0)
		{
			tooltipMsg = tooltipMsg.Replace("NEWLINE", "\n");
			// Sending the text already shown skips the fade in and keeps the current colours and
			// pulse; only the display time restarts below.
			if (m_tooltipMsg.Equals(tooltipMsg))
			{
				m_textBlendState = TextBlendState.Display;
			}
			else
			{
				m_tooltipMsg = tooltipMsg;
				m_pulseTimer = displayDuration;
				m_tooltipColor = tooltipColor;
				m_tooltipPulseColor = tooltipPulseColor;
				m_backgroundColor = Color.clear;
				SetupTooltipBox(TextAnchor.MiddleCenter);
				m_textBlendState = TextBlendState.FadingIn;
			}
			m_displayTimer = displayDuration;
			m_displayDuration = displayDuration;
		}
		else if (m_tooltipMsg.Length > 0)
		{
			// An empty message fades out whatever is showing and is ignored when nothing is.
			ClearTooltipMsg();
		}
	}

	private static int GetBoxLeft()
	{
		return Screen.width / 80;
	}

	/// <summary>
	/// Centres the box horizontally and sets its bottom edge above the margin. At 1920 by 1080
	/// outside mindspace with no fixed size: bottom = 1080 - 54 = 1026, height = 108, width = 1920,
	/// so x = 0 and y = 918.
	/// </summary>
	private void CalculateRect(ref Rect rectToCalculate, string text)
	{
		int centerX = Screen.width / 2;
		int bottom = Screen.height;
		if (m_forMindspace)
		{
			bottom -= Mathf.CeilToInt(kPercentOffsetFromBottomInMindspace * (float)Screen.height);
		}
		else
		{
			bottom -= Mathf.CeilToInt(kPercentOffsetFromBottom * (float)Screen.height);
		}
		int height = Screen.height / 10;
		int width = ((m_boxWidth == 0) ? Screen.width : m_boxWidth);
		if (m_boxHeight > 0)
		{
			height = m_boxHeight;
		}
		int left = centerX - width / 2;
		int top = bottom - height;
		rectToCalculate.x = left;
		rectToCalculate.y = top;
		rectToCalculate.width = width;
		rectToCalculate.height = height;
	}

	/// <summary>
	/// Starts a fade out from the current m_fadeTimer and drops the callout; the text stays until
	/// the fade ends.
	/// </summary>
	public void ClearTooltipMsg()
	{
		m_textBlendState = TextBlendState.FadingOut;
		m_calloutSource = null;
	}

	protected override void StartScreenDerived()
	{
	}

	protected override void ResumeScreenDerived(TMCScreen previousScreen)
	{
	}

	protected override void PauseScreenDerived()
	{
	}

	/// <summary>
	/// Stopping the screen puts any message into fade out instead of removing it at once.
	/// </summary>
	protected override void StopScreenDerived()
	{
		ClearTooltipMsg();
	}

	/// <summary>
	/// Advances the fade states by frame time, then sets m_shouldDisplay and the callout point that
	/// OnGUIScreenDerived reads.
	/// </summary>
	protected override void UpdateScreenDerived(float deltaSeconds)
	{
		switch (m_textBlendState)
		{
		case TextBlendState.FadingIn:
			m_fadeTimer += deltaSeconds;
			if (m_fadeTimer > kFadeDuration)
			{
				m_fadeTimer = kFadeDuration;
				// The display time restarts here, so the full duration counts after the fade in.
				m_displayTimer = m_displayDuration;
				m_textBlendState = TextBlendState.Display;
			}
			m_textAlpha = m_fadeTimer / kFadeDuration;
			break;
		case TextBlendState.Display:
			m_pulseTimer -= deltaSeconds;
			m_displayTimer -= deltaSeconds;
			if (m_displayTimer < 0f)
			{
				// Fade out starts from full, so it lasts kFadeDuration.
				m_fadeTimer = kFadeDuration;
				m_textBlendState = TextBlendState.FadingOut;
			}
			m_textAlpha = 1f;
			break;
		case TextBlendState.FadingOut:
			m_pulseTimer -= deltaSeconds;
			m_fadeTimer -= deltaSeconds;
			if (m_fadeTimer < 0f)
			{
				m_fadeTimer = 0f;
				m_textBlendState = TextBlendState.Nothing;
				// Emptying the text lets a later message, even an identical one, take the fade-in
				// path again.
				m_tooltipMsg = string.Empty;
			}
			m_textAlpha = m_fadeTimer / kFadeDuration;
			break;
		}
		// Hidden while modal text is up, and in mindspace also while button input is inhibited.
		m_shouldDisplay = m_tooltipMsg.Length > 0 && m_textBlendState != TextBlendState.Nothing && !MindSpaceUIManager.IsDisplayingModalText() && (!m_forMindspace || !TMCInputManager.IsButtonInputInhibited());
		if (m_shouldDisplay && m_calloutSource && m_calloutSource.activeSelf)
		{
			Vector3 screenPoint = WorldManager.s_worldCamera.WorldToScreenPoint(GetCalloutSourceWorldPosition(m_calloutSource));
			// A non-positive depth means the object is behind the camera, so the whole message is
			// hidden, not just the lines.
			m_shouldDisplay = screenPoint.z > 0f;
			if (m_shouldDisplay)
			{
				// Screen y counts up from the bottom and GUI y counts down from the top, so screen
				// y 300 on a 1080-pixel screen becomes 780.
				m_targetGUIPoint.Set(screenPoint.x, Screen.height - screenPoint.y);
			}
		}
	}

	/// <summary>
	/// With m_offsetForMindspaceButtons, the point moves from the pivot by the renderer's
	/// half-size, left along the object's right axis and up along its up axis. Otherwise it tries
	/// the collider centre, then the renderer centre, then a visible body renderer's centre, and
	/// last a point one unit above the pivot.
	/// </summary>
	private Vector3 GetCalloutSourceWorldPosition(GameObject targetedObject)
	{
		Vector3 worldPosition;
		if (m_offsetForMindspaceButtons)
		{
			worldPosition = targetedObject.transform.position;
			if (targetedObject.renderer)
			{
				Vector3 extents = targetedObject.renderer.bounds.extents;
				worldPosition -= targetedObject.transform.right * extents.x;
				worldPosition += targetedObject.transform.up * extents.y;
			}
		}
		else if (targetedObject.collider)
		{
			worldPosition = targetedObject.collider.bounds.center;
		}
		else if (targetedObject.renderer)
		{
			worldPosition = targetedObject.renderer.bounds.center;
		}
		else
		{
			BodyComponent body = targetedObject.GetComponent<BodyComponent>();
			Renderer renderer = null;
			if (body)
			{
				renderer = body.GetEffectiveRenderer();
			}
			if (renderer && renderer.isVisible)
			{
				worldPosition = renderer.bounds.center;
			}
			else
			{
				worldPosition = targetedObject.transform.position;
				worldPosition.y += 1f;
			}
		}
		return worldPosition;
	}

	/// <summary>
	/// Draws only what UpdateScreenDerived allowed; m_tooltipStyle stays null until
	/// InitScreenDerived runs.
	/// </summary>
	protected override void OnGUIScreenDerived()
	{
		if (m_shouldDisplay && m_tooltipStyle != null)
		{
			s_scratchRect.Set(m_infoRect.x, m_infoRect.y, m_infoRect.width, m_infoRect.height);
			if (m_drawBorders)
			{
				GUI.backgroundColor = Color.black;
			}
			else
			{
				GUI.backgroundColor = m_backgroundColor;
			}
			// The text is drawn twice: first in black at the box position as a shadow, then in
			// colour one pixel up and left, both scaled by m_textAlpha.
			GUI.color = Color.Lerp(Color.clear, Color.black, m_textAlpha);
			GUI.Label(s_scratchRect, m_tooltipMsg, m_tooltipStyle);
			s_scratchRect.x -= 1f;
			s_scratchRect.y -= 1f;
			// The pulse weight is m_pulseTimer / m_displayDuration. With a 4 s duration and 1 s
			// shown, the colour is 0.75 of the way to the pulse colour; at zero or below the base
			// colour is used.
			Color color = ((m_pulseTimer > 0f) ? Color.Lerp(m_tooltipColor, m_tooltipPulseColor, m_pulseTimer / m_displayDuration) : m_tooltipColor);
			GUI.color = Color.Lerp(Color.clear, color, m_textAlpha);
			GUI.Label(s_scratchRect, m_tooltipMsg, m_tooltipStyle);
			if (m_calloutSource && m_calloutSource.activeSelf)
			{
				DrawConnectingLines(m_targetGUIPoint, m_textAlpha);
			}
			// Borders run across the full screen width at the box's top and bottom, and down its
			// left and right edges.
			if (m_drawBorders)
			{
				Color lineColor = m_tooltipColor;
				lineColor.a = m_textAlpha;
				DrawHorizontalLine(0f, Screen.width, m_infoRect.yMin, lineColor);
				DrawHorizontalLine(0f, Screen.width, m_infoRect.yMax, lineColor);
				DrawVerticalLine(m_infoRect.yMin, m_infoRect.yMax, m_infoRect.x, lineColor);
				DrawVerticalLine(m_infoRect.yMin, m_infoRect.yMax, m_infoRect.x + m_infoRect.width - 1f, lineColor);
			}
		}
	}

	/// <summary>
	/// Joins the target to the box's left edge with one horizontal and one vertical line, each
	/// preceded by a black copy shifted one pixel as a shadow. Lines are drawn only when the target
	/// is above the box top or below its bottom, and to the right of the box's left edge.
	/// </summary>
	private void DrawConnectingLines(Vector2 sourcePosition, float alpha)
	{
		Color lineColor = m_tooltipColor;
		// GUI y grows downward, so a larger box-top y means the target lies above the box.
		if (m_boxConnectionPointTop.y > sourcePosition.y)
		{
			if (sourcePosition.x > m_boxConnectionPointTop.x)
			{
				lineColor = Color.black;
				lineColor.a = alpha;
				DrawHorizontalLine(m_boxConnectionPointTop.x, sourcePosition.x, 1f + sourcePosition.y, lineColor);
				DrawVerticalLine(sourcePosition.y, m_boxConnectionPointTop.y, 1f + m_boxConnectionPointTop.x, lineColor);
				lineColor = m_tooltipColor;
				lineColor.a = alpha;
				DrawHorizontalLine(m_boxConnectionPointTop.x, sourcePosition.x, sourcePosition.y, lineColor);
				DrawVerticalLine(sourcePosition.y, m_boxConnectionPointTop.y, m_boxConnectionPointTop.x, lineColor);
			}
		}
		else if (m_boxConnectionPointBottom.y < sourcePosition.y && sourcePosition.x > m_boxConnectionPointBottom.x)
		{
			lineColor = Color.black;
			lineColor.a = alpha;
			DrawHorizontalLine(m_boxConnectionPointBottom.x, sourcePosition.x, 1f + sourcePosition.y, lineColor);
			DrawVerticalLine(m_boxConnectionPointBottom.y, sourcePosition.y, 1f + m_boxConnectionPointBottom.x, lineColor);
			lineColor = m_tooltipColor;
			lineColor.a = alpha;
			DrawHorizontalLine(m_boxConnectionPointBottom.x, sourcePosition.x, sourcePosition.y, lineColor);
			DrawVerticalLine(m_boxConnectionPointBottom.y, sourcePosition.y, m_boxConnectionPointBottom.x, lineColor);
		}
	}

	/// <summary>
	/// Each line is a one-pixel box tinted through GUI.backgroundColor, which stays at that colour
	/// after the call.
	/// </summary>
	private void DrawHorizontalLine(float left, float right, float yPosition, Color lineColor)
	{
		GUI.backgroundColor = lineColor;
		m_horizontalLine.Set(left, yPosition, right - left, 1f);
		GUI.Box(m_horizontalLine, string.Empty, m_lineGUIStyle);
	}

	private void DrawVerticalLine(float top, float bottom, float xPosition, Color lineColor)
	{
		GUI.backgroundColor = lineColor;
		m_verticalLine.Set(xPosition, top, 1f, bottom - top);
		GUI.Box(m_verticalLine, string.Empty, m_lineGUIStyle);
	}

	/// <summary>
	/// Always false, so the screen never reports itself finished.
	/// </summary>
	public override bool IsScreenFinished()
	{
		return false;
	}
}
