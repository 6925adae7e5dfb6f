using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is a container used for the mindspace player tray. In the event that the
/// contents of the tray are too big, this helper class automatically puts arrows up to allow
/// the user to scroll through the contents (in a looping fashion).
/// </summary>
public class MC_GUIScrollableTray : MonoBehaviour
{
    // Members
    private List<MC_GUIButton> m_buttonList = new List<MC_GUIButton>();
    /// <summary>
    /// Kept as a field but reset from the list at the start of every walk, so no walk depends on
    /// where a previous one stopped.
    /// </summary>
    private List<MC_GUIButton>.Enumerator m_buttonIterator;

    /// <summary>
    /// Window that decides which buttons show; it stops growing vertically once the tray holds more
    /// than kMaxVisibleButtons buttons.
    /// </summary>
    private Bounds m_visibleBounds;
    private MC_GUIButton m_firstButton;
    private MC_GUIButton m_lastButton;

    private MC_GUIButton_Arrow m_upArrow;
    private MC_GUIButton_Arrow m_downArrow;

    private bool m_needsScrolling;

    private Vector3 m_startPosition;

    // Constants
    static private float kAllowedPadding = 0.04f;
    /// <summary>
    /// A tray with more buttons than this gets arrows and scrolling; at or below it every button
    /// stays visible.
    /// </summary>
    static private int kMaxVisibleButtons = 20;

    // Methods
    /// <summary>
    /// Spawns a menu tray.
    /// </summary>
    static public MC_GUIScrollableTray SpawnScrollableTray(Transform parentTransform, Vector3 startPosition)
    {
        GameObject instance = new GameObject("ScrollableTray");
        instance.transform.SetParent(parentTransform);
        MC_GUIScrollableTray scrollableTray = instance.AddComponent<MC_GUIScrollableTray>();

        scrollableTray.m_startPosition = startPosition;

        return scrollableTray;
    }

    // Initialization
    void OnEnable()
    {
        // Only one tray is registered at a time; enabling a second tray replaces the first.
        MC_GUIInput.s_activeScrollableTray = this;
    }

    void OnDisable()
    {
        // Clears the slot only if this tray still holds it.
        if (MC_GUIInput.s_activeScrollableTray == this)
        {
            MC_GUIInput.s_activeScrollableTray = null;
        }
    }

    /// <summary>
    /// Returns the first button on the tray.
    /// This is used to set the default button for the GUI system.
    /// </summary>
    public MC_GUIButton GetDefaultButton()
    {
        return m_firstButton;
    }

    /// <summary>
    /// Adds a new button to the tray specified
    /// </summary>
    public void AddButton(MC_GUIButton button)
    {
        button.transform.SetParent(transform);
        m_buttonList.Add(button);

        int buttons = m_buttonList.Count;
        if (buttons > 1)
        {
            // From the 21st button on, the window may still widen but keeps its old top and
            // bottom, so the visible height stays that of the first 20 buttons.
            if (buttons > kMaxVisibleButtons)  // this is oddly complicated because it is checking
            {                                       // the max buttons YET TO BE VISIBLE, so we want to
                float oldMax = m_visibleBounds.max.y; // make sure our top bar stays constant until we
                float oldMin = m_visibleBounds.min.y; // max-out

                // Encapsulate also moves min.y and max.y, which are restored just below.
                m_visibleBounds.Encapsulate(button.renderer.bounds);

                Vector3 fixedTop = m_visibleBounds.max;
                fixedTop.y = oldMax;

                Vector3 fixedBottom = m_visibleBounds.min;
                fixedBottom.y = oldMin;

                m_visibleBounds.SetMinMax(fixedBottom, fixedTop);
            }
            else
            {
                m_visibleBounds.Encapsulate(button.renderer.bounds);
            }

            m_lastButton = button;
        }
        else
        {
            // The first button fixes the initial window and is both first and last until a second
            // arrives.
            m_visibleBounds = button.renderer.bounds;
            m_firstButton = button;
            m_lastButton = button;
        }

        MindSpaceUIManager.m_mindSpaceInstance.m_mindspacePlayerTray.Add(button.gameObject);
        // Advances the shared layout cursor to the next row, starting from the tray's spawn
        // position.
        MindSpaceUIManager.LineReturn(MindSpaceUIManager.kTrayLineOffset, m_startPosition);
    }

