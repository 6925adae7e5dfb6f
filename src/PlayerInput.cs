/*
 * Each frame, unless button input is inhibited, this reapplies the world's cursor-lock setting on
 * left-mouse release, then toggles the map. ViewingMap records whether the map is open. While it
 * is open, map or exit input closes it, and select closes it only after a successful well jump.
 * While it is closed, map input opens it when a map component exists and access is allowed.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour
{
    public bool AmInspecting = false;
    public bool PlayerHolding = false;
    public static bool InputEnabled = true;
    public static bool PlayerCanInspect = true;

    PlayerFunctions PlayerScript;
    PlayerGUI PlayerGuiVar;
    bool ViewingMap = false;
    public PlayerMap MapScript;
    public PlayerInputMode m_PlayerInputType = PlayerInputMode.Player;

    // Use this for initialization
    void Start()
    {
        // Start expects an object tagged MainCamera. When no MapCamera object is found, MapScript
        // keeps its inspector value.
        var cameraObj = GameObject.FindGameObjectWithTag("MainCamera");
        PlayerScript = cameraObj.GetComponent<PlayerFunctions>();
        PlayerGuiVar = cameraObj.GetComponent<PlayerGUI>();
        GameObject mapCamera = GameObject.Find("MapCamera");
        if (mapCamera)
        {
            MapScript = mapCamera.GetComponent<PlayerMap>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (TMCInputManager.IsButtonInputInhibited(null))
        {
            return;
        }

        CheckForKeyPresses();
    }

    void CheckForKeyPresses()
    {
        if (Input.GetMouseButtonUp(0))
        {
            Screen.lockCursor = WorldManager.m_PlayerCursorLocked;
            Screen.showCursor = !WorldManager.m_PlayerCursorLocked;
        }

        bool mindSpaceFound = false;
        // The cursor update runs before this guard, so it still applies when input is disabled or
        // a mind space or dialog is active.
        if (!InputEnabled || MindSpaceUIManager.IsInsideMindSpace(out mindSpaceFound) || MindSpaceUIManager.IsPresentingModalDialog())
            return;

        bool menuEscape = TMCInputManager.IsAttemptingMenuExit();
        bool menuMap = TMCInputManager.IsAttemptingMap();
   
        if (ViewingMap)
        {
            if (menuMap || menuEscape)
            {
                this.MapScript.HideMap();
                this.ViewingMap = false;
            }
            else if (TMCInputManager.IsAttemptingMenuSelect())
            {
                // If JumpToWell returns false, the map stays open.
                if (this.MapScript.JumpToWell())
                {
                    this.MapScript.HideMap();
                    this.ViewingMap = false;
                }
            }
        }
        else
        {
            if (menuMap && MapScript && MapManager.s_CanAccessMap)
            {
                this.MapScript.DrawMap();
                this.ViewingMap = true;
                WorldManager.s_playerInventory.m_hasVisitedMap = true;
            }
        }
    }
}
