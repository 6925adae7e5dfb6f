/*
 * Runs the "mindspace", a separate scene placed at height 1000 where the player body is teleported
 * while game time is frozen to inspect a creature's behaviors, the player's own inventory or an
 * escape menu. AwakenMindSpaceUIManager has to run first. It finds or builds the scene, caches its
 * child transforms and the camera's player components in static fields, and picks one font and
 * colour set. Each entry method sets one of three mode flags, shows the scene and calls
 * MovePlayerToMindspace. The exit methods clear that flag and call ReturnPlayerFromMindspace,
 * which restores position, fog, hands, time scale and audio. Text is laid out by sliding a shared
 * registration transform downward with LineReturn; spawned objects are tracked in lists that
 * ClearMindspaceText destroys.
 */
using System;
using System.Collections.Generic;
using ArabicSupport;

/// <summary>
/// Serialized so the inspector can set the font, material, colour and prefab fields below. It also
/// acts as the button listener for the escape menu's options button.
/// </summary>
[System.Serializable]
public class MindSpaceUIManager : MC_GUIGenericButtonListenerInterface
{
    /// <summary>
    /// Paired plain and fancy assets. AwakenMindSpaceUIManager copies one set of each pair into the
    /// static MindFont, MindFontMat and s_ colour fields, according to s_mindSpaceIsFancy.
    /// </summary>
    [UnityEngine.SerializeField]
    private UnityEngine.Font m_mindspaceFont;
    [UnityEngine.SerializeField]
    private UnityEngine.Font m_mindspaceFontFancy;
    [UnityEngine.SerializeField]
    private UnityEngine.Material m_mindspaceFontMat;
    [UnityEngine.SerializeField]
    private UnityEngine.Material m_mindspaceFontMatFancy;
    [UnityEngine.SerializeField]
    private UnityEngine.Material m_LogFontMat;
    [UnityEngine.SerializeField]
    private UnityEngine.Color m_mindspaceButtonColor = UnityEngine.Color.green;
    [UnityEngine.SerializeField]
    private UnityEngine.Color m_mindspaceButtonColorFancy = UnityEngine.Color.green;
    [UnityEngine.SerializeField]
    private UnityEngine.Color m_mindspaceButtonHighlightColor = UnityEngine.Color.yellow;
    [UnityEngine.SerializeField]
    private UnityEngine.Color m_mindspaceButtonHighlightColorFancy = UnityEngine.Color.yellow;
    [UnityEngine.SerializeField]
    private UnityEngine.Color m_mindspaceGUITextColor = UnityEngine.Color.white;
    [UnityEngine.SerializeField]
    private UnityEngine.Color m_mindspaceGUITextColorFancy = UnityEngine.Color.black;


    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_boxLinePrefab;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_circuitryPrefab;
    /// <summary>
    /// True only when the loaded level is one of the four scene names listed in
    /// AwakenMindSpaceUIManager; recomputed on each awaken.
    /// </summary>
    public static bool s_mindSpaceIsFancy = false;

    /// <summary>
    /// Child marks of the mindspace scene. The text mark works as a layout cursor: LineReturn moves
    /// it down, and RegistrationReset and SetRegistrationPos put it back.
    /// </summary>
    public static UnityEngine.Transform kMindspaceRegistration;
    public static UnityEngine.Transform kMindspaceStatsReg;
    public static UnityEngine.Transform kRightWallRegistration;

    /// <summary>
    /// Size arguments handed to text and button spawn calls; the options button uses the standard
    /// size and the helper text uses the creature size.
    /// </summary>
    public static float kStandardButtonSize = 0.1f;
    public static float kCreatureButtonSize = 0.075f;
    public static float kTrayBoxLineWidth = 0.01f;
    public static float kCircuitryWidth = 0.1f;

    [System.NonSerialized]
    protected UnityEngine.Camera m_PlayerCam;


    public static UnityEngine.Vector2 kBoxPadding = new UnityEngine.Vector2(0.25f, 0.05f);
    public static float kTrayLineOffset = 0.13f;
    public static float kTrayTextSize = 0.06f;

    /// <summary>
    /// Pose of the text mark captured at awaken. Every LineReturn without an explicit point is
    /// measured from here, and RegistrationReset restores both values.
    /// </summary>
    public static UnityEngine.Vector3 m_OriginalRegistration = UnityEngine.Vector3.zero;
    private static UnityEngine.Quaternion m_OriginalRegistrationRotation;
    public static UnityEngine.Vector3 m_OriginalStatsPosition;

    public static UnityEngine.Color s_GUIButtonColorDefault = UnityEngine.Color.green;
    public static UnityEngine.Color s_GUIButtonColorHighlight = UnityEngine.Color.yellow;
    public static UnityEngine.Color s_DefaultGUITextColor = UnityEngine.Color.white;
    public static UnityEngine.Color s_HeroGUIColor = UnityEngine.Color.cyan;

    public static UnityEngine.Font MindFont;
    public static UnityEngine.Material MindFontMat;
    public static UnityEngine.Material s_LogFontMat;

    /// <summary>
    /// Objects spawned for the current view. ClearMindspaceText destroys everything in the first
    /// two lists and ClearPlayerTray destroys the tray; ProtectButton takes a button out of the
    /// first list to spare it.
    /// </summary>
    [System.NonSerialized]
    public List<UnityEngine.GameObject> m_mindSpaceCreatureText = new List<UnityEngine.GameObject>(32);
    [System.NonSerialized]
    public List<MC_GUIButton> m_mindSpaceBehaviorButtons = new List<MC_GUIButton>(16);
    [System.NonSerialized]
    public List<UnityEngine.GameObject> m_mindspacePlayerTray = new List<UnityEngine.GameObject>(16);

    /// <summary>
    /// Total downward offset of the text mark since the last reset. Each LineReturn adds to it;
    /// RegistrationReset and SetRegistrationPos zero it.
    /// </summary>
    private static float fLineReturnOffset = 0f;

    /// <summary>
    /// Mode flags. IsInsideMindSpace is true when any of them is set, and the entry and exit
    /// methods test them to choose or refuse a transition.
    /// </summary>
    public static bool bDisplayingBehaviors = false;
    public static bool bInspectingPlayerInventory = false;
    public static bool bInOptions = false;
    /// <summary>
    /// Stores the remote-target argument of EnterMindSpace so RefreshCreatureDisplay and
    /// ExitMindSpace pass the same value back to the inspected behavior.
    /// </summary>
    private static bool m_behaviorComesFromRemoteTarget = false;


    public static UnityEngine.GameObject Player;
    public static BehaviorInventoryPlayer m_playerInventory = null;
    public static PlayerInput m_playerInput;
    private static MC_GUIInput m_guiInputScript;
    public static PlayerFunctions m_playerFunc;
    public static MindSpaceUIManager m_mindSpaceInstance = null;
    public static UnityEngine.GameObject kFreeTextTransform = null;