    /// <summary>
    /// Setup the tray with background and any needed up-down arrows.
    /// </summary>
    public void SetupTray(float trayBoxWidth, Vector2 trayBoxPadding, MC_GUIButton bottomButton, MC_GUIButton sideButton)
    {
        Bounds backGroundBounds = m_visibleBounds;
        // Must be set before SetupNavigationCandidates, which hides every button when scrolling is
        // needed.
        m_needsScrolling = m_buttonList.Count > kMaxVisibleButtons;

        if (m_needsScrolling)
        {
            float kArrowSep = 0.1f;

            // extend bounds down to make room for UI arrows when scrolling
            Vector3 boundsCenter = m_visibleBounds.center;
            // Moving the centre shifts the whole window down by kArrowSep without changing its
            // height, leaving room for the up arrow above.
            boundsCenter.y -= kArrowSep;
            m_visibleBounds.center = boundsCenter;

            backGroundBounds = m_visibleBounds;

            //
            // setup up arrow
            //
            Vector3 pos = boundsCenter;
            pos.y = m_visibleBounds.max.y + kArrowSep;

            Quaternion rot = m_firstButton.transform.rotation;

            m_upArrow = MC_GUIButton_Arrow.SpawnArrowButton(transform.parent.transform, pos, rot, this);
            // Up from either arrow wraps to the last button and down goes to the first, matching
            // the looping list.
            m_upArrow.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Up, m_lastButton);
            m_upArrow.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Down, m_firstButton);

            Bounds upArrowBounds = m_upArrow.renderer.bounds;
            Vector3 upE = upArrowBounds.extents;
            // Flattening the arrow bounds to 0.05 * 0.1 = 0.005 high lets the background cover the
            // arrow's spot without growing by its full height.
            upE.y = 0.05f * kArrowSep; // we adjust the bounds so they are within bckground bounds (but not animated bounds)
            upArrowBounds.extents = upE;

            backGroundBounds.Encapsulate(upArrowBounds);

            // Arrows start hidden; UpdateButtonVisibility shows each one once its end button goes
            // out of view.
            m_upArrow.gameObject.SetActive(false);

            //
            // setup down arrow
            //
            pos.y = m_visibleBounds.min.y - kArrowSep;

