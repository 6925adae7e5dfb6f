/*
 * Runs the title menu's selection and clicking. Awake registers the instance, picks the cursor
 * object and unlocks the system cursor. Start builds the up/down navigation map between the menu
 * buttons found in the scene. Each Update, unless button input is inhibited or bTakingInput is
 * false, it picks the current button. With mouse and keyboard the pick comes from a raycast under
 * the mouse; otherwise it steps through the navigation map. When the pick changes, the cursor
 * moves and the scroll sound plays, and then CheckInput fires the button's Clicked on a select.
 * OnGUI draws a build label on the title screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuInput : MonoBehaviour {
    
    /// <summary>
    /// Assigned in Awake, so it points at whichever MenuInput woke most recently.
    /// </summary>
    public static MenuInput s_instance;
    
    private Camera MainCam;
    private MenuButton m_defaultButton = null;
    private MenuButton OldButton;
    private MenuButton SelectedButton;
    public GameObject Cursor;
    private MenuButton m_proModeButton;
    
    private Dictionary<MenuButton, UINavigationMatrix<MenuButton>> m_menuNavigationMap = new Dictionary<MenuButton, UINavigationMatrix<MenuButton>>();
    
    /// <summary>
    /// Static and shared with other classes: PromodeButton clears it to stop all menu handling in
    /// Update, and Awake sets it back to true.
    /// </summary>
    public static bool bTakingInput = true;
	
    // awake
	void Awake () {
        s_instance = this;
        // Requires an object tagged MainCamera; this camera casts the mouse rays in
        // GetMenuSelectionFromMouse.
        MainCam = GameObject.FindGameObjectWithTag("MainCamera").camera;
        // The cursor object depends on MenuButton.HiddenMenuButtons, and the object found must
        // exist, because its renderer is used on the next line and in MoveCursor.
        if(MenuButton.HiddenMenuButtons)
            Cursor = GameObject.Find("MenuMarker");
        else
            Cursor = GameObject.Find("EyeCursor");
        Cursor.renderer.enabled = true;
        bTakingInput = true;

        // The game's cursor-lock flag and Unity's lock are both cleared so the mouse can point at
        // buttons.
        WorldManager.m_PlayerCursorLocked = false;
        Screen.lockCursor = false;
        
    }
    
    // start
    void Start() {
        // Find all buttons in the scene
        SetupNavigationMap();
    }
    
    
    /// <summary>
    /// FindObjectOfType returns null for any button type missing from the scene, so neighbour
    /// entries below may be null and only present buttons get a map entry. Can be called again,
    /// because the map is cleared first.
    /// </summary>
    public void SetupNavigationMap() {
        m_proModeButton = FindObjectOfType<PromodeButton>() as MenuButton;
        MenuButton continueButton = FindObjectOfType<ContinueButton>() as MenuButton;
        MenuButton newGameButton = FindObjectOfType<NewGameButton>() as MenuButton;
        MenuButton optionsButton = FindObjectOfType<OptionsButton>() as MenuButton;
        MenuButton quitButton = FindObjectOfType<QuitButton>() as MenuButton;
        MenuButton userContentButton = FindObjectOfType<UserContentButton>() as MenuButton;
        
        // Define the default
        if (newGameButton) {
            m_defaultButton = newGameButton;
        } else if (userContentButton) {
            m_defaultButton = userContentButton;
        }
        
        // Must come before the Adds below, because Dictionary.Add throws on a key that is already
        // present when this method runs a second time.
        m_menuNavigationMap.Clear();
        
        UINavigationMatrix<MenuButton> navMatrix;
        
        // Define continue button nav
        if (continueButton) {
            navMatrix = new UINavigationMatrix<MenuButton>();
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Up, quitButton);
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Down, newGameButton);
            m_menuNavigationMap.Add(continueButton, navMatrix);
        }
        
        // Define promode button nav
        if (m_proModeButton) {
            navMatrix = new UINavigationMatrix<MenuButton>();
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Up, quitButton);
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Down, newGameButton);
            m_menuNavigationMap.Add(m_proModeButton, navMatrix);
        }
        
        // Define new game button nav
        if (newGameButton) {
            navMatrix = new UINavigationMatrix<MenuButton>();
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Up, continueButton);
            // Several Up candidates are registered here in a fixed order (continue, pro mode,
            // quit), since the first two buttons may be absent.
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Up, m_proModeButton);
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Up, quitButton);
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Down, optionsButton);
            m_menuNavigationMap.Add(newGameButton, navMatrix);
        }
        
        // Define options button nav
        if (optionsButton) {
            navMatrix = new UINavigationMatrix<MenuButton>();
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Up, newGameButton);
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Up, continueButton);
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Up, m_proModeButton);
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Down, quitButton);
            m_menuNavigationMap.Add(optionsButton, navMatrix);
        }
        
        // Define exit button nav
        if (quitButton) {
            navMatrix = new UINavigationMatrix<MenuButton>();
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Up, optionsButton);
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Down, continueButton);
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Down, m_proModeButton);
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Down, newGameButton);
            m_menuNavigationMap.Add(quitButton, navMatrix);
        }
        
        // Define the user content button nav
        if (userContentButton) {
            navMatrix = new UINavigationMatrix<MenuButton>();
            // Both directions lead back to the same button, so controller navigation keeps it
            // selected.
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Up, userContentButton);
            navMatrix.AddNavigationCandidate(TMCUINavigationDirection.Down, userContentButton);
            m_menuNavigationMap.Add(userContentButton, navMatrix);
        }
    }
    
    void OnGUI() {
        // The label shows only in the scene named 0-TitleScreen, and only while the pro mode
        // button is missing or inactive.
        if (((null != m_proModeButton) && (m_proModeButton.gameObject.activeSelf)) ||
            Application.loadedLevelName != "0-TitleScreen") {
            return;
        }
    
        string label = DebugConsoleScript.GetBuildTitleLabel();
        if (label.Length > 0) {
            Rect labelRect = new Rect(25.0f, 3.0f, Screen.width - 25, Screen.height - 3);
            // t = |sin(time)| stays in 0..1, so the colour pulses from magenta (t=0) to blue
            // (t=1). A time of π/2 ≈ 1.57 s gives t=1, which is pure blue.
            float t = Mathf.Abs(Mathf.Sin(GlobalManagers.s_appRealTimeSinceStartup));
            GUI.color = Color.Lerp(Color.magenta, Color.blue, t);
            GUI.Label(labelRect, label);
        }
    }
     	 
    // update
	void Update () {
        // Skips the whole frame, so no selection change, sound or click can happen while input is
        // inhibited.
        if (TMCInputManager.IsButtonInputInhibited()) {
            return;
        }
            
        if (bTakingInput) {
            WorldManager.m_PlayerCursorLocked = false;
            Screen.lockCursor = false;
            Screen.showCursor = true;
            // Until this assignment, SelectedButton still holds last frame's pick, and
            // GetMenuSelectionFromController starts from it.
            SelectedButton = GetMenuSelection();
            
            // Handle moving hovering from one button to next
            if ((SelectedButton) && (SelectedButton != OldButton)) {
                MoveCursor(SelectedButton.gameObject);
                SECTR_AudioSystem.Play(SelectedButton.m_scrollSound, Vector3.zero, false);
            }
            // Also updated to null when nothing is hovered, so leaving a button and returning to
            // it plays the scroll sound again.
            OldButton = SelectedButton;
            CheckInput();
        }   
	}
    
    
    MenuButton GetMenuSelection() {
        bool bUsingMouseAndKeyboard = TMCInputManager.IsUsingMouseAndKeyboard();
        
        return (bUsingMouseAndKeyboard) ? GetMenuSelectionFromMouse() : GetMenuSelectionFromController();
    }
    
    
    MenuButton GetMenuSelectionFromMouse() {
        RaycastHit hit;
        Ray ray = MainCam.ScreenPointToRay(Input.mousePosition);
        // Uses the first collider hit; if that object has no MenuButton, GetComponent gives null
        // and nothing is selected.
        if (Physics.Raycast(ray, out hit)) {
            return hit.collider.gameObject.GetComponent<MenuButton>();
        }
        
        return null;
    }
    
    MenuButton GetMenuSelectionFromController() {
        // Start with the current button selection or else the prescribed default
        MenuButton selectedItem = SelectedButton;
        if (null == selectedItem) {
            selectedItem = m_defaultButton;
        }
        if (null == selectedItem) {
            return null;
        }
        
        // Check whether user is attempting a navigation change
        TMCUINavigationDirection direction;
        bool bUserIsAttemptingNavigationChange =
            TMCInputManager.IsAttemptingAnyMenuDirection(out direction);
        
        if (bUserIsAttemptingNavigationChange) {
            // Perform navigation transition
            UINavigationMatrix<MenuButton> navMatrix;
            m_menuNavigationMap.TryGetValue(selectedItem, out navMatrix);
            // If the matrix gives no neighbour for this direction, the current button stays
            // selected.
            MenuButton navCandidate = navMatrix.GetNavigationCandidate(selectedItem, direction);
            if (null != navCandidate) {
                selectedItem = navCandidate;
            }
        }
        
        return selectedItem;
    }
    
    void MoveCursor(GameObject button) {
        Cursor.renderer.enabled = true;
        Vector3 buttonPos = button.transform.position;
        // Puts the cursor at the button's left edge: a button centred at x=2 with bounds width 1
        // puts the cursor at x=1.5, with the same y and z.
        Cursor.transform.position = new Vector3(buttonPos.x - button.renderer.bounds.size.x / 2, buttonPos.y, buttonPos.z);
    }
     	 
    void CheckInput() {
        if ((SelectedButton) && TMCInputManager.IsAttemptingMenuSelect()) {
            // pro mode is an exceptional case where we block the input
            // until the animations are completed.
            if ((null != m_proModeButton) && (m_proModeButton.gameObject.activeSelf)) {
                // if this is not the pro mode button, the nothing happens
                if (SelectedButton != m_proModeButton) {
                    return;
                }
            }
             
            SECTR_AudioSystem.Play(SelectedButton.m_selectSound, Vector3.zero, false);
            SelectedButton.Clicked();
            // Hidden after a click; MoveCursor shows it again when the selection next changes.
            Cursor.renderer.enabled = false;
        }
    }
}