    /// <summary>
    /// World pose of the mind player mark captured at awaken. It is the teleport target on entry
    /// and the centre of the clear region in DoBodyTranslationInMindspace.
    /// </summary>
    protected static UnityEngine.Vector3 m_MindPlayerPosition;
    protected static UnityEngine.Quaternion m_MindPlayerRotation;
    /// <summary>
    /// Level fog state saved by MovePlayerToMindspace; ReturnPlayerFromMindspace restores it.
    /// </summary>
    protected bool m_fogEnabledInLevel;

    private static UnityEngine.GameObject m_PlayerListener = null;

    [System.NonSerialized]
    public UnityEngine.Camera m_CurrentCam = null;
    public static UnityEngine.GameObject m_MindSpaceObject = null;
    public static UnityEngine.Transform m_MindPlayerTransform = null;
    public static BehaviorComponent m_InspectedBehaviors = null;
    public static BodyComponent m_InspectedBody = null;
    public static UnityEngine.Renderer m_RenderScreen = null;
    public static UnityEngine.Renderer m_RoomRenderer = null;
    /// <summary>
    /// Skinned renderers under the camera's HandsBase. All of them are hidden on entry, and two of
    /// them are re-enabled by name on return.
    /// </summary>
    private static UnityEngine.Renderer[] m_handsRenderers = null;
    [System.NonSerialized]
    private SECTR_AudioCueInstance m_audioLoopInstance = null;

    /// <summary>
    /// Where the player stood before entry. While a platform is recorded, the position is held in
    /// that platform's local space and converted back on return.
    /// </summary>
    private static UnityEngine.BoxCollider m_PlayerOriginalPlatform = null;
    private static UnityEngine.Vector3 m_PlayerOriginalPosition;
    private static UnityEngine.Quaternion m_PlayerOriginalRotation;

    public static UnityEngine.GameObject s_ScrollArrow = null;

    public static UnityEngine.GameObject s_corruptedElementsLog;
    public static UnityEngine.GameObject s_corruptedElementsStat;
    public static UnityEngine.GameObject s_HealthyCodeElements;
    public static UnityEngine.GameObject s_CorruptedCodeElements;
    public static UnityEngine.Material s_CorruptCodeMat;

    public static UnityEngine.GameObject s_boxLinePrefab;
    public static UnityEngine.GameObject s_waveformObject;
    public static UnityEngine.GameObject s_circuitryPrefab;
    public static float s_circuitryCeilingY;
    public static float s_circuitryFloorY;

    /// <summary>
    /// Set while MovePlayerToMindspace has frozen time. Cleared by UnpauseSimulationWithinMindspace
    /// and ReturnPlayerFromMindspace.
    /// </summary>
    private static bool s_pausedByMindspace = false;

    /// <summary>
    /// Shared enumerators. ClearMindspaceText, ClearPlayerTray and ShowNextText each reassign one
    /// of them before looping.
    /// </summary>
    private static List< UnityEngine.GameObject >.Enumerator s_gameObjectIterator;
    [System.NonSerialized]
    private static List<MC_GUIButton>.Enumerator s_mindSpaceBehaviorButtonsIterator;

    public static bool s_addSpaceToWords = true;

    [System.NonSerialized]
    public UnityEngine.GameObject m_screenHelpText;

    [System.NonSerialized]
    private MC_GUIText m_currentHelpText = null;

    [System.NonSerialized]
    private bool m_inModalDialog = false;

    public static UnityEngine.GameObject m_modalCanvas;
    public static UnityEngine.UI.Text m_modalText;

    [System.NonSerialized]
    private List<UnityEngine.GameObject> m_ModalHelpText = new List<UnityEngine.GameObject>(8);
    /// <summary>
    /// Help texts waiting to be shown. Only the head is visible; DeQueueHelpText removes an entry
    /// and advances the queue.
    /// </summary>
    [System.NonSerialized]
    private List<MC_GUIText> m_queuedHelpText = new List<MC_GUIText>(8);

    [System.NonSerialized]
    private MC_GUIButton_Generic m_optionsButton = null;

    /// <summary>
    /// Objects currently blocking the mindspace, with no duplicates. IsMindspaceBlocked is true
    /// while at least one is present.
    /// </summary>
    private List<object> m_mindspaceBlockers = new List<object>();