            // The down arrow is the up arrow turned 180 degrees about the view axis.
            rot *= Quaternion.AngleAxis(180.0f, Vector3.forward);
            m_downArrow = MC_GUIButton_Arrow.SpawnArrowButton(transform.parent.transform, pos, rot, this);
            m_downArrow.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Up, m_lastButton);
            m_downArrow.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Down, m_firstButton);

            Bounds downArrowBounds = m_downArrow.renderer.bounds;
            Vector3 downE = downArrowBounds.extents;
            downE.y = 0.05f * kArrowSep; // we adjust the bounds so they are within bckground bounds (but not animated bounds)
            downArrowBounds.extents = downE;

            backGroundBounds.Encapsulate(downArrowBounds);

            m_downArrow.gameObject.SetActive(false);

            // move menu tray down a bit to avoid GUI overlap
            Vector3 newTrayPos = transform.position;
            // The tray moves by the same 0.1 the window was shifted, so buttons stay aligned with
            // the window.
            newTrayPos.y -= kArrowSep;
            transform.position = newTrayPos;
        }

        Color lightGreen = MindSpaceUIManager.s_HeroGUIColor;
        lightGreen.a = 0.8f;
        GameObject bgBoundsBox = TMC_GUIUtilityMethods.DrawBoxAroundBounds(backGroundBounds,
                                                                           lightGreen,
                                                                           trayBoxWidth,
                                                                           trayBoxPadding);
        bgBoundsBox.transform.SetParent(transform.parent.transform);

        // Both bottomButton and sideButton are used without null checks, so callers must pass
        // them; they may be the same button.
        SetupNavigationCandidates(bottomButton, sideButton);
    }

    /// <summary>
    /// Helper method that ties all the buttons together for navigation purposes.
    /// The bottom button and side button are special cases assumed to be
    /// always visible if present.
    /// </summary>
    private void SetupNavigationCandidates(MC_GUIButton bottomButton, MC_GUIButton sideButton)
    {
        bottomButton.m_navigationMatrix.ClearAllNavigationCandidates();
        // When both are the same button it is cleared once, and it only gets links to the head
        // button in the last branch below.
        if (sideButton != bottomButton)
        {
            sideButton.m_navigationMatrix.ClearAllNavigationCandidates();
        }

        m_buttonIterator = m_buttonList.GetEnumerator();

        MC_GUIButton headButton = null;
        MC_GUIButton prevButton = null;
        MC_GUIButton currButton = null;

        while (m_buttonIterator.MoveNext())
        {
            currButton = m_buttonIterator.Current;

            if (null == headButton)
            {
                headButton = currButton;
            }

            // initially hide buttons if we will start scrolling
            // (and thus need arrows to indicate more options are
            // avaialble)
            currButton.renderer.enabled = !m_needsScrolling;

            if (null != prevButton)
            {
                prevButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Down, currButton);
                currButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Up, prevButton);
            }

            // Every list button leads sideways to the side button regardless of its row.
            currButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Left, sideButton);
            currButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Right, sideButton);

            prevButton = currButton;
        }

        // With two or more buttons, up from the first goes to the last and down from the last goes
        // to the first.
        if (m_buttonList.Count > 1)
        {
            // loop the up-down UP->DOWN, DOWN->UP
            headButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Up, currButton);
            currButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Down, headButton);
        }
        else if (m_buttonList.Count > 0)
        {
            // loop the up-down UP->BOTTOM, DOWN->BOTTOM
            headButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Up, bottomButton);
            headButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Down, bottomButton);
        }

        if (sideButton != bottomButton)
        {
            // add backpack/help
            sideButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Up, bottomButton);
            sideButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Down, bottomButton);
            bottomButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Up, sideButton);
            bottomButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Down, sideButton);

            // VERY important that we add '[...]->SIDE' before '[...]->HEAD_BUTTON' because
            // button lookups that fail use the last value in the matrix ([...]->HEAD_BUTTON)
            // when there isn't one specified earlier.
            bottomButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Left, sideButton);
            bottomButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Right, sideButton);

            if (null == headButton)
            {
                sideButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Left, bottomButton);
                sideButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Right, bottomButton);
            }
            else
            {
                sideButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Left, headButton);
                sideButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Right, headButton);
                headButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Left, sideButton);
                headButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Right, sideButton);
            }
        }
        else
        {
            // add help->backpack (only, since backpack == help on collapsed tray)
            if (null != headButton)
            {
                headButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Left, bottomButton);
                headButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Right, bottomButton);
                bottomButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Left, headButton);
                bottomButton.m_navigationMatrix.AddNavigationCandidate(TMCUINavigationDirection.Right, headButton);
            }
        }
    }

    /// <summary>
    /// Returns whether or not a button is visible (inside given up/down bounds).
    /// </summary>
    private bool IsButtonWithinBounds(MC_GUIButton button, float topBorder, float bottomBorder, out float buttonTop, out float buttonBottom, out bool tooHigh, out bool tooLow)
    {
        // Top and bottom are both the centre, so a button counts as visible once its centre is
        // inside the borders, even if half of it sticks out.
        buttonTop = button.renderer.bounds.center.y;
        buttonBottom = button.renderer.bounds.center.y;

        tooHigh = topBorder < buttonTop;
        tooLow = bottomBorder > buttonBottom;

        return tooHigh == false && tooLow == false;
    }

    /// <summary>
    /// Update visibility of buttons based on scroll bounds.
    /// </summary>
    private void UpdateButtonVisibility()
    {
        // Borders are pulled 0.04 inside the window so a button near the edge is hidden before it
        // touches the frame.
        float topAllowed = m_visibleBounds.max.y - kAllowedPadding;
        float bottomAllowed = m_visibleBounds.min.y + kAllowedPadding;

        m_buttonIterator = m_buttonList.GetEnumerator();

        while (m_buttonIterator.MoveNext())
        {
            MC_GUIButton button = m_buttonIterator.Current;

            bool tooHigh, tooLow;
            float buttonTop, buttonBottom;

            bool inside = IsButtonWithinBounds(button, topAllowed, bottomAllowed, out buttonTop, out buttonBottom, out tooHigh, out tooLow);

            button.renderer.enabled = inside;
        }

        // Deal with arrows turning on & off
        if (null != m_upArrow)
        {
            // Each arrow shows only while the button at its end is hidden, meaning there is more
            // to scroll toward.
            bool showArrow = false == m_firstButton.renderer.enabled;
            m_upArrow.gameObject.SetActive(showArrow);
        }

        if (null != m_downArrow)
        {
            bool showArrow = false == m_lastButton.renderer.enabled;
            m_downArrow.gameObject.SetActive(showArrow);
        }
    }

    /// <summary>
    /// Ensures the currently highlighted button is visible.
    /// This keeps our controller and keyboard user experienced and seamless.
    /// </summary>
    private void EnsureHighlightedButtonIsVisible()
    {
        // Auto-follow applies only to controller navigation; with mouse and keyboard the view only
        // moves by wheel or arrows.
        if (TMCInputManager.IsUsingMouseAndKeyboard())
        {
            return;
        }

        float topAllowed = m_visibleBounds.max.y - kAllowedPadding;
        float bottomAllowed = m_visibleBounds.min.y + kAllowedPadding;

        m_buttonIterator = m_buttonList.GetEnumerator();

        while (m_buttonIterator.MoveNext())
        {
            MC_GUIButton button = m_buttonIterator.Current;

            bool tooHigh, tooLow;
            float buttonTop, buttonBottom;

            bool inside = IsButtonWithinBounds(button, topAllowed, bottomAllowed, out buttonTop, out buttonBottom, out tooHigh, out tooLow);

            if (button.IsHighlighted())
            {
                if (tooHigh)
                {
                    // move down (UP arrow)
                    float dist = buttonTop - topAllowed;

                    Vector3 posDown = transform.position;
                    // Speed scales with distance but never drops below 1 unit per second; for
                    // example dist 0.3 gives max(1, 3) = 3 units per second times real frame time.
                    posDown.y -= Mathf.Max(1.0f, 10.0f * dist) * UtilityMethods.GetSafeDeltaRealTime();
                    transform.position = posDown;
                }
                else if (tooLow)
                {
                    // move up (DOWN arrow)
                    float dist = bottomAllowed - buttonBottom;

                    Vector3 posUp = transform.position;
                    posUp.y += Mathf.Max(1.0f, 10.0f * dist) * UtilityMethods.GetSafeDeltaRealTime();
                    transform.position = posUp;
                }
            }
        }
    }

    /// <summary>
    /// Scrolls the tray by an amount specified.
    /// NOTE: This method is kind of ugly because it calcs both ends
    ///       each time (FirstButton and LastButton) but it is a quick
    ///       case analysis. No harm, no foul.
    /// </summary>
    void AttemptScroll(float scrollValue)
    {
        bool canScroll = false;

        // scrolling UP
        if (scrollValue > 0.0f)
        {
            // if the top most visible button (not that the top most visible boundary)
            // isn't already off screen, then we should scroll up
            float topMostVisibleButton = m_firstButton.renderer.bounds.max.y;
            // The end button must sit beyond the window by more than twice the padding before any
            // move is allowed, which keeps it from overshooting.
            float topMostVisiblePoint = m_visibleBounds.max.y - (2.0f * kAllowedPadding); // extra padding to prevent 'too far' scroll

            canScroll = topMostVisiblePoint < topMostVisibleButton;
        }
        // scrolling DOWN
        else if (scrollValue < 0.0f)
        {
            // if the bottom most visible button (not that the bottom most visible boundary)
            // isn't already off screen, then we should scroll down
            float bottomMostVisibleButton = m_lastButton.renderer.bounds.min.y;
            float bottomMostVisiblePoint = m_visibleBounds.min.y + (2.0f * kAllowedPadding); // extra padding to prevent 'too far' scroll

            // Any value that is exactly zero leaves canScroll false, so idle wheel frames do
            // nothing.
            canScroll = bottomMostVisiblePoint > bottomMostVisibleButton;
        }

        if (canScroll)
        {
            Vector3 pos = transform.position;
            // Moves half the input value; arrow presses pass real frame time, giving 0.5 units per
            // second.
            pos.y -= 0.5f * scrollValue; // minus to make scroll-up positive (natural)
            transform.position = pos;
        }
    }

    /// <summary>
    /// Check the mouse-scroll wheel for an attemped scroll.
    /// </summary>
    void CheckForMouseWheelScroll()
    {
        float scrollValue = Input.GetAxisRaw("Mouse ScrollWheel");
        AttemptScroll(scrollValue);
    }

    /// <summary>
    /// Checks the arrows for a press to attempt a scroll.
    /// </summary>
    void CheckForArrowPress()
    {
        // Arrows scroll only while the left mouse button is held over one; the up arrow wins if
        // both report highlighted.
        if (!Input.GetMouseButton(0))
        {
            return;
        }

        // scrolling UP
        if (null != m_upArrow && m_upArrow.IsHighlighted())
        {
            AttemptScroll(UtilityMethods.GetSafeDeltaRealTime());
        }
        // scrolling DOWN
        else if (null != m_downArrow && m_downArrow.IsHighlighted())
        {
            AttemptScroll(-UtilityMethods.GetSafeDeltaRealTime());
        }
    }

    // Update
    void Update()
    {
        // only use when needed
        if (!m_needsScrolling)
        {
            // Trays at or under the limit never scroll, and their arrows do not exist.
            return;
        }

        // check for one method of triggering scroll
        CheckForMouseWheelScroll();

        // keep highlighed button visible
        EnsureHighlightedButtonIsVisible();

        // check for another method of triggering scroll
        CheckForArrowPress();

        // show and hide buttons based on scroll bounds
        UpdateButtonVisibility();
    }
}