    /// <summary>
    /// Must run before the static methods below, since they dereference the fields it fills. The
    /// scene must contain every child named in the FindChild calls: a missing child yields null,
    /// and the following .gameObject or .renderer access throws.
    /// </summary>
    public void AwakenMindSpaceUIManager()
    {
        m_mindSpaceInstance = this;
        MC_GUIButton_TitleScreen.s_invitationFromOldProBackToWhereWeMet = false;

        // Reuses a scene object already named MindSpaceScene. Otherwise it loads the prefab and
        // instantiates it at height 1000.
        UnityEngine.GameObject mindSpaceMold = UnityEngine.GameObject.Find("MindSpaceScene");

        if (null == mindSpaceMold)
        {
            mindSpaceMold = UnityEngine.Resources.Load("Prefabs/MindSpace/MindSpaceScene") as UnityEngine.GameObject;
            mindSpaceMold = UnityEngine.GameObject.Instantiate(mindSpaceMold, new UnityEngine.Vector3(0f, 1000f, 0f), UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
        }

        // mark it as not save/load-able
        mindSpaceMold.tag = SaveLoadManager.kExcludeFromSaveLoadTag;

        s_ScrollArrow = UnityEngine.Resources.Load("Prefabs/MindSpace/MoreArrow_UI") as UnityEngine.GameObject;

        s_CorruptCodeMat = UnityEngine.Resources.Load("Materials/CodeSnipsCorrupt") as UnityEngine.Material;

        // stash the waveform transform
        s_waveformObject = mindSpaceMold.transform.FindChild("WaveForm").gameObject;
        // Stays hidden until a view enables it; EnterMindSpace and ExitMindSpace hide it again.
        s_waveformObject.SetActive(false);

        m_MindSpaceObject = mindSpaceMold;
        kMindspaceRegistration = mindSpaceMold.transform.FindChild("MindSpaceTextMark");
        kRightWallRegistration = mindSpaceMold.transform.FindChild("MindSpaceRightWall");
        m_RenderScreen = mindSpaceMold.transform.FindChild("RenderScreen").renderer;
        m_RoomRenderer = mindSpaceMold.transform.FindChild("BlackRoom").renderer;
        kMindspaceStatsReg = mindSpaceMold.transform.FindChild("MindSpaceStatsMark");

        UnityEngine.GameObject cursor = mindSpaceMold.transform.FindChild("Cursor").gameObject;
        cursor.SetActive(false);

        s_corruptedElementsLog = mindSpaceMold.transform.FindChild("Corrupted_LogElements").gameObject;
        s_corruptedElementsStat = mindSpaceMold.transform.FindChild("Corrupted_StatElements").gameObject;

        s_HealthyCodeElements = mindSpaceMold.transform.FindChild("CodeParent").gameObject;
        s_CorruptedCodeElements = mindSpaceMold.transform.FindChild("CorruptedCodeParent").gameObject;

        m_MindPlayerTransform = mindSpaceMold.transform.FindChild("MindSpacePlayer");
        m_MindPlayerPosition = m_MindPlayerTransform.position;
        m_MindPlayerRotation = m_MindPlayerTransform.rotation;
        // Vertical bounds 3 units above and 2.5 below the mind player. For example, a player at y
        // 1001 gives a ceiling of 1004 and a floor of 998.5.
        s_circuitryCeilingY = m_MindPlayerPosition.y + 3f;
        s_circuitryFloorY = m_MindPlayerPosition.y - 2.5f;

        s_pausedByMindspace = false;

        // Player is found by name and the camera by the MainCamera tag; the input, functions,
        // camera and hands all come from that camera object.
        Player = UnityEngine.GameObject.Find("Player");
        UnityEngine.GameObject cameraObject = UnityEngine.GameObject.FindGameObjectWithTag("MainCamera");

        m_playerFunc = cameraObject.GetComponent<PlayerFunctions>();
        m_playerInput = cameraObject.GetComponent<PlayerInput>();
        m_PlayerCam = cameraObject.camera;

        m_handsRenderers = cameraObject.transform.FindChild("HandsBase").GetComponentsInChildren<UnityEngine.SkinnedMeshRenderer>();

        m_guiInputScript = cameraObject.GetComponent<MC_GUIInput>();

        // Captures the text mark's original pose, then hides the whole scene until an entry method
        // shows it.
        if (kMindspaceRegistration)
        {
            m_OriginalRegistration = kMindspaceRegistration.position;
            m_OriginalRegistrationRotation = kMindspaceRegistration.rotation;
            m_OriginalStatsPosition = kMindspaceStatsReg.position;

            m_MindSpaceObject.SetActive(false);
        }

        m_CurrentCam = m_PlayerCam;
        m_PlayerListener = UnityEngine.GameObject.Find("Player_Listener");
        // Reuses an existing Player_Listener. Otherwise it instantiates the prefab at the camera's
        // pose and parents it to the camera so it follows.
        if (null == m_PlayerListener)
        {
            m_PlayerListener = UnityEngine.Resources.Load("Prefabs/Player_Listener") as UnityEngine.GameObject;
            m_PlayerListener = UnityEngine.GameObject.Instantiate(m_PlayerListener, m_CurrentCam.transform.position, m_CurrentCam.transform.rotation) as UnityEngine.GameObject;
            m_PlayerListener.transform.parent = m_CurrentCam.transform;
        }

        // The player inventory lives on the listener object and is shared with WorldManager, which
        // later code reads through WorldManager.s_playerInventory.
        m_playerInventory = UtilityMethods.EnsureComponent<BehaviorInventoryPlayer>(m_PlayerListener);
        WorldManager.s_playerInventory = m_playerInventory;

        s_mindSpaceIsFancy = false;
        switch (UnityEngine.Application.loadedLevelName)
        {
            case "1-IntroScene":
            case "3-DemoScene":
            case "4-TheVoid":
            case "5-MenuScreenRedux":
                s_mindSpaceIsFancy = true;
                break;

        }

        // In fancy levels the hero colour equals the fancy text colour; otherwise it is fixed to
        // cyan.
        if (s_mindSpaceIsFancy)
        {
            MindFont = m_mindspaceFontFancy;
            MindFontMat = m_mindspaceFontMatFancy;

            s_GUIButtonColorDefault = m_mindspaceButtonColorFancy;
            s_GUIButtonColorHighlight = m_mindspaceButtonHighlightColorFancy;
            s_DefaultGUITextColor = m_mindspaceGUITextColorFancy;
            s_HeroGUIColor = m_mindspaceGUITextColorFancy;

        }
        else
        {
            MindFont = m_mindspaceFont;
            MindFontMat = m_mindspaceFontMat;

            s_GUIButtonColorDefault = m_mindspaceButtonColor;
            s_GUIButtonColorHighlight = m_mindspaceButtonHighlightColor;
            s_DefaultGUITextColor = m_mindspaceGUITextColor;
            s_HeroGUIColor = UnityEngine.Color.cyan;
        }

        s_LogFontMat = m_LogFontMat;

        s_boxLinePrefab = m_boxLinePrefab;
        s_circuitryPrefab = m_circuitryPrefab;

        // Empty anchor that SetScreenCenterPos places in front of the camera for screen-centred
        // text.
        kFreeTextTransform = new UnityEngine.GameObject("FreetextMark");
        kFreeTextTransform.tag = SaveLoadManager.kExcludeFromSaveLoadTag;

        // Spawns a text object at the registration mark and destroys it at once; nothing from it
        // is kept.
        UnityEngine.GameObject hackToInitalizeThings = MC_GUIText.SpawnGUIText("test", kMindspaceRegistration);
        UnityEngine.Object.Destroy(hackToInitalizeThings);
        
        // Starts in the healthy look: healthy code shown, all corrupted groups hidden.
        SetCorruptMindspace(false);

        m_mindspaceBlockers.Clear();
    }

    /// <summary>
    /// Adding a blocker that is already present changes nothing.
    /// </summary>
    public void AddMindspaceBlocker(object blocker)
    {
        if (!m_mindspaceBlockers.Contains(blocker))
        {
            m_mindspaceBlockers.Add(blocker);

        }

    }

    /// <summary>
    /// Removes one occurrence; a blocker that is not present is ignored.
    /// </summary>
    public void RemoveMindspaceBlocker(object blocker)
    {
        m_mindspaceBlockers.Remove(blocker);
    }

    public bool IsMindspaceBlocked()
    {
        return m_mindspaceBlockers.Count > 0;
    }

    public void OnMindspaceStart()
    {
    }

    /// <summary>
    /// Destroys the object. Unity carries out Destroy after the current frame's update, so the
    /// object still exists for the rest of this frame.
    /// </summary>
    private static void ReturnObjectToThePool(UnityEngine.GameObject ob)
    {
        UnityEngine.Object.Destroy(ob);
    }

    /// <summary>
    /// Corrupt swaps the two code groups and sets _DistStrength on the shared corrupt material to
    /// 0.01, leaving the log and stat groups unchanged. Healthy hides all three corrupted groups.
    /// </summary>
    public static void SetCorruptMindspace(bool isCorrupt)
    {
        if (isCorrupt)
        {
            s_HealthyCodeElements.SetActive(false);
            s_CorruptedCodeElements.SetActive(true);
            s_CorruptCodeMat.SetFloat("_DistStrength", 0.01f);
        }
        else
        {
            s_HealthyCodeElements.SetActive(true);
            s_corruptedElementsLog.SetActive(false);
            s_CorruptedCodeElements.SetActive(false);
            s_corruptedElementsStat.SetActive(false);
        }
    }

    /// <summary>
    /// Offsets are cumulative in world y and ignore the mark's rotation. After a reset,
    /// LineReturn(0.5) and then LineReturn(0.3) leave the mark 0.8 below the original.
    /// </summary>
    public static void LineReturn(float LineSpacing)
    {
        fLineReturnOffset += LineSpacing;
        kMindspaceRegistration.position = m_OriginalRegistration -
                                             new UnityEngine.Vector3(0, fLineReturnOffset, 0);
    }

    /// <summary>
    /// Same as above but measured from RegPoint. The offset still includes earlier calls unless
    /// SetRegistrationPos zeroed it first.
    /// </summary>
    public static void LineReturn(float LineSpacing, UnityEngine.Vector3 RegPoint)
    {
        fLineReturnOffset += LineSpacing;
        kMindspaceRegistration.position = RegPoint - new UnityEngine.Vector3(0, fLineReturnOffset, 0);
    }

    /// <summary>
    /// Per-frame tick forwarded to the inspected behavior. Nothing happens when no creature is
    /// inspected.
    /// </summary>
    public void UpdateMindSpaceManager(float fDeltaSeconds)
    {
        if (null != m_InspectedBehaviors)
        {
            m_InspectedBehaviors.UpdateBehaviorInMindspace(fDeltaSeconds);

        }
    }

    /// <summary>
    /// Unlike LineReturn, this moves along the transform's own x axis, so it follows the
    /// transform's rotation.
    /// </summary>
    public static void LineEnd(float TextWidth, UnityEngine.Transform inTransform)
    {
        inTransform.position += inTransform.TransformDirection(TextWidth, 0, 0);
    }

    public static void RegistrationReset()
    {
        kMindspaceRegistration.position = m_OriginalRegistration;
        kMindspaceRegistration.rotation = m_OriginalRegistrationRotation;
        fLineReturnOffset = 0;
    }

    /// <summary>
    /// Reports whether any mode flag is set, and passes out the time-freeze flag separately.
    /// </summary>
    public static bool IsInsideMindSpace(out bool pausedByMindspace)
    {
        pausedByMindspace = s_pausedByMindspace;
        bool isInMindSpace = bDisplayingBehaviors || bInspectingPlayerInventory || bInOptions ;
        return isInMindSpace;
    }

    /// <summary>
    /// Safe to call before awaken: with no instance it returns false.
    /// </summary>
    public static bool IsPresentingModalDialog()
    {
        return (m_mindSpaceInstance != null) && m_mindSpaceInstance.m_inModalDialog;
    }

    /// <summary>
    /// Moves the player freely but pulls them back toward the mind player spot. p = min(1,
    /// (horizontal distance/7.5)² + (vertical distance/1.5)²) is 0 at the spot and 1 on or outside
    /// that ellipsoid. The step is (input + p·towardSpot)·(1 − 0.88p)·6·dt. At p = 1 with no input,
    /// the player drifts inward at 0.72 units/s, and a unit input pointing outward exactly cancels
    /// that pull.
    /// </summary>
    public static void DoBodyTranslationInMindspace(BodyComponentPlayer playerBody, UnityEngine.Vector3 velocityThisFrame, float fDeltaSeconds)
    {
        // let Sky Bastard do his thing
        BehaviorComSkyBastard skyBastard = m_InspectedBehaviors as BehaviorComSkyBastard;
        if (null != skyBastard)
        {
            return;
        }

        UnityEngine.Vector3 kPlayerPosition = m_MindPlayerPosition;
        UnityEngine.Vector3 kDisplacementVector = kPlayerPosition - playerBody.transform.position;

        // get the horizontal distance from the mind space player spot
        float fPlayerDistFromClearSpot =  UnityEngine.Mathf.Sqrt(UtilityMethods.Square(kDisplacementVector.x) + UtilityMethods.Square(kDisplacementVector.z));
        // get the absolute y distance 
        float fPlayerYDist = UnityEngine.Mathf.Abs(kDisplacementVector.y);

        // get the proportionality of that displacement to the clear space
        float kClearRegionRadius = 7.5f;
        float kClearRegionHeight = 1.5f;
        // Example: 3.75 units away horizontally at the same height gives p = 0.25 and a step scale
        // of (1 − 0.22)·6 = 4.68 per second.
        float fDistanceSquaredProportion = UnityEngine.Mathf.Min(1f, UtilityMethods.Square(fPlayerDistFromClearSpot / kClearRegionRadius) + UtilityMethods.Square(fPlayerYDist / kClearRegionHeight));

        // move vertically?
        if (TMCInputManager.IsAttemptingJump(true))
        {
            // Jump and crouch replace the vertical input with +1 or −1.
            velocityThisFrame.y = 1f;
        }
        else if (TMCInputManager.IsAttemptingCrouch())
        {
            velocityThisFrame.y = -1f;
        }

        // Caps the combined input at length 1, so planar plus vertical input is no faster than
        // either one alone.
        if (velocityThisFrame.sqrMagnitude > 1f)
        {
            velocityThisFrame.Normalize();
        }

        // get direction vector towards player position
        kDisplacementVector.Normalize();

        UnityEngine.Vector3 velocityEffected = velocityThisFrame + fDistanceSquaredProportion * kDisplacementVector;

        float kTeleportationSpeed = 6f;
        float fTeleportationSpeed = fDeltaSeconds * kTeleportationSpeed;

        float kVelocityResistanceAtPlayer = 0.88f;
        velocityEffected *= (1f - kVelocityResistanceAtPlayer * fDistanceSquaredProportion) * fTeleportationSpeed;

        playerBody.transform.position += velocityEffected;
    }

    /// <summary>
    /// The four fancy scenes get no loop. Elsewhere the previous loop is stopped before a new one
    /// starts: the glitch loop for a BehaviorComTampered target, otherwise the normal loop,
    /// including when nothing is inspected.
    /// </summary>
    public static void PlayMindspaceAudio()
    {
        switch (UnityEngine.Application.loadedLevelName)
        {
            case "1-IntroScene":
            case "3-DemoScene":
            case "4-TheVoid":
            case "5-MenuScreenRedux":
                break;

            default:
                if (m_mindSpaceInstance.m_audioLoopInstance)
                {
                    m_mindSpaceInstance.m_audioLoopInstance.Stop(true);
                }

                
                GlobalManagers managers = GlobalManagers.GetInstance();
                TMCConfigAudio audioConfig = managers.m_globalInfoComponent.m_audioConfigPrefab;

                bool isTampered = m_InspectedBehaviors is BehaviorComTampered;

                if (isTampered)
                {
                    m_mindSpaceInstance.m_audioLoopInstance = SECTR_AudioSystem.Play(audioConfig.m_mindspaceGlitchLoop, null, UnityEngine.Vector3.zero, true);
                }
                else
                {
                    m_mindSpaceInstance.m_audioLoopInstance = SECTR_AudioSystem.Play(audioConfig.m_mindspaceNormalLoop, null, UnityEngine.Vector3.zero, true);
                }

                break;
        }
    }

    /// <summary>
    /// Ignored while a creature is already displayed. It does not test the inventory or options
    /// flags. The behavior builds its text before its stats, and the 0.5 line return between them
    /// sets the gap.
    /// </summary>
    public static void EnterMindSpace(BodyComponent inspectedBody, BehaviorComponent behaviorCom, bool bBehaviorComesFromRemoteTarget)
    {
        if (!bDisplayingBehaviors)
        {
            s_waveformObject.SetActive(false);

            ClearMindspaceText(true);
            m_behaviorComesFromRemoteTarget = bBehaviorComesFromRemoteTarget;

            UnityEngine.Screen.lockCursor = true;
            UtilityMethods.LockPlayerCursorToMouseLook(true);

            m_InspectedBehaviors = behaviorCom;
            m_InspectedBody = inspectedBody;

            bDisplayingBehaviors = true;
            m_MindSpaceObject.SetActive(true);

            ResetMindPlayerPosition();
            MovePlayerToMindspace();

            PlayMindspaceAudio();

            m_InspectedBehaviors.OnBeginInspection(bBehaviorComesFromRemoteTarget);
            m_InspectedBehaviors.BuildMindspaceText(bBehaviorComesFromRemoteTarget);

            LineReturn(0.5f);

            m_InspectedBehaviors.BuildMindspaceStats(bBehaviorComesFromRemoteTarget);
        }
    }

    /// <summary>
    /// 3 units along world −z from the right wall mark.
    /// </summary>
    public static UnityEngine.Vector3 GetEmbeddedCommentaryPosition()
    {
        UnityEngine.Vector3 position = kRightWallRegistration.position;
        position.z -= 3f;

        return position;
    }

    /// <summary>
    /// Lets time run again without leaving the mindspace.
    /// </summary>
    public static void UnpauseSimulationWithinMindspace()
    {
        UnityEngine.Time.timeScale = 1f;
        s_pausedByMindspace = false;
    }

    /// <summary>
    /// Saves the return state, then teleports the player. The saved rotation comes from the world
    /// camera, not the player transform. It then hides the hands, enables GUI input, hides the game
    /// UI, pauses voice-over and sets time scale to 0.
    /// </summary>
    public static void MovePlayerToMindspace()
    {
        WorldManager.s_PlayerBrain.OnCycleAllyUnPressed();
        WorldManager.s_PlayerBrain.ClearLingeringCycledAlly();

        m_mindSpaceInstance.m_fogEnabledInLevel = UnityEngine.RenderSettings.fog;
        UnityEngine.RenderSettings.fog = false;
        m_PlayerOriginalPosition = Player.transform.position;
        m_PlayerOriginalRotation = WorldManager.s_worldCamera.transform.rotation;        
        m_PlayerOriginalPlatform = WorldManager.s_PlayerBody.GetCurrentPlatform();
        s_pausedByMindspace = true;

        // Stored in platform-local space so the return point stays at the same place on the
        // platform.
        if (null != m_PlayerOriginalPlatform)
        {
            m_PlayerOriginalPosition = UtilityMethods.ConvertPositionFromWorldToLocal(m_PlayerOriginalPosition, m_PlayerOriginalPlatform.transform);
        }

        UnityEngine.Quaternion newRotation = m_MindPlayerRotation;
    
        BehaviorComSkyBastard skyBastard = m_InspectedBehaviors as BehaviorComSkyBastard;

        // A SkyBastard target puts the player at that creature's pose and in cutscene mode instead
        // of at the mind player spot.
        if ( null != skyBastard)
        {
            WorldManager.s_PlayerBody.TeleportBody(skyBastard.transform.position, skyBastard.transform.rotation, false, false);
            WorldManager.s_PlayerBody.m_InCutscene = true;
        }
        else
        {
            WorldManager.s_PlayerBody.TeleportBody(m_MindPlayerPosition, newRotation, false, false);
        }

        int len = m_handsRenderers.Length;

        for (int i = 0; i < len; ++i)
        {
            m_handsRenderers[i].enabled = false;
        }

        m_guiInputScript.enabled = true;

        GlobalManagers managers = GlobalManagers.GetInstance();

        TMCFinalShippingGame gameState = managers.GetFinalShippingGame();

        if (gameState)
        {
            gameState.ToggleCurrentUI(false);
        }

        managers.m_VOManager.OnAudioManagerPause(true);
        UnityEngine.Time.timeScale = 0f;

        managers.m_screenManager.OnEnterMindspace();
        managers.m_eventsManager.TriggerMindspaceEntered();
    }

    /// <summary>
    /// Replaces the rotation that ReturnPlayerFromMindspace will apply.
    /// </summary>
    public static void SetPlayerRotation(UnityEngine.Quaternion desiredRotation)
    {
        m_PlayerOriginalRotation = desiredRotation;
    }

    /// <summary>
    /// World position the player will return to, converted from platform space when a platform was
    /// recorded.
    /// </summary>
    public static UnityEngine.Vector3 GetPlayerWorldPosition()
    {
        if (null == m_PlayerOriginalPlatform)
        {
            return m_PlayerOriginalPosition;
        }

        return  UtilityMethods.ConvertPositionFromLocalToWorld(m_PlayerOriginalPosition, m_PlayerOriginalPlatform.transform);
    }

    /// <summary>
    /// Reverses MovePlayerToMindspace. It also ends cutscene mode for a SkyBastard target,
    /// teleports back, and reattaches to the platform after the teleport.
    /// </summary>
    public static void ReturnPlayerFromMindspace()
    {
        m_guiInputScript.enabled = false;
        UnityEngine.RenderSettings.fog = m_mindSpaceInstance.m_fogEnabledInLevel;
        s_pausedByMindspace = false;

        BehaviorComSkyBastard skyBastard = m_InspectedBehaviors as BehaviorComSkyBastard;

        if ( null != skyBastard )
        {
            WorldManager.s_PlayerBody.m_InCutscene = false;
        }

        if (null == m_PlayerOriginalPlatform)
        {
            WorldManager.s_PlayerBody.TeleportBody(m_PlayerOriginalPosition, m_PlayerOriginalRotation, true, false);
        }
        else
        {
            // Converts with the platform's current transform and stores the world result back into
            // the same field.
            m_PlayerOriginalPosition = UtilityMethods.ConvertPositionFromLocalToWorld(m_PlayerOriginalPosition, m_PlayerOriginalPlatform.transform);
            WorldManager.s_PlayerBody.TeleportBody(m_PlayerOriginalPosition, m_PlayerOriginalRotation, true, false);
            WorldManager.s_PlayerBody.AttachToPlatform(m_PlayerOriginalPlatform);
        }

        {
            // Hands are re-enabled by object name from the equipped spray. LowResHand shows only
            // with AllyWaypoint, and Line04 shows with Trap or None. Any other renderer stays
            // hidden.
            int len = m_handsRenderers.Length;
            UnityEngine.SkinnedMeshRenderer skinnedRenderer;
            for (int i = 0; i < len; ++i)
            {
                skinnedRenderer = m_handsRenderers[i] as UnityEngine.SkinnedMeshRenderer;

                switch (skinnedRenderer.gameObject.name)
                {
                    case "LowResHand":
                        skinnedRenderer.enabled = (WorldManager.s_PlayerFunctionsScript.m_EquippedSpray == SpraySelection.AllyWaypoint);
                        break;

                    case "Line04":
                        skinnedRenderer.enabled = (WorldManager.s_PlayerFunctionsScript.m_EquippedSpray == SpraySelection.Trap)
                             || (WorldManager.s_PlayerFunctionsScript.m_EquippedSpray == SpraySelection.None);
                        break;
                }
            }
        }

        if (m_mindSpaceInstance.m_audioLoopInstance)
        {
            m_mindSpaceInstance.m_audioLoopInstance.Stop(true);
        }

        GlobalManagers managers = GlobalManagers.GetInstance();

        TMCFinalShippingGame gameState = managers.GetFinalShippingGame();

        if (gameState)
        {
            gameState.ToggleCurrentUI(true);
        }
        
        managers.m_VOManager.OnAudioManagerResume(true);
        // Time stays frozen if the global manager reports time stopped; otherwise the scale
        // returns to 1.
        UnityEngine.Time.timeScale = managers.IsTimeStopped() ? 0 : 1;

        managers.m_eventsManager.TriggerMindspaceExited();
        s_pausedByMindspace = false;
    }

    /// <summary>
    /// Does nothing in options. If a creature is already inspected, the player stays put and only
    /// the inventory is built. Otherwise a full entry is made, and audio plays and the visit is
    /// recorded only when the inventory is enabled.
    /// </summary>
    public static void EnterPlayerInventory()
    {
        if (!bInOptions)
        {
            bInspectingPlayerInventory = true;
            if (null == m_InspectedBehaviors)
            {
                UtilityMethods.LockPlayerCursorToMouseLook(true);

                UnityEngine.Screen.lockCursor = true;

                m_MindSpaceObject.SetActive(true);

                ResetMindPlayerPosition();
                MovePlayerToMindspace();

                if (WorldManager.s_playerInventory.m_playerInventoryEnabled)
                {
                    WorldManager.s_playerInventory.m_hasVisitedInventory = true;
                    PlayMindspaceAudio();
                }
            }

            BuildPlayerInventory();
        }
    }

    /// <summary>
    /// Opens only when neither inventory nor creature view is active, and always forces the healthy
    /// look.
    /// </summary>
    public static void EnterMindspaceEscapeMenu()
    {
        if (!bInspectingPlayerInventory && !bDisplayingBehaviors)
        {
            SetCorruptMindspace(false);
            ClearMindspaceText(true);
            UtilityMethods.LockPlayerCursorToMouseLook(true);

            UnityEngine.Screen.lockCursor = true;

            bInOptions = true;
            m_MindSpaceObject.SetActive(true);

            ResetMindPlayerPosition();
            MovePlayerToMindspace();
            WorldManager.s_playerInventory.m_hasVisitedMenu = true;

            DisplayEscapeMenu();
        }
    }

    public static void ExitOptions()
    {
        ExitOptions(string.Empty);
    }

    /// <summary>
    /// The player is returned before the scene is hidden and the text cleared. A non-empty message
    /// is then shown as a green popup for 5 seconds.
    /// </summary>
    public static void ExitOptions(string ExitMessage)
    {
        if (bInOptions)
        {
            UtilityMethods.LockPlayerCursorToMouseLook(true);

            UnityEngine.Screen.lockCursor = true;

            bInOptions = false;
            ReturnPlayerFromMindspace();
            m_MindSpaceObject.SetActive(false);
            ClearMindspaceText(true);

            if (ExitMessage.Length > 0)
            {
                GlobalManagers.GetInstance().m_screenManager.ShowPopUpHelp(ExitMessage, 5f, UnityEngine.Color.green, false);
            }
        }
    }

    /// <summary>
    /// With a creature view underneath, it rebuilds that view and stays in the mindspace; otherwise
    /// it leaves completely.
    /// </summary>
    public static void ExitPlayerInventory()
    {
        bInspectingPlayerInventory = false;

        if (bDisplayingBehaviors)
        {
            RefreshCreatureDisplay();
        }
        else
        {
            UtilityMethods.LockPlayerCursorToMouseLook(true);

            UnityEngine.Screen.lockCursor = true;
            ReturnPlayerFromMindspace();
            m_MindSpaceObject.SetActive(false);
            ClearMindspaceText(true);
        }
    }

    /// <summary>
    /// Empty messages are ignored.
    /// </summary>
    public static void NoteDataDiscovery(string msg)
    {
        if (msg.Length > 0)
        {
            GlobalManagers.GetInstance().m_screenManager.ShowAbilityPopup(msg, false, UnityEngine.Color.white);
        }
    }

    /// <summary>
    /// Moving the mark also zeroes the accumulated line offset.
    /// </summary>
    public static void SetRegistrationPos(UnityEngine.Vector3 newPos)
    {
        kMindspaceRegistration.position = newPos;
        fLineReturnOffset = 0f;
    }

    public static void SetRegistrationPos(UnityEngine.Vector3 newPos, UnityEngine.Quaternion newRot)
    {
        kMindspaceRegistration.position = newPos;
        kMindspaceRegistration.rotation = newRot;
        fLineReturnOffset = 0f;
    }

    /// <summary>
    /// Inventory and options leave through PlayerFunctions.ExitInventory and creature views through
    /// ExitCreature. ExitMindSpace is called directly only when no mode flag is set.
    /// </summary>
    public static void ExitMindspaceWithTransition()
    {
        if (bInspectingPlayerInventory || bInOptions)
        {
            WorldManager.s_PlayerFunctionsScript.ExitInventory();
        }
        else if (bDisplayingBehaviors)
        {
            WorldManager.s_PlayerFunctionsScript.ExitCreature();
        }
        else
        {
            ExitMindSpace();
        }
    }

    /// <summary>
    /// Leaves one mode per call, checking inventory first, then creature, then options. For a
    /// creature it returns the player, ends the inspection with the remembered remote flag, drops
    /// the references, and only then clears the tray and text.
    /// </summary>
    public static void ExitMindSpace()
    {
        if (bInspectingPlayerInventory)
        {
            ExitPlayerInventory();
        }
        else if (bDisplayingBehaviors)
        {
            bInspectingPlayerInventory = false;
            
            UtilityMethods.LockPlayerCursorToMouseLook(true);

            UnityEngine.Screen.lockCursor = true;

            s_waveformObject.SetActive(false);
            ReturnPlayerFromMindspace();

            m_InspectedBehaviors.OnEndInspection(m_behaviorComesFromRemoteTarget);
            m_InspectedBehaviors = null;
            m_InspectedBody = null;
            bDisplayingBehaviors = false;
            m_MindSpaceObject.SetActive(false);
            m_playerFunc.DoneInspecting();

            m_playerInput.AmInspecting = false;
            ClearPlayerTray();
            ClearMindspaceText(true);
        }
        else if (bInOptions)
        {
            ExitOptions();
        }
    }

    /// <summary>
    /// Moves every behavior from the inspected creature into the player inventory and redraws.
    /// Nothing happens when no creature is inspected.
    /// </summary>
    public static void RemoveAll()
    {
        if (null != m_InspectedBehaviors)
        {
            m_InspectedBehaviors.RemoveAllToPlayerInventory(m_playerInventory);
            RefreshCreatureDisplay();
        }
    }

    /// <summary>
    /// Takes the button's object out of the creature-text list, so the text pass of
    /// ClearMindspaceText does not destroy it. ReleaseButtonProtection adds it back only if it is
    /// absent.
    /// </summary>
    public static void ProtectButton(MC_GUIButton button)
    {
        if (m_mindSpaceInstance.m_mindSpaceCreatureText.Contains(button.gameObject))
        {
            m_mindSpaceInstance.m_mindSpaceCreatureText.Remove(button.gameObject);
        }
    }

    public static void ReleaseButtonProtection(MC_GUIButton button)
    {
        if (!m_mindSpaceInstance.m_mindSpaceCreatureText.Contains(button.gameObject))
        {
            m_mindSpaceInstance.m_mindSpaceCreatureText.Add(button.gameObject);

        }
    }

    /// <summary>
    /// Destroyed Unity objects compare equal to null, so those entries are skipped. Both the help
    /// queue and the current help text are dropped, and the mark is reset so the next layout starts
    /// at the original position.
    /// </summary>
    public static void ClearMindspaceText(bool clearButtonsToo)
    {
        s_gameObjectIterator = m_mindSpaceInstance.m_mindSpaceCreatureText.GetEnumerator();

        while ( s_gameObjectIterator.MoveNext() )
        {
            UnityEngine.GameObject InQuestion = s_gameObjectIterator.Current;
            if (null != InQuestion)
            {
                ReturnObjectToThePool(InQuestion);
            }
        }

        m_mindSpaceInstance.m_queuedHelpText.Clear();
        m_mindSpaceInstance.m_currentHelpText = null;
        m_mindSpaceInstance.m_mindSpaceCreatureText.Clear();

        if (clearButtonsToo)
        {
            s_mindSpaceBehaviorButtonsIterator = m_mindSpaceInstance.m_mindSpaceBehaviorButtons.GetEnumerator();

            while ( s_mindSpaceBehaviorButtonsIterator.MoveNext() )
            {
	            MC_GUIButton InQuestion = s_mindSpaceBehaviorButtonsIterator.Current;
                if (null != InQuestion)
	            {
                    ReturnObjectToThePool(InQuestion.gameObject);
	            }
            }
            
            m_mindSpaceInstance.m_mindSpaceBehaviorButtons.Clear();
        }
        RegistrationReset();
    }

    public static void ClearPlayerTray()
    {
        s_gameObjectIterator = m_mindSpaceInstance.m_mindspacePlayerTray.GetEnumerator();

        while ( s_gameObjectIterator.MoveNext() )
        {
            UnityEngine.GameObject InQuestion = s_gameObjectIterator.Current;
            if (null != InQuestion)
            {
                ReturnObjectToThePool(InQuestion);
            }
        }
        m_mindSpaceInstance.m_mindspacePlayerTray.Clear();
    }

    /// <summary>
    /// Requires an inspected creature. It rebuilds the text and stats without the 0.5 gap that
    /// EnterMindSpace inserts between them.
    /// </summary>
    public static void RefreshCreatureDisplay()
    {
        ClearMindspaceText(true);
        m_InspectedBehaviors.BuildMindspaceText(m_behaviorComesFromRemoteTarget);
        m_InspectedBehaviors.BuildMindspaceStats(m_behaviorComesFromRemoteTarget);
    }

    /// <summary>
    /// The edit hint names the left mouse button or the right trigger, according to the active
    /// input. LineReturn moves only the shared registration mark, so the Esc line lands lower only
    /// when location is that mark.
    /// </summary>
    public static MC_GUIButton_ExitMindSpace DisplayHelperText(UnityEngine.Transform location, out UnityEngine.GameObject editField, out UnityEngine.GameObject escField)
    {
        bool usingMouseAndKeyboard = TMCInputManager.IsUsingMouseAndKeyboard();
        if (usingMouseAndKeyboard)
        {
            string editFieldText = TMCStrings.LEFT_MOUSE_BUTTON + ": " + UtilityMethods.GetLocalizedString("EDIT_FIELD");
            editField = MC_GUIText.SpawnGUIText(editFieldText, location, s_DefaultGUITextColor, MindSpaceUIManager.kCreatureButtonSize, UnityEngine.TextAnchor.MiddleLeft, UnityEngine.TextAlignment.Left, 0f, MindFont, false);
        }
        else
        {
            string editFieldText = TMCStrings.RIGHT_TRIGGER + ": " + UtilityMethods.GetLocalizedString("EDIT_FIELD");
            editField = MC_GUIText.SpawnGUIText(editFieldText, location, s_DefaultGUITextColor, MindSpaceUIManager.kCreatureButtonSize, UnityEngine.TextAnchor.MiddleLeft, UnityEngine.TextAlignment.Left, 0f, MindFont, false);
        }

        MindSpaceUIManager.LineReturn(0.2f);
        escField = MC_GUIText.SpawnGUIText("Esc", location, s_DefaultGUITextColor, MindSpaceUIManager.kCreatureButtonSize, UnityEngine.TextAnchor.MiddleLeft, UnityEngine.TextAlignment.Left, 0f, MindFont, false);

        string exitTextValue = UtilityMethods.GetLocalizedString("EXIT");
        return MC_GUIButton_ExitMindSpace.SpawnExitMindSpaceButton(exitTextValue, location, MindSpaceUIManager.kCreatureButtonSize);
    }

    /// <summary>
    /// Places the free-text anchor just past the near clip plane, at half the screen width and 40%
    /// of the height from the bottom; 1920×1080 gives pixel (960, 432). The anchor is parented to
    /// the camera so it follows the camera.
    /// </summary>
    private static UnityEngine.Vector3 SetScreenCenterPos()
    {
        UnityEngine.Vector3 position = m_mindSpaceInstance.m_CurrentCam.ScreenToWorldPoint(new UnityEngine.Vector3(UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.4f, m_mindSpaceInstance.m_CurrentCam.nearClipPlane + 0.01f));
        kFreeTextTransform.transform.position = position;
        kFreeTextTransform.transform.rotation = m_mindSpaceInstance.m_CurrentCam.transform.rotation;
        kFreeTextTransform.transform.parent = m_mindSpaceInstance.m_CurrentCam.transform;
        return position;
    }

    /// <summary>
    /// The timed variant passes displayTime and ScaleIn; otherwise both are ignored. The text is
    /// then parented to the camera.
    /// </summary>
    private UnityEngine.GameObject ExecuteScreenHelpText(string HelpText, float displayTime, UnityEngine.Color color, float size, bool timeOut, bool ScaleIn)
    {
        SetScreenCenterPos();

        if (timeOut)
        {
            m_screenHelpText = MC_GUIText.SpawnGUIText(HelpText, kFreeTextTransform.transform, color, size, UnityEngine.TextAnchor.MiddleCenter, UnityEngine.TextAlignment.Center, displayTime, ScaleIn);

        }
        else
        {
            m_screenHelpText = MC_GUIText.SpawnGUIText(HelpText, kFreeTextTransform.transform, color, size, UnityEngine.TextAnchor.MiddleCenter, UnityEngine.TextAlignment.Center);
        }
        m_screenHelpText.transform.parent = m_CurrentCam.transform;

        return m_screenHelpText;
    }

    public static bool IsDisplayingModalText()
    {
        return m_mindSpaceInstance.m_ModalHelpText.Count > 0;
    }

    /// <summary>
    /// The flag stays set until ExitModalHelp, and IsPresentingModalDialog reads it.
    /// </summary>
    public static void DisplayModalText(string HelpText, TMCModalDialogueScreen.Purpose dialogPurpose, TMCModalDialogueScreen.DialogueFinishedDelegate dialogueFinishedDelegate)
    {
        GlobalManagers.GetInstance().m_screenManager.ShowModalDialogue(HelpText, dialogPurpose, dialogueFinishedDelegate);
        m_mindSpaceInstance.m_inModalDialog = true;
    }

    public static void ExitModalHelp()
    {
        m_mindSpaceInstance.m_inModalDialog = false;
    }

    /// <summary>
    /// New entries start hidden; ShowNextText reveals one only when it is at the head of the queue.
    /// </summary>
    public static void QueueHelpText(MC_GUIText helpText)
    {
        m_mindSpaceInstance.m_queuedHelpText.Add(helpText);
        helpText.renderer.enabled = false;
        m_mindSpaceInstance.ShowNextText();
    }


    /// <summary>
    /// When the head differs from the current text, it becomes current, is activated if needed and
    /// starts its timed display; when the head is already current, nothing happens. With an empty
    /// queue, every creature text object is reactivated.
    /// </summary>
    public void ShowNextText()
    {
        if ((m_queuedHelpText.Count > 0) && (m_queuedHelpText[0] != m_currentHelpText))
        {
            m_currentHelpText = m_queuedHelpText[0];
            MC_GUIText helpText = m_queuedHelpText[0];

            if (!m_currentHelpText.gameObject.activeSelf)
            {
                m_currentHelpText.gameObject.SetActive(true);
            }

            helpText.renderer.enabled = true;

            helpText.ShowTimedText();
        }
        else if (m_queuedHelpText.Count == 0)
        {
            s_gameObjectIterator = m_mindSpaceInstance.m_mindSpaceCreatureText.GetEnumerator();

            while (s_gameObjectIterator.MoveNext())
            {
                UnityEngine.GameObject helpText = s_gameObjectIterator.Current;
                if (null == helpText)
                {
                    continue;
                }

                helpText.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Applies the pose captured at awaken as the local position and rotation.
    /// </summary>
    private static void ResetMindPlayerPosition()
    {
        m_MindPlayerTransform.localPosition = m_MindPlayerPosition;
        m_MindPlayerTransform.localRotation = m_MindPlayerRotation;
    }

    /// <summary>
    /// Clearing the current text first makes ShowNextText display the new head. The text is removed
    /// from both lists but is not destroyed here.
    /// </summary>
    public static void DeQueueHelpText(MC_GUIText helpText)
    {
        m_mindSpaceInstance.m_currentHelpText = null;
        m_mindSpaceInstance.m_queuedHelpText.Remove(helpText);
        m_mindSpaceInstance.m_mindSpaceCreatureText.Remove(helpText.gameObject);
        m_mindSpaceInstance.ShowNextText();
    }

    /// <summary>
    /// Layout from the top: options button with this instance as listener, then save and load (only
    /// if manual saving is allowed, and load only if a valid save exists), then return to game. A
    /// finished game adds a button back to the dev desktop and no quit button. Otherwise a title
    /// button appears only without a final shipping game, followed by quit.
    /// </summary>
    public static void DisplayEscapeMenu()
    {
        ClearMindspaceText(true);

        LineReturn(0.5f);
        m_mindSpaceInstance.m_optionsButton = MC_GUIButton_Generic.SpawnGenericButton(m_mindSpaceInstance, TMCStrings.OPTIONS, string.Empty, kMindspaceRegistration, null, kStandardButtonSize, false);

        LineReturn(0.5f);

        SaveLoadManager saveLoadMan = GlobalManagers.GetInstance().m_SaveLoadManager;
       if ( saveLoadMan.IsManualSaveAllowed() )
        {
            MC_GUIButton_Save.SpawnSaveButton(TMCStrings.SAVE, kMindspaceRegistration);
            LineReturn(0.3f);
            
            bool isPreviousGame;
            bool isLoadingWorldPro;
            bool isLoadableGame = SaveLoadManager.DoesValidSaveFileExist(out isPreviousGame, out isLoadingWorldPro);

            if (isLoadableGame)
            {
                MC_GUIButton_Load.SpawnLoadButton(TMCStrings.LOAD, kMindspaceRegistration);
                LineReturn(0.3f);
            }
        }

        MC_GUIButton_ReturnToGame.SpawnReturnButton(TMCStrings.RETURN_TO_GAME, kMindspaceRegistration);

        LineReturn(0.4f);

        if (WorldManager.s_playerInventory.m_playerHasFinishedGame)
        {
            MC_GUIButton_TitleScreen.SpawnTitleButton(TMCStrings.RETURN_TO_DEV_DESKTOP, kMindspaceRegistration );
        }
        else
        {
            if (null == GlobalManagers.GetInstance().GetFinalShippingGame())
            {
                MC_GUIButton_TitleScreen.SpawnTitleButton(TMCStrings.RETURN_TO_TITLE, kMindspaceRegistration);
                MindSpaceUIManager.LineReturn(0.4f);
            }

            MC_GUIButton_Quit.SpawnQuitButton(TMCStrings.QUIT_TO_REAL_DESKTOP, kMindspaceRegistration);
        }
    }

    /// <summary>
    /// Does nothing in options. The trap intro runs while the inventory is still disabled and the
    /// player body is not a SkyBastard; otherwise the normal inventory is built.
    /// </summary>
    public static void BuildPlayerInventory()
    {
        
        if (!bInOptions)
        {
            bool needToShowTutorialIntro = (!m_playerInventory.m_playerInventoryEnabled) && !WorldManager.s_PlayerBody.IsSkyBastard();
            if ( needToShowTutorialIntro )
            {
                m_playerInventory.DoTrapIntro();
            }
            else
            { 
                m_playerInventory.DoMindspacePlayerInventory();
            }
        }
    }

    /// <summary>
    /// Same position as the mark, but turned 180° about world up, so it faces the opposite way.
    /// </summary>
    public static void SetWaveformPositionAndRotation(UnityEngine.Transform registrationTransform)
    {
        s_waveformObject.transform.position = registrationTransform.position;
        s_waveformObject.transform.rotation = UnityEngine.Quaternion.AngleAxis(180f, UnityEngine.Vector3.up) * registrationTransform.rotation;
    }

    /// <summary>
    /// Only the options button is handled; clicks on other generic buttons that use this listener
    /// do nothing.
    /// </summary>
    public void OnMindspaceGenericButtonClick(MC_GUIButton_Generic clickedButton)
    {
        if (clickedButton == m_optionsButton)
        {
            GlobalManagers.GetInstance().m_screenManager.ShowOptions();
        }
    }

    /// <summary>
    /// Fly-in and fly-out need no extra handling here.
    /// </summary>
    public void OnMindspaceGenericButtonFlyIn(MC_GUIButton_Generic requestingButton)
    {
    }

    public void OnMindspaceGenericButtonFlyOut(MC_GUIButton_Generic requestingButton)
    {
    }

    public bool OnMindspaceGenericButtonHighlightOn(MC_GUIButton_Generic requestingButton)
    {
        return  false; // wants standard behavior (if it's not mouse guarded, the default is to change it's color)
    }

    public bool OnMindspaceGenericButtonHighlightOff(MC_GUIButton_Generic requestingButton)
    {
        return false; // wants standard behavior (if it's not mouse guarded, the default is to change it's color)
    }

}
