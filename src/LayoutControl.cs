/*
 * Drives an in-game level editor in which the player chains tile prefabs into a path, then places
 * creatures, patrols, treasure, health, music triggers and story markers on it, paying for objects
 * from a life budget. Once loading finishes, palettes of inactive instances are built from the
 * user content palette. Interactive tools preview a palette entry and make a copy through
 * PlaceTile or PlaceObject, adding it to the matching placed list. UpdateLayoutControl is the
 * per-frame entry and dispatches on m_currentPlacementMode, which only SetPlacementMode assigns,
 * alongside requesting the matching shipping game state. Save and load store each placed list as
 * palette indices plus per-object data, and the class also runs the windowed camera views,
 * localized labels and layout file handling.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Implements SaveLoadComponentInterface: PreLoadComponent clears the layout, LoadComponent
/// rebuilds the placed lists from saved palette indices, and PostLoadComponent finishes the tile
/// path and picks the next mode.
/// </summary>
public class LayoutControl : MonoBehaviour, SaveLoadComponentInterface
{
    /// <summary>
    /// Seconds of input inhibition after placement actions and mode switches, and also the cooldown
    /// between palette cycles in PlaceObjects; 0.1 s is six frames at 60 fps.
    /// </summary>
    private const float kInputDelay = 0.1f;

    /// <summary>
    /// Inactive tile copies; position i holds the copy of m_LevelTilePrefabs[i], so m_paletteIndex
    /// doubles as the saved identifier. Entries flagged m_endCap stay in the list, but
    /// CheckCurrentTileForCollision always treats them as blocked, so UpdateTilePlacement never
    /// commits them.
    /// </summary>
    private List<LevelTile> m_LevelTilePalette = new List<LevelTile>();
    [Tooltip("LayoutControl builds its preview sources from this with predictable saveload friendly indexing")]
    public TMCUserContentPalette m_userContentPalette;
    
    /// <summary>
    /// Dead end tiles; this class only searches them by theme in GetDeadEnd.
    /// </summary>
    private List<LevelTile> m_deadEndPalette = new List<LevelTile>();

    /// <summary>
    /// Tiles placed so far, oldest first. The last entry is m_LastTile, and the count is capped by
    /// m_MaxTiles.
    /// </summary>
    private List<LevelTile> m_PlacedTiles = new List<LevelTile>();
    /// <summary>
    /// Struct enumerators kept in fields and reused by several methods. A method looping on one
    /// must not call another method that reassigns the same field before its own loop ends.
    /// </summary>
    private List<LevelTile>.Enumerator m_tileIterator;
    private List<LevelTile>.Enumerator m_endCapIterator;
    private List<LevelTile>.Enumerator m_tileLoadIterator;
    private List<LevelTile>.Enumerator m_tilePaletteIterator;

    /// <summary>
    /// Palette slot currently previewed. Starting at 1 against m_previousTileIndex 0 makes the
    /// first UpdateTilePlacement see a change and refresh the preview. ClearLayout restores the
    /// same pair, which assumes at least two tile palette entries.
    /// </summary>
    private int m_currentTileIndex = 1;
    private int m_previousTileIndex = 0;
    /// <summary>
    /// Index into m_LastTile.m_OutConnection chosen by GetOutConnection; CommitTile records it on
    /// the previous tile through SetConnectingIndex.
    /// </summary>
    private int m_CurrentOutConnectionIndex;
    /// <summary>
    /// Exit transform the next tile snaps to. m_previousOutConnection lets UpdateTilePlacement
    /// notice when the player looks toward a different exit and the tile must be re-previewed.
    /// </summary>
    private Transform m_CurrentOutConnection;
    private Transform m_previousOutConnection;
    /// <summary>
    /// Direction in which CheckCurrentTileForCollision skips blocked tiles. The last manual cycle
    /// sets it, so skipping continues the way the player was moving.
    /// </summary>
    private bool m_cycleUpwards = true;
    /// <summary>
    /// Most recently placed tile, or null before the first one; null means the next tile goes at
    /// m_StartTransform.
    /// </summary>
    private LevelTile m_LastTile;
    private ResolutionChangeSentinel m_resWatcher;

    /// <summary>
    /// Tile budget. Once m_PlacedTiles reaches it, UpdateTilePlacement seals the last tile and
    /// moves to LifeTally. The remaining count shown is m_MaxTiles minus placed tiles, e.g. 10 - 3
    /// = 7.
    /// </summary>
    [SerializeField]
    private int m_MaxTiles = 10;
    
    /// <summary>
    /// Consecutive frames whose previewed tile was blocked. Each such frame advances one slot, so
    /// reaching the palette size means every slot was tried in a row, and the dead end warning
    /// starts.
    /// </summary>
    private int m_numSuccessiveCollisionTileCheckFails;
    
    /// <summary>
    /// Each placeable kind has a palette of inactive templates and a placed list of live copies.
    /// The *PaletteIndex fields below select within each palette.
    /// </summary>
    private List<PlaceableLevelObject> m_LevelSpawnerPalette = new List<PlaceableLevelObject>();
    private List<PlaceableLevelObject> m_PlacedSpawners = new List<PlaceableLevelObject>(8);
    private List<PlaceableLevelObject> m_LevelTreasurePalette = new List<PlaceableLevelObject>();
    private List<PlaceableLevelObject> m_PlacedTreasures = new List<PlaceableLevelObject>(8);
    private List<PlaceableLevelObject> m_LevelHealthPalette = new List<PlaceableLevelObject>();
    private List<PlaceableLevelObject> m_PlacedHealth = new List<PlaceableLevelObject>(8);
    private List<PlaceableLevelObject> m_LevelMusicTriggerPalette = new List<PlaceableLevelObject>();
    private List<PlaceableLevelObject> m_PlacedMusicTriggers = new List<PlaceableLevelObject>(8);
    private List<PlaceableLevelObject> m_LevelStoryPalette = new List<PlaceableLevelObject>();
    private List<PlaceableLevelObject> m_PlacedStories = new List<PlaceableLevelObject>(8);
    /// <summary>
    /// Stories queued by QueuePlacedStoryForRemoval. OnPlacementModeEnd drains them after its own
    /// loop, because a List enumerator throws if its list changes mid-loop.
    /// </summary>
    private List<LevelStory> m_PlacedStoriesToRemove = new List<LevelStory>();
    /// <summary>
    /// Shared enumerator for all five placed object lists, under the same no-nesting rule as the
    /// tile enumerators.
    /// </summary>
    private List<PlaceableLevelObject>.Enumerator m_placeableObjectIterator;

    /// <summary>
    /// Selected slot per palette. Mode switches and ClearLayout leave these alone, so returning to
    /// a tool resumes on the same choice.
    /// </summary>
    private int m_spawnerPaletteIndex = 0;
    private int m_treasurePaletteIndex = 0;
    private int m_healthPaletteIndex = 0;
    private int m_musicTriggerPaletteIndex = 0;
    private int m_storyPaletteIndex = 0;
    private List<LevelStory>.Enumerator m_PlacedStoriesToRemoveIterator;

    [SerializeField]
    private Text m_tileWarning;
    
    [SerializeField]
    private Text m_lifeWarning;
    
    /// <summary>
    /// Placed object currently shown with a removal preview. PlaceObjects swaps it as the aim
    /// target changes; mode changes and button focus end its preview.
    /// </summary>
    private PlaceableLevelObject m_ObjecttoRemove;
    
    /// <summary>
    /// Where the first tile is previewed and where the start highlight is spawned.
    /// </summary>
    [SerializeField]
    private Transform m_StartTransform;
    
    /// <summary>
    /// Exit highlight instance, parented to the last tile so destroying the tiles removes it too;
    /// ClearLayout only drops the reference.
    /// </summary>
    private GameObject m_finishCap;
    /// <summary>
    /// Start highlight instance, created once by PlaceStartObject and left in place when the layout
    /// is cleared.
    /// </summary>
    private GameObject m_StartCap;

    /// <summary>
    /// Gate for RefreshControlsUI, set through SetControlsUIActive.
    /// </summary>
    [NonSerialized]
    private bool m_controlsUIActive;
    
    [SerializeField]
    private GameObject m_UIControls;
    
    [SerializeField]
    private GameObject m_UIControlsGamepad;
    
    [SerializeField]
    private Text m_UIControlHelpUp;
    
    [SerializeField]
    private Text m_UIControlHelpUpGamepad;
    
    [SerializeField]
    private Text m_UIControlHelpDown;
    
    [SerializeField]
    private Text m_UIControlHelpDownGamepad;
    
    [SerializeField]
    private Text m_UIControlHelpWalkFly;
    
    [SerializeField]
    private Text m_UIControlHelpWalkFlyGamepad;

    /// <summary>
    /// PlaceEndMarker moves this to the path's end, and FinalizeLevel makes it the hero brain's
    /// home.
    /// </summary>
    [SerializeField]
    private GameObject m_goal;
    
    [SerializeField]
    private GameObject m_Hero;
    
    /// <summary>
    /// Pose FinalizeLevel teleports the hero to.
    /// </summary>
    public Transform m_heroStart;

    [SerializeField]
    [Tooltip("Because we forcibly insert this into the player's scavenged ID list")]
    private GroupID m_demoHumanID;

    // Tools
    public GameObject m_BuilderCanvas;
    /// <summary>
    /// Name labels hidden in Awake and filled each frame by the music and creature tools.
    /// </summary>
    public Text m_musicNameText;
    public Text m_creatureNameText;
    [Tooltip("Tool Canvas")]
    public GameObject m_PlacementCanvas;
    public GameObject m_gameOverCanvas;
    public GameObject m_gameSuccessCanvas;
    public Text m_reviewScoreText;

    // Camera
    public Canvas m_playerWindow;
    /// <summary>
    /// m_playerCamera renders into m_cameraTexture, shown in m_playerWindow's RawImage. m_proCamera
    /// and m_proFaceCamera render into the textures shown on m_proScreen and m_proFaceScreen.
    /// </summary>
    public Camera m_playerCamera;
    public Camera m_windowCamera;
    public Camera m_proCamera;
    public Camera m_proFaceCamera;
    public RawImage m_proScreen;
    public RawImage m_proFaceScreen;
    public Canvas m_proFaceCanvas;
    public Canvas m_proFalseFaceCanvas;

    [SerializeField]
    private Text m_proViewMinMaxButtonLabel;
    
    /// <summary>
    /// Records which of MaximizeProView or MinimizeProView ran last, so ToggleProViewMinMax flips
    /// between them.
    /// </summary>
    [NonSerialized]
    private bool m_proViewMaximized;
    
    /// <summary>
    /// Render targets that are replaced on every view change; each old one is released before a new
    /// one is allocated.
    /// </summary>
    private RenderTexture m_cameraTexture;
    private RenderTexture m_proCameraTexture;
    private RenderTexture m_proFaceCameraTexture;

    // Pro Menu
    public GameObject m_ProUICanvas;

    [SerializeField]
    private Toggle m_creatureButton;
    
    [SerializeField]
    private Toggle m_patrolButton;
    
    [SerializeField]
    private Toggle m_treasureButton;
    
    [SerializeField]
    private Toggle m_healthButton;
    
    [SerializeField]
    private Toggle m_musicButton;
    
    [SerializeField]
    private Toggle m_storyButton;
    
    [SerializeField]
    private Button m_finalizeButton;
    
    [SerializeField]
    private Button m_saveButton;
    
    [SerializeField]
    private Button m_resetButton;
    
    [SerializeField]
    private Button m_openButton;
    
    [SerializeField]
    private Button m_homeButton;

    [SerializeField]
    private Text m_homeText;
    
    [SerializeField]
    private Text m_saveText;
    
    [SerializeField]
    private Text m_openText;
    
    [SerializeField]
    private Text m_newText;
    
    [SerializeField]
    private Text m_creatureText;
    
    [SerializeField]
    private Text m_patrolText;
    
    [SerializeField]
    private Text m_treasureText;
    
    [SerializeField]
    private Text m_healthText;
    
    [SerializeField]
    private Text m_musicText;
    
    [SerializeField]
    private Text m_storyText;
    
    [SerializeField]
    private Text m_finalizeText;
    
    [SerializeField]
    private Text m_lifeWarningText;
    
    [SerializeField]
    private Text m_toolsText;
    
    [SerializeField]
    private Text m_lifeText;
    
    [SerializeField]
    private Text m_navigationHelpText;
    
    [SerializeField]
    private Text m_levelBuildText;
    
    [SerializeField]
    private Text m_tilesRemainText;
    
    [SerializeField]
    private Text m_callText;
    
    [SerializeField]
    private Text m_answerText;
    
    [SerializeField]
    private Text m_editorText;
    
    [SerializeField]
    private Text m_newGameText;
    
    [SerializeField]
    private Text m_optionsText;
    
    [SerializeField]
    private Text m_inventoryText;
    
    [SerializeField]
    private Text m_streamText;
    
    [SerializeField]
    private Text m_logOutText;
    
    [SerializeField]
    private Text m_overworldText;
    
    [SerializeField]
    private Text m_leadDesignerText;
    
    [SerializeField]
    private Text m_artDirectorText;
    
    [SerializeField]
    private Text m_mobileText;
    
    [SerializeField]
    private Text m_uiLeadText;
    
    [SerializeField]
    private Text m_leadAnimatorText;
    
    [SerializeField]
    private Text m_levelDesignerText;
    
    [SerializeField]
    private Text m_userExperienceText;
    
    [SerializeField]
    private Text m_humanResourcesText;
    
    [SerializeField]
    private Text m_marketingText;
    
    [SerializeField]
    private Text m_leadTesterText;
    
    [SerializeField]
    private Text m_techDirectorText;
    
    [SerializeField]
    private Text m_systemsDesignText;
    
    /// <summary>
    /// Shows m_visibleLifePercent, the share of capacity still available, from 0 to 1.
    /// </summary>
    [SerializeField]
    private Slider m_availableLifeSlider;
    
    // This percent value is simulated separately from its gameplay truth
    private float m_visibleLifePercent;

    // Memory
    [NonSerialized]
    private int m_memoryCapacity = 1024;
    
    /// <summary>
    /// Life still unspent. LifeMalloc subtracts from it and refuses requests larger than it;
    /// LifeFree adds back but clamps to m_memoryCapacity, which defaults to 1024.
    /// </summary>
    [NonSerialized]
    private int m_availableMemory;
    
    /// <summary>
    /// Status line that shows the localized tooltip of the selected button during UI navigation.
    /// </summary>
    [SerializeField]
    private Text m_statusText;
    
    public Text m_tileCount;
    
    [SerializeField]
    private Canvas m_playerReduxReticle;
    
    [SerializeField]
    private Text m_reticleHelpTextPlace;
    
    [SerializeField]
    private Text m_reticleHelpTextPlaceGamePad;
    
    [SerializeField]
    private Text m_reticleHelpTextRemove;
    
    [SerializeField]
    private Text m_reticleHelpTextRemoveGamePad;
    
    [SerializeField]
    private Text m_reticleHelpTextChange;
    
    [SerializeField]
    private Text m_reticleHelpTextChangeGamePad;
    /// <summary>
    /// Current tool. SetPlacementMode tears down the old tool before storing the new value here.
    /// </summary>
    private PlacementMode m_currentPlacementMode;
    /// <summary>
    /// Last cursor state applied, so CheckFreeMouse only locks or frees the cursor when the wanted
    /// state changes.
    /// </summary>
    private bool m_mouseCursorShown;
    private TMCFinalShippingGame m_finalShippingGame;

    // Lazy return back home lerp
    [NonSerialized]
    private bool m_isGoingHome;
    
    /// <summary>
    /// Player pose captured in Start; DoHome and ClearLayout lerp the player back to it.
    /// </summary>
    private Vector3 m_homePosition;
    private Quaternion m_homeRotation;

    /// <summary>
    /// False until InitializePalettes finishes; UpdateLayoutControl does nothing before then,
    /// because its tools index into the palettes.
    /// </summary>
    private bool m_palettesInitialized;

    // Redux Arrow Waypoint stuff
    [SerializeField]
    private GameObject m_reduxWaypointPrefab;
    
    public LineRenderer m_reduxWaypointBeamPrefab;
    
    [NonSerialized]
    public IPool<GameObject> m_reduxWaypointPool;
    
    /// <summary>
    /// Patrol tool state: selected is the spawner being edited and highlighted is the one under the
    /// aim. Last selected survives mode switches, so entering Patrol reselects it; OnSpawnerRemove
    /// clears it when that spawner goes.
    /// </summary>
    [NonSerialized]
    private LevelSpawner m_selectedPatrolSpawner;
    
    [NonSerialized]
    private LevelSpawner m_highlightedPatrolSpawner;
    
    [NonSerialized]
    private LevelSpawner m_lastSelectedPatrolSpawner;

    /// <summary>
    /// Path found by CheckForLayoutFile, which OnLoadLayoutConfirmed passes to LoadLayout once the
    /// player agrees.
    /// </summary>
    [NonSerialized]
    public string m_layoutFileToLoad;

    [NonSerialized]
    public string m_layoutGameTitle = "The Magic Circle";
    
    [NonSerialized]
    public string m_layoutPersonaName = string.Empty;
    
    [NonSerialized]
    public string m_layoutUserProfileID = string.Empty;

    [Tooltip("Modal dialog for placing story text")]
    public TMCModalTextInputScreen m_placeStoryScreen = new TMCModalTextInputScreen();
    [Tooltip("Modal dialog for naming a layout")]
    public TMCModalTextInputScreen m_nameLayoutScreen = new TMCModalTextInputScreen();

    /// <summary>
    /// Cooldown for palette cycling in PlaceObjects. It counts down every update, even while the
    /// world is paused, and cycling is allowed once it drops below zero.
    /// </summary>
    [NonSerialized]
    private float m_cycleInputDelay = kInputDelay;

    /// <summary>
    /// Runs before Start. Builds the waypoint pool, hides the name labels and both tool canvases,
    /// and attaches a TMCButtonUISupplement with a tooltip key to each tool button;
    /// CheckForButtonNavigation reads the localized tooltip from whichever button is selected.
    /// </summary>
    void Awake()
    {
        m_palettesInitialized = false;
        m_resWatcher = GetComponent<ResolutionChangeSentinel>();
        m_selectedPatrolSpawner = null;
        m_highlightedPatrolSpawner = null;
        m_reduxWaypointPool = new GameObjectPool(m_reduxWaypointPrefab, 10, null);

        m_musicNameText.enabled = false;
        m_creatureNameText.enabled = false;
        m_controlsUIActive = false;

        // if saveload for title screen etc. is crashing on ios again, the easy fix is setting these
        // back to on by default... but for now I'm erring on a potentially cooler gameplay feature
        m_PlacementCanvas.SetActive(false);
        m_BuilderCanvas.SetActive(false);

        TMCButtonUISupplement subComponent = UtilityMethods.EnsureComponent<TMCButtonUISupplement>(m_creatureButton.gameObject);
        subComponent.SetTooltipLocTag("REDUX_TOOLTIP_CREATURE");
        
        subComponent = UtilityMethods.EnsureComponent<TMCButtonUISupplement>(m_patrolButton.gameObject);
        subComponent.SetTooltipLocTag("REDUX_TOOLTIP_PATROL");
        
        subComponent = UtilityMethods.EnsureComponent<TMCButtonUISupplement>(m_treasureButton.gameObject);
        subComponent.SetTooltipLocTag("REDUX_TOOLTIP_TREASURE");
        
        subComponent = UtilityMethods.EnsureComponent<TMCButtonUISupplement>(m_healthButton.gameObject);
        subComponent.SetTooltipLocTag("REDUX_TOOLTIP_HEALTH");
        
        subComponent = UtilityMethods.EnsureComponent<TMCButtonUISupplement>(m_musicButton.gameObject);
        subComponent.SetTooltipLocTag("REDUX_TOOLTIP_MUSIC");
        
        subComponent = UtilityMethods.EnsureComponent<TMCButtonUISupplement>(m_storyButton.gameObject);
        subComponent.SetTooltipLocTag("REDUX_TOOLTIP_STORY");
        
        subComponent = UtilityMethods.EnsureComponent<TMCButtonUISupplement>(m_finalizeButton.gameObject);
        subComponent.SetTooltipLocTag("REDUX_TOOLTIP_FINALIZE");
        
        subComponent = UtilityMethods.EnsureComponent<TMCButtonUISupplement>(m_saveButton.gameObject);
        subComponent.SetTooltipLocTag("REDUX_TOOLTIP_SAVE");
        
        subComponent = UtilityMethods.EnsureComponent<TMCButtonUISupplement>(m_resetButton.gameObject);
        subComponent.SetTooltipLocTag("REDUX_TOOLTIP_NEW");
        
        subComponent = UtilityMethods.EnsureComponent<TMCButtonUISupplement>(m_openButton.gameObject);
        subComponent.SetTooltipLocTag("REDUX_TOOLTIP_OPEN");
        
        subComponent = UtilityMethods.EnsureComponent<TMCButtonUISupplement>(m_homeButton.gameObject);
        subComponent.SetTooltipLocTag("REDUX_TOOLTIP_HOME");
    }

    /// <summary>
    /// Caches the shipping game, records the player's pose as the home target, sets up the two
    /// modal text screens, and registers for mindspace, post-load and localization events. Palettes
    /// are built later, from the post-load event.
    /// </summary>
    void Start()
    {
        GlobalManagers globalManagers = GlobalManagers.GetInstance();
        m_finalShippingGame = globalManagers.GetFinalShippingGame();
        m_statusText.text = string.Empty;
        m_homePosition = WorldManager.s_PlayerObject.transform.position;
        m_homeRotation = WorldManager.s_PlayerObject.transform.rotation;

        TMCScreenManager screenManager = globalManagers.m_screenManager;
        m_nameLayoutScreen.InitScreen(screenManager);
        m_placeStoryScreen.InitScreen(screenManager);
        SetLocalizedText();

        globalManagers.m_eventsManager.RegisterDelegateMindspaceNotification(OnMindspaceNotification);
        globalManagers.m_eventsManager.RegisterDelegatePostLoadEvents(OnPostLoad);
        globalManagers.m_eventsManager.RegisterDelegateLocalizationChanged(SetLocalizedText);
    }

    /// <summary>
    /// Localization callback; only the default layout title is refreshed here.
    /// </summary>
    void SetLocalizedText()
    {
        m_layoutGameTitle = UtilityMethods.GetLocalizedString("GameTitle");
    }

    /// <summary>
    /// Builds the palettes only once everything reports fully loaded, since InitializePalettes
    /// reads the user content palette and the player inventory.
    /// </summary>
    private void OnPostLoad(TMCPostLoadEvent notedEvent)
    {
        switch (notedEvent)
        {
        case TMCPostLoadEvent.EverythingFullyLoaded:
            {
                InitializePalettes();
            }
            break;
        }
    }

    /// <summary>
    /// For each content category, instantiates one inactive copy of every prefab under this
    /// transform and stamps it with its array position as m_paletteIndex. Placed lists are cleared
    /// without destroying their objects. m_palettesInitialized is set last, which unblocks
    /// UpdateLayoutControl.
    /// </summary>
    private void InitializePalettes()
    {
        // prepare tiles
        {
            GameObject tilePrefab = null;
            {
                int numTiles = m_userContentPalette.m_LevelTilePrefabs.Length;
                m_LevelTilePalette.Clear();
                m_PlacedTiles.Clear();
                LevelTile tileScript;
                for (int i = 0; i < numTiles; ++i)
                {
                    tilePrefab = Instantiate(m_userContentPalette.m_LevelTilePrefabs[i].gameObject) as GameObject;
                    tilePrefab.transform.SetParent(transform);
                    // Palette copies stay inactive; previews and PlaceTile or PlaceObject work
                    // from them.
                    tilePrefab.SetActive(false);
                    tileScript = tilePrefab.GetComponent<LevelTile>();
                    // SaveComponent writes this index, and LoadComponent maps it back through this
                    // same list; e.g. a saved 2 reloads a copy of m_LevelTilePrefabs[2].
                    tileScript.m_paletteIndex = i;
                    m_LevelTilePalette.Add(tileScript);
                }
            }

            // Prepare deadends
            {
                int numTiles = m_userContentPalette.m_LevelDeadEndPrefabs.Length;
                m_deadEndPalette.Clear();
                for (int i = 0; i < numTiles; ++i)
                {
                    tilePrefab = Instantiate(m_userContentPalette.m_LevelDeadEndPrefabs[i].gameObject) as GameObject;
                    tilePrefab.transform.SetParent(transform);
                    tilePrefab.SetActive(false);
                    LevelTile tileScript = tilePrefab.GetComponent<LevelTile>();
                    tileScript.m_paletteIndex = i;
                    m_deadEndPalette.Add(tileScript);
                }
            }
        }

        // prepare creatures
        {
            GameObject spawnerPrefab = null;
            int numSpawners = m_userContentPalette.m_LevelSpawnerPrefabs.Length;
            m_LevelSpawnerPalette.Clear();
            m_PlacedSpawners.Clear();
            LevelSpawner spawner;
            LevelSpawner prefab;

            // Scavenge the creature I'm about to use already, because we need it before the player gets any cutscenes
            BehaviorInventoryPlayer playerInventory = WorldManager.s_playerInventory;
            // Done before the palette loop. The spawner palette cycling in ChooseNextPaletteIndex
            // and ChoosePreviousPaletteIndex only stops on creatures the player has scavenged.
            playerInventory.EnsureScavengedID(m_demoHumanID);

            for (int i = 0; i < numSpawners; ++i)
            {
                prefab = m_userContentPalette.m_LevelSpawnerPrefabs[i];
                spawnerPrefab = Instantiate(prefab.gameObject) as GameObject;
                spawnerPrefab.transform.SetParent(transform);
                spawnerPrefab.SetActive(false);
                spawner = spawnerPrefab.GetComponent<LevelSpawner>();
                spawner.PrepareForUsage(true);
                spawner.m_paletteIndex = i;
                m_LevelSpawnerPalette.Add(spawner);
            }
        }

        // prepare treasure
        {
            GameObject treasurePrefab = null;
            int numTreasure = m_userContentPalette.m_LevelTreasurePrefabs.Length;
            m_LevelTreasurePalette.Clear();
            m_PlacedTreasures.Clear();
            LevelTreasure treasureScript;
            for (int i = 0; i < numTreasure; ++i)
            {
                treasurePrefab = Instantiate(m_userContentPalette.m_LevelTreasurePrefabs[i].gameObject) as GameObject;
                treasurePrefab.transform.SetParent(transform);
                treasurePrefab.SetActive(false);
                treasureScript = treasurePrefab.GetComponent<LevelTreasure>();
                treasureScript.m_paletteIndex = i;
                m_LevelTreasurePalette.Add(treasureScript);
            }
        }

        // prepare health
        {
            GameObject healthPrefab = null;
            int numHealth = m_userContentPalette.m_LevelHealthPrefabs.Length;
            m_LevelHealthPalette.Clear();
            m_PlacedHealth.Clear();
            LevelHealth healthScript;
            for (int i = 0; i < numHealth; ++i)
            {
                healthPrefab = Instantiate(m_userContentPalette.m_LevelHealthPrefabs[i].gameObject) as GameObject;
                healthPrefab.transform.SetParent(transform);
                healthPrefab.SetActive(false);
                healthScript = healthPrefab.GetComponent<LevelHealth>();
                healthScript.m_paletteIndex = i;
                m_LevelHealthPalette.Add(healthScript);
            }
        }

        // prepare music
        {
            GameObject musicPrefab = null;
            int numMusic = m_userContentPalette.m_LevelMusicTriggerPrefabs.Length;
            m_LevelMusicTriggerPalette.Clear();
            m_PlacedMusicTriggers.Clear();
            LevelMusicTrigger musicScript;
            for (int i = 0; i < numMusic; ++i)
            {
                musicPrefab = Instantiate(m_userContentPalette.m_LevelMusicTriggerPrefabs[i].gameObject) as GameObject;
                musicPrefab.transform.SetParent(transform);
                musicPrefab.SetActive(false);
                musicScript = musicPrefab.GetComponent<LevelMusicTrigger>();
                musicScript.m_paletteIndex = i;
                m_LevelMusicTriggerPalette.Add(musicScript);
            }
        }

        // prepare story
        {
            GameObject storyPrefab = null;
            int numStory = m_userContentPalette.m_LevelStoryPrefabs.Length;
            m_LevelStoryPalette.Clear();
            m_PlacedStories.Clear();
            LevelStory storyScript;
            for (int i = 0; i < numStory; ++i)
            {
                storyPrefab = Instantiate(m_userContentPalette.m_LevelStoryPrefabs[i].gameObject) as GameObject;
                storyPrefab.transform.SetParent(transform);
                storyPrefab.SetActive(false);
                storyScript = storyPrefab.GetComponent<LevelStory>();
                storyScript.m_paletteIndex = i;
                m_LevelStoryPalette.Add(storyScript);
            }
        }

        m_palettesInitialized = true;
    }

    /// <summary>
    /// Unregisters only the mindspace delegate, and returns early while GlobalManagers reports
    /// shutdown so the events manager is not called then.
    /// </summary>
    void OnDisable()
    {
        if(GlobalManagers.AreShuttingDown())
        {
            return;
        }

        GlobalManagers.GetInstance().m_eventsManager.UnregisterDelegateMindspaceNotification(OnMindspaceNotification);
    }

    /// <summary>
    /// Shows or hides the whole reticle object. OnMindspaceNotification and UpdateLayoutControl
    /// only toggle its Canvas component inside that.
    /// </summary>
    public void ActivatePlayerReduxReticle(bool wantActive)
    {
        m_playerReduxReticle.gameObject.SetActive(wantActive);
    }

    /// <summary>
    /// Locks or unlocks all eleven tool and file buttons together.
    /// </summary>
    public void ActivatePaletteButtons(bool wantActive)
    {
        m_creatureButton.interactable = wantActive;
        m_patrolButton.interactable = wantActive;
        m_treasureButton.interactable = wantActive;
        m_healthButton.interactable = wantActive;
        m_musicButton.interactable = wantActive;
        m_storyButton.interactable = wantActive;
        m_finalizeButton.interactable = wantActive;
        m_openButton.interactable = wantActive;
        m_resetButton.interactable = wantActive;
        m_homeButton.interactable = wantActive;
        m_saveButton.interactable = wantActive;
    }

    /// <summary>
    /// Hides the reticle canvas on entering mindspace and shows it on leaving.
    /// </summary>
    void OnMindspaceNotification(bool entering)
    {
        m_playerReduxReticle.enabled = !entering;
    }

    /// <summary>
    /// The cursor should be free in None mode whenever the shipping game is not in progress, and in
    /// any mode while the free mouse input is held. Only a change is applied: it locks or unlocks
    /// mouse look and sets the player body's cutscene flag to match.
    /// </summary>
    private void CheckFreeMouse()
    {
        bool checkFreeMouseNow = false;
        switch (m_currentPlacementMode)
        {
        case PlacementMode.None:
            // the main menu needs a free mouse even before Start of the shipping game.
            // cant override the free mouse in some other way because lock/free mouse is a global action in this game.
            checkFreeMouseNow = !m_finalShippingGame.IsGameInProgress();
            break;
        }

        bool newMouseCursorShown = checkFreeMouseNow || TMCInputManager.IsAttemptingFreeMouse();
        if (newMouseCursorShown != m_mouseCursorShown)
        {
            UtilityMethods.LockPlayerCursorToMouseLook(!newMouseCursorShown);
            WorldManager.s_PlayerBody.m_InCutscene = newMouseCursorShown;

            m_mouseCursorShown = newMouseCursorShown;
        }
    }

    /// <summary>
    /// Per-frame entry, given the frame's delta. The reticle and cycle cooldown update even while
    /// the world is paused; cursor, controls help, the Home key, the return-home lerp and the tools
    /// all wait for unpause. While returning home it inhibits input and returns early, so no tool
    /// runs until the player arrives.
    /// </summary>
    public void UpdateLayoutControl(float deltaSeconds)
    {
        if(!m_palettesInitialized)
        {
            return;
        }

        // The Canvas component is only touched while the reticle object is active, and never
        // inside mindspace, where OnMindspaceNotification controls it.
        if(m_playerReduxReticle.gameObject.activeSelf)
        {
            // don't want to program the currently active reticle's transitions super confusingly.
            // whenever something is on top, it controls the reticle's visibility.  When nothing is on top, input is allowed and therefore so is reticle reappearance.
            bool notUsed;
            bool insideMindspace = MindSpaceUIManager.IsInsideMindSpace(out notUsed);
            if(!insideMindspace)
            {
                m_playerReduxReticle.enabled = !TMCInputManager.IsLookAndMovementInhibited();
            }
        }

        m_cycleInputDelay -= deltaSeconds;

        if (WorldManager.s_isWorldSimulationPaused)
        {
            return;
        }

        CheckFreeMouse();
        RefreshControlsUI();

        if (Input.GetKeyDown(KeyCode.Home))
        {
            DoHome();
        }
        
        if (m_isGoingHome)
        {
            Transform playerTransform = WorldManager.s_PlayerBody.transform;
            // Fraction of the remaining gap closed this frame: at 60 fps, 3 * 1/60 = 0.05, so 5%.
            // Clamped to at least 1% on very short frames and at most 100% on frames of a third of
            // a second or longer.
            float lerpT = Mathf.Clamp(3.0f * deltaSeconds, 0.01f, 1f);
            playerTransform.position = Vector3.Lerp(playerTransform.position, m_homePosition, lerpT);
            playerTransform.rotation = Quaternion.Lerp(playerTransform.rotation, m_homeRotation, lerpT);
            // Ends once both position and rotation are within a tolerance of 1 under
            // Extensions.AlmostEquals.
            if (Extensions.AlmostEquals(playerTransform.position, m_homePosition, 1f) && Extensions.AlmostEquals(playerTransform.rotation, m_homeRotation, 1f))
            {
                m_isGoingHome = false;
            }
            else
            {
                TMCInputManager.InhibitInput(kInputDelay, false);
                return;
            }
        }

        if (m_currentPlacementMode == PlacementMode.None)
        {
            return;
        }

        // The tile tool runs even with the placement canvas hidden; the other tools run only while
        // that canvas is active.
        if (m_currentPlacementMode == PlacementMode.Tiles)
        {
            UpdateTilePlacement();
        }
        else if (m_PlacementCanvas.activeSelf)
        {
            UpdateVisibleLife(deltaSeconds);

            // A free cursor means the player is on the buttons, so aim previews are torn down;
            // otherwise the viewport tools run. Keyboard and pad navigation are checked in both
            // cases, with the creature button as the default.
            if (m_mouseCursorShown)
            {
                UpdateWhileButtonFocused();
                CheckForButtonNavigation(m_creatureButton);
            }
            else
            {
                UpdateWhileViewportFocused();
                CheckForButtonNavigation(m_creatureButton);
            }
        }
    }

    /// <summary>
    /// Clears every aim-driven state each frame the cursor is free: the removal preview, the patrol
    /// highlight and selection, and the current tool's palette preview. m_lastSelectedPatrolSpawner
    /// is kept, so Patrol can still reselect it.
    /// </summary>
    void UpdateWhileButtonFocused()
    {
        if (m_ObjecttoRemove)
        {
            m_ObjecttoRemove.EndPreviewRemoveObject();
            m_ObjecttoRemove = null;
        }

        if (m_highlightedPatrolSpawner)
        {
            m_highlightedPatrolSpawner.EndPatrolHighlightMode();
            m_highlightedPatrolSpawner = null;
        }

        if (m_selectedPatrolSpawner)
        {
            m_selectedPatrolSpawner.EndPatrolSelectedMode();
            m_selectedPatrolSpawner = null;
        }

        // There is more than one way to end placement mode, so it's below with the tool disable code.
        switch (m_currentPlacementMode)
        {
        case PlacementMode.Creatures:
            m_LevelSpawnerPalette[m_spawnerPaletteIndex].EndPreviewObject();
            break;
        case PlacementMode.Patrol:
            break;
        case PlacementMode.Treasure:
            m_LevelTreasurePalette[m_treasurePaletteIndex].EndPreviewObject();
            break;
        case PlacementMode.Health:
            m_LevelHealthPalette[m_healthPaletteIndex].EndPreviewObject();
            break;
        case PlacementMode.Music:
            m_LevelMusicTriggerPalette[m_musicTriggerPaletteIndex].EndPreviewObject();
            break;
        case PlacementMode.Story:
            m_LevelStoryPalette[m_storyPaletteIndex].EndPreviewObject();
            break;
        }
    }

    /// <summary>
    /// Runs the active tool against what the camera aims at. Creature, treasure, health, music and
    /// story go through PlaceObjects with their own palette, placed list and index. Patrol
    /// highlights and selects spawners instead, and LifeTally has no viewport behavior.
    /// </summary>
    void UpdateWhileViewportFocused()
    {
        switch (m_currentPlacementMode)
        {
        case PlacementMode.Creatures:
            // The creature label shows the aimed placed creature's display name if there is one,
            // otherwise the selected palette spawner's name.
            LevelSpawner newTarget = GetBestSpawnerTarget(m_PlacedSpawners);
            string removeName = string.Empty;
            string changeName = ((m_LevelSpawnerPalette[m_spawnerPaletteIndex] as LevelSpawner)).GetSpawnerName();
            if (newTarget)
            {
                removeName = newTarget.m_creatureInstanceBody.GetDisplayName();
                m_creatureNameText.text = removeName;
            }
            else
            {
                m_creatureNameText.text = changeName;
            }

            // PlaceObjects takes change, remove and place names in that order. For creatures the
            // change label is the generic creature string and the place label is the palette
            // spawner's name.
            PlaceObjects(m_LevelSpawnerPalette, m_PlacedSpawners, ref m_spawnerPaletteIndex, newTarget, TMCStrings.REDUX_CREATURE, removeName, changeName);
            break;
        case PlacementMode.Patrol:
            LevelSpawner newPatrolTarget = GetBestSpawnerTarget(m_PlacedSpawners);
            // The highlight follows the aim: the old highlight ends only when the aim moves to a
            // different spawner, and it is dropped when nothing is aimed at.
            // BeginPatrolHighlightMode is called every frame the target holds.
            if (newPatrolTarget)
            {
                if(m_highlightedPatrolSpawner && m_highlightedPatrolSpawner != newPatrolTarget)
                {
                    m_highlightedPatrolSpawner.EndPatrolHighlightMode();
                }
                m_highlightedPatrolSpawner = newPatrolTarget;
                newPatrolTarget.BeginPatrolHighlightMode();
            }
            else if(m_highlightedPatrolSpawner)
            {
                m_highlightedPatrolSpawner.EndPatrolHighlightMode();
                m_highlightedPatrolSpawner = null;
            }

            // Placement input on a different spawner moves the selection there and remembers it.
            // Otherwise the selected spawner updates its patrol preview against the current aim,
            // which may be null.
            if (newPatrolTarget && m_selectedPatrolSpawner != newPatrolTarget && TMCInputManager.IsAttemptingTilePlacement())
            {
                if (m_selectedPatrolSpawner)
                {
                    m_selectedPatrolSpawner.EndPatrolSelectedMode();
                }

                newPatrolTarget.BeginPatrolSelectedMode();
                m_selectedPatrolSpawner = newPatrolTarget;
                m_lastSelectedPatrolSpawner = newPatrolTarget;
            }
            else if (m_selectedPatrolSpawner)
            {
                m_selectedPatrolSpawner.UpdatePatrolPreviewMode(newPatrolTarget);
            }
            break;
        case PlacementMode.Treasure:
            PlaceObjects(m_LevelTreasurePalette, m_PlacedTreasures, ref m_treasurePaletteIndex, GetBestGenericTarget(m_PlacedTreasures), string.Empty, TMCStrings.REDUX_TREASURE, TMCStrings.REDUX_TREASURE);
            break;
        case PlacementMode.Health:
            PlaceObjects(m_LevelHealthPalette, m_PlacedHealth, ref m_healthPaletteIndex, GetBestGenericTarget(m_PlacedHealth), string.Empty, TMCStrings.REDUX_POTION, TMCStrings.REDUX_POTION);
            break;
        case PlacementMode.Music:
            {
                // The music label always shows the palette song; the remove label shows the aimed
                // placed trigger's song, or is empty. PlaySong is called on the palette trigger
                // every frame this tool runs.
                LevelMusicTrigger palettetrigger = (m_LevelMusicTriggerPalette[m_musicTriggerPaletteIndex] as LevelMusicTrigger);
                string getLn = palettetrigger.GetLocalizedSongTitle();
                m_musicNameText.text = getLn;
            
                LevelMusicTrigger placedtrigger = (GetBestGenericTarget(m_PlacedMusicTriggers) as LevelMusicTrigger);
                string RemoveLn = placedtrigger ? placedtrigger.GetLocalizedSongTitle() : string.Empty;
            
                PlaceObjects(m_LevelMusicTriggerPalette, m_PlacedMusicTriggers, ref m_musicTriggerPaletteIndex, placedtrigger, TMCStrings.REDUX_MUSIC, RemoveLn, getLn);
                palettetrigger.PlaySong();
            }
            break;
        case PlacementMode.Story:
            PlaceObjects(m_LevelStoryPalette, m_PlacedStories, ref m_storyPaletteIndex, GetBestGenericTarget(m_PlacedStories), string.Empty, TMCStrings.REDUX_STORY, TMCStrings.REDUX_STORY);
            break;
        case PlacementMode.LifeTally:
            break;
        }
    }

    /// <summary>
    /// While button input isn't inhibited, keys 1 to 6 switch tools by turning on and selecting the
    /// matching toggle. While the free mouse input is held, F, N, O and S finalize, start new, open
    /// and save. Otherwise navigation input drives the UI, and when that call returns false the
    /// status line shows the selected object's tooltip, or nothing.
    /// </summary>
    void CheckForButtonNavigation(Selectable defaultNavigatedButton)
    {
        if (TMCInputManager.IsButtonInputInhibited(null))
        {
            return;
        }

        // Setting isOn to true raises the toggle's value-changed event only if the toggle was off.
        if(Input.GetKeyDown(KeyCode.Alpha1))
        {
            m_creatureButton.isOn = true;
            m_creatureButton.Select();
            return;
        }
        if(Input.GetKeyDown(KeyCode.Alpha2))
        {
            m_patrolButton.isOn = true;
            m_patrolButton.Select();
            return;
        }
        if(Input.GetKeyDown(KeyCode.Alpha3))
        {
            m_treasureButton.isOn = true;
            m_treasureButton.Select();
            return;
        }
        if(Input.GetKeyDown(KeyCode.Alpha4))
        {
            m_healthButton.isOn = true;
            m_healthButton.Select();
            return;
        }
        if(Input.GetKeyDown(KeyCode.Alpha5))
        {
            m_musicButton.isOn = true;
            m_musicButton.Select();
            return;
        }
        if(Input.GetKeyDown(KeyCode.Alpha6))
        {
            m_storyButton.isOn = true;
            m_storyButton.Select();
            return;
        }
        if (TMCInputManager.IsAttemptingFreeMouse())
        {
            if(Input.GetKeyDown(KeyCode.F))
            {
                FinalizeLevel();
                return;
            }
            if(Input.GetKeyDown(KeyCode.N))
            {
                DoNewLayout();
                return;
            }
            if(Input.GetKeyDown(KeyCode.O))
            {
                DoOpenLayout();
                return;
            }
            if(Input.GetKeyDown(KeyCode.S))
            {
                DoSaveLayout();
                return;
            }
        }

        if(!TMCInputManager.UpdateNavigationInputForUI(defaultNavigatedButton, null))
        {
            string tooltipLocTag = string.Empty;
            GameObject currentSelectedObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            if(currentSelectedObject)
            {
                TMCButtonUISupplement subComponent = currentSelectedObject.GetComponent<TMCButtonUISupplement>();
                if(subComponent)
                {
                    tooltipLocTag = subComponent.GetLocalizedTooltip();
                }
            }
            m_statusText.text = tooltipLocTag;
        }
    }

    /// <summary>
    /// Refreshes the tools panel labels from their localization keys.
    /// </summary>
    public void UpdateToolsLocalization()
    {
        m_homeText.text = UtilityMethods.GetLocalizedString("TOOLS_HOME");
        m_saveText.text = UtilityMethods.GetLocalizedString("TOOLS_SAVE");
        m_openText.text = UtilityMethods.GetLocalizedString("TOOLS_OPEN");
        m_newText.text = UtilityMethods.GetLocalizedString("TOOLS_NEW");
        m_toolsText.text = UtilityMethods.GetLocalizedString("TOOLS_TOOLS");
        m_creatureText.text = UtilityMethods.GetLocalizedString("TOOLS_CREATURE");
        m_patrolText.text = UtilityMethods.GetLocalizedString("TOOLS_PATROL");
        m_treasureText.text = UtilityMethods.GetLocalizedString("TOOLS_TREASURE");
        m_healthText.text = UtilityMethods.GetLocalizedString("TOOLS_HEALTH");
        m_musicText.text = UtilityMethods.GetLocalizedString("TOOLS_MUSIC");
        m_storyText.text = UtilityMethods.GetLocalizedString("TOOLS_STORY");
        m_finalizeText.text = UtilityMethods.GetLocalizedString("TOOLS_FINALIZE");
        m_navigationHelpText.text = UtilityMethods.GetLocalizedString("TOOLS_NAV");
        m_lifeText.text = UtilityMethods.GetLocalizedString("TOOLS_LIFE");
    }

    /// <summary>
    /// Refreshes the warning and tile-building labels.
    /// </summary>
    public void UpdateBuildLocalization()
    {
        m_lifeWarningText.text = UtilityMethods.GetLocalizedString("REDUX_LIFEWARNING");
        m_tileWarning.text = UtilityMethods.GetLocalizedString("REDUX_TILEWARNING");
        m_levelBuildText.text = UtilityMethods.GetLocalizedString("REDUX_LEVEL_BUILDING");
        m_tilesRemainText.text = UtilityMethods.GetLocalizedString("REDUX_TILES_REMAIN");
    }

    /// <summary>
    /// Refreshes the desktop screen labels, one localization key per field.
    /// </summary>
    public void UpdateDesktopLocalization()
    {
        m_answerText.text = UtilityMethods.GetLocalizedString("ANSWER");
        m_callText.text = UtilityMethods.GetLocalizedString("INCOMING_CALL");
        m_editorText.text = UtilityMethods.GetLocalizedString("DESKTOP_EDITOR");
        m_newGameText.text = UtilityMethods.GetLocalizedString("DESKTOP_NEW_GAME");
        m_optionsText.text = UtilityMethods.GetLocalizedString("OPTIONS");
        m_logOutText.text = UtilityMethods.GetLocalizedString("LOG_OUT");
        m_overworldText.text = UtilityMethods.GetLocalizedString("DESKTOP_OVERWORLD");
        m_streamText.text = UtilityMethods.GetLocalizedString("CODA_STREAMS");
        m_inventoryText.text = UtilityMethods.GetLocalizedString("DESKTOP_INVENTORY");
        m_systemsDesignText.text = UtilityMethods.GetLocalizedString("SYSTEMS_DESIGN");
        m_leadTesterText.text = UtilityMethods.GetLocalizedString("LEAD_TESTER");
        m_leadDesignerText.text = UtilityMethods.GetLocalizedString("LEAD_DESIGNER");
        m_levelDesignerText.text = UtilityMethods.GetLocalizedString("LEVEL_DESIGN");
        m_artDirectorText.text = UtilityMethods.GetLocalizedString("ART_DIRECTOR");
        m_techDirectorText.text = UtilityMethods.GetLocalizedString("TECH_DIRECTOR");
        m_marketingText.text = UtilityMethods.GetLocalizedString("MARKETING");
        m_mobileText.text = UtilityMethods.GetLocalizedString("MOBILE_DIRECTOR");
        m_leadAnimatorText.text = UtilityMethods.GetLocalizedString("LEAD_ANIMATOR");
        m_uiLeadText.text = UtilityMethods.GetLocalizedString("UI_LEAD");
        m_userExperienceText.text = UtilityMethods.GetLocalizedString("USER_EXPERIENCE");
        m_humanResourcesText.text = UtilityMethods.GetLocalizedString("HUMAN_RESOURCES");
    }

    /// <summary>
    /// Picks the placed object nearest the camera's view centre. It starts with the game's minimum
    /// dot as the bar and raises the bar to each better match. With a minimum of 0.9, objects at
    /// dots 0.95 and 0.98 yield the 0.98 one; if none exceeds 0.9 the result is null. Distance
    /// plays no part.
    /// </summary>
    private PlaceableLevelObject GetBestGenericTarget(List<PlaceableLevelObject> placedObjects)
    {
        float targetingDotMinimum = m_finalShippingGame.GetTargetingDotMinimum();
        PlaceableLevelObject newTarget = null;

        m_placeableObjectIterator = placedObjects.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            PlaceableLevelObject thisEditedObject = m_placeableObjectIterator.Current;
            Vector3 octToObject = thisEditedObject.transform.position - WorldManager.s_worldCamera.transform.position;
            Vector3 camForward = WorldManager.s_worldCamera.transform.forward;

            float octToObjectDotFowardCam = Vector3.Dot(octToObject.normalized, camForward.normalized);
            if (octToObjectDotFowardCam > targetingDotMinimum)
            {
                newTarget = thisEditedObject;
                targetingDotMinimum = octToObjectDotFowardCam;
            }
        }

        return newTarget;
    }

    /// <summary>
    /// Prefers the spawner whose live creature is the owning object of the player brain's
    /// fill/drain target; without such a match it falls back to the view-direction pick. Each entry
    /// is cast to LevelSpawner, so the list is expected to hold spawners only.
    /// </summary>
    private LevelSpawner GetBestSpawnerTarget(List<PlaceableLevelObject> placedSpawners)
    {
        FillDrainInterface fillDrainTarget = WorldManager.s_PlayerBrain.GetFillDrainTarget();
        if (fillDrainTarget != null)
        {
            m_placeableObjectIterator = placedSpawners.GetEnumerator();
            while (m_placeableObjectIterator.MoveNext())
            {
                LevelSpawner currentSpawner = m_placeableObjectIterator.Current as LevelSpawner;
                if (currentSpawner.m_creatureInstance == fillDrainTarget.GetOwningObject())
                {
                    return currentSpawner;
                }
            }
        }

        return GetBestGenericTarget(placedSpawners) as LevelSpawner;
    }

    /// <summary>
    /// Forwards game start to every placed object of the five kinds, then switches to the windowed
    /// camera layout unless the coda playthrough is running.
    /// </summary>
    public void OnGameStart(TMCFinalShippingGame finalShippingGame)
    {
        m_placeableObjectIterator = m_PlacedSpawners.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            m_placeableObjectIterator.Current.OnGameStart(finalShippingGame);
        }

        m_placeableObjectIterator = m_PlacedTreasures.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            m_placeableObjectIterator.Current.OnGameStart(finalShippingGame);
        }

        m_placeableObjectIterator = m_PlacedHealth.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            m_placeableObjectIterator.Current.OnGameStart(finalShippingGame);
        }

        m_placeableObjectIterator = m_PlacedMusicTriggers.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            m_placeableObjectIterator.Current.OnGameStart(finalShippingGame);
        }

        m_placeableObjectIterator = m_PlacedStories.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            m_placeableObjectIterator.Current.OnGameStart(finalShippingGame);
        }

        if(!m_finalShippingGame.m_codaIsPlayingGame)
        {
            EnterWindowedMode();
        }
    }

    /// <summary>
    /// Forwards game end, with the content palette, to every placed object. Then hides the hero and
    /// the pro UI and gives the player camera a full-screen texture again through ExitWindowedMode.
    /// </summary>
    public void OnGameEnd(TMCFinalShippingGame finalShippingGame)
    {
        m_placeableObjectIterator = m_PlacedSpawners.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            m_placeableObjectIterator.Current.OnGameEnd(m_userContentPalette, finalShippingGame);
        }

        m_placeableObjectIterator = m_PlacedTreasures.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            m_placeableObjectIterator.Current.OnGameEnd(m_userContentPalette,finalShippingGame);
        }

        m_placeableObjectIterator = m_PlacedHealth.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            m_placeableObjectIterator.Current.OnGameEnd(m_userContentPalette,finalShippingGame);
        }

        m_placeableObjectIterator = m_PlacedMusicTriggers.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            m_placeableObjectIterator.Current.OnGameEnd(m_userContentPalette,finalShippingGame);
        }

        m_placeableObjectIterator = m_PlacedStories.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            m_placeableObjectIterator.Current.OnGameEnd(m_userContentPalette, finalShippingGame);
        }

        m_Hero.SetActive(false);
        m_ProUICanvas.SetActive(false);
        ExitWindowedMode();
    }

    /// <summary>
    /// Inspection is allowed only in the creature and patrol tools.
    /// </summary>
    public bool IsInspectionAllowed()
    {
        bool isInspectionAllowed = false;

        switch(m_currentPlacementMode)
        {
        case PlacementMode.Creatures:
        case PlacementMode.Patrol:
            isInspectionAllowed = true;
            break;
        }

        return isInspectionAllowed;
    }

    /// <summary>
    /// Asking for the current mode does nothing. Otherwise it first tears down the old tool: ends
    /// its palette preview, tells its placed objects placement ended, clears patrol state and turns
    /// its toggle off. Then it ends any removal preview, sets up the new tool and requests the
    /// matching shipping game state. Input is inhibited for kInputDelay, so the new tool does not
    /// act on the same press at once.
    /// </summary>
    public void SetPlacementMode(PlacementMode desiredPlacementMode)
    {
        if (m_currentPlacementMode == desiredPlacementMode)
        {
            return;
        }

        switch (m_currentPlacementMode)
        {
        case PlacementMode.Tiles:
            break;
        case PlacementMode.Creatures:
            m_LevelSpawnerPalette[m_spawnerPaletteIndex].EndPreviewObject();
            OnPlacementModeEnd(m_PlacedSpawners);
            // Turning a toggle off raises its event with false, which the Toggle*Placement
            // handlers here ignore, so SetPlacementMode is not re-entered.
            m_creatureButton.isOn = false;
            break;
        case PlacementMode.Patrol:
            if (m_highlightedPatrolSpawner)
            {
                m_highlightedPatrolSpawner.EndPatrolHighlightMode();
                m_highlightedPatrolSpawner = null;
            }

            if (m_selectedPatrolSpawner)
            {
                m_selectedPatrolSpawner.EndPatrolSelectedMode();
                m_selectedPatrolSpawner = null;
            }
            m_patrolButton.isOn = false;
            break;
        case PlacementMode.Treasure:
            m_LevelTreasurePalette[m_treasurePaletteIndex].EndPreviewObject();
            OnPlacementModeEnd(m_PlacedTreasures);
            m_treasureButton.isOn = false;
            break;
        case PlacementMode.Health:
            m_LevelHealthPalette[m_healthPaletteIndex].EndPreviewObject();
            OnPlacementModeEnd(m_PlacedHealth);
            m_healthButton.isOn = false;
            break;
        case PlacementMode.Music:
            m_LevelMusicTriggerPalette[m_musicTriggerPaletteIndex].EndPreviewObject();
            OnPlacementModeEnd(m_PlacedMusicTriggers);
            m_musicButton.isOn = false;
            break;
        case PlacementMode.Story:
            m_LevelStoryPalette[m_storyPaletteIndex].EndPreviewObject();
            OnPlacementModeEnd(m_PlacedStories);
            m_storyButton.isOn = false;
            break;
        case PlacementMode.LifeTally:
            break;
        case PlacementMode.Desktop:
            break;
        }

        if (m_ObjecttoRemove)
        {
            m_ObjecttoRemove.EndPreviewRemoveObject();
            m_ObjecttoRemove = null;
        }

        switch (desiredPlacementMode)
        {
        case PlacementMode.None:
            break;
        case PlacementMode.Tiles:
            m_finalShippingGame.m_shippingGameFSM.RequestStateChange(new TMCShippingGameStatePlacingTiles.Request());
            // The tile tool needs mouse look, so the cursor is locked directly and
            // m_mouseCursorShown updated to match; this keeps CheckFreeMouse from comparing
            // against a stale state.
            m_mouseCursorShown = false;
            UtilityMethods.LockPlayerCursorToMouseLook(true);
            WorldManager.s_PlayerBody.m_InCutscene = false;
            break;
        case PlacementMode.Creatures:
            m_finalShippingGame.m_shippingGameFSM.RequestStateChange(new TMCShippingGameStatePlacingCreatures.Request());
            OnPlacementModeBegin(m_PlacedSpawners);
            m_creatureNameText.text = ((m_LevelSpawnerPalette[m_spawnerPaletteIndex] as LevelSpawner)).GetSpawnerName();
            break;
        case PlacementMode.Patrol:
            m_finalShippingGame.m_shippingGameFSM.RequestStateChange(new TMCShippingGameStatePlacingPatrols.Request());
            // Reopening Patrol reselects the spawner last selected or placed, if any.
            if (null != m_lastSelectedPatrolSpawner)
            {
                m_selectedPatrolSpawner = m_lastSelectedPatrolSpawner;
                m_lastSelectedPatrolSpawner.BeginPatrolSelectedMode();
            }
            break;
        case PlacementMode.Treasure:
            m_finalShippingGame.m_shippingGameFSM.RequestStateChange(new TMCShippingGameStatePlacingTreasures.Request());
            OnPlacementModeBegin(m_PlacedTreasures);
            break;
        case PlacementMode.Health:
            m_finalShippingGame.m_shippingGameFSM.RequestStateChange(new TMCShippingGameStatePlacingHealth.Request());
            OnPlacementModeBegin(m_PlacedHealth);
            break;
        case PlacementMode.Music:
            m_finalShippingGame.m_shippingGameFSM.RequestStateChange(new TMCShippingGameStatePlacingMusicTrigger.Request());
            OnPlacementModeBegin(m_PlacedMusicTriggers);
            // Entering Music shows and plays the selected palette song at once, before the first
            // viewport update.
            LevelMusicTrigger currentTrigger = m_LevelMusicTriggerPalette[m_musicTriggerPaletteIndex] as LevelMusicTrigger;
            m_musicNameText.text = currentTrigger.GetLocalizedSongTitle();
            currentTrigger.PlaySong();
            break;
        case PlacementMode.Story:
            m_finalShippingGame.m_shippingGameFSM.RequestStateChange(new TMCShippingGameStatePlacingStory.Request());
            OnPlacementModeBegin(m_PlacedStories);
            break;
        case PlacementMode.LifeTally:
            m_finalShippingGame.m_shippingGameFSM.RequestStateChange(new TMCShippingGameStateLifeTally.Request());
            break;
        case PlacementMode.Desktop:
            m_finalShippingGame.m_shippingGameFSM.RequestStateChange(new TMCShippingGameStateDesktop.Request());
            break;
        }

        TMCInputManager.InhibitInput(kInputDelay, true);
        m_currentPlacementMode = desiredPlacementMode;
    }

    /// <summary>
    /// Tells each placed object of the closing tool that placement ended, then drains queued story
    /// removals, taking each out of the world and out of m_PlacedStories. The drain runs after the
    /// loop because changing a List while its enumerator is live makes MoveNext throw.
    /// </summary>
    private void OnPlacementModeEnd(List<PlaceableLevelObject> placedObjects)
    {
        m_placeableObjectIterator = placedObjects.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            m_placeableObjectIterator.Current.OnPlacementModeEnd(m_userContentPalette);
        }
            
        // removing and completing iteration over the collection should be exclusive for now
        m_PlacedStoriesToRemoveIterator = m_PlacedStoriesToRemove.GetEnumerator();
        while (m_PlacedStoriesToRemoveIterator.MoveNext())
        {
            LevelStory toRemove = m_PlacedStoriesToRemoveIterator.Current;
            toRemove.RemoveObject();
            m_PlacedStories.Remove(toRemove);
        }
        m_PlacedStoriesToRemove.Clear();
    }

    /// <summary>
    /// Tells each placed object of the opening tool that placement began.
    /// </summary>
    private void OnPlacementModeBegin(List<PlaceableLevelObject> placedObjects)
    {
        m_placeableObjectIterator = placedObjects.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            m_placeableObjectIterator.Current.OnPlacementModeBegin(m_userContentPalette);
        }
    }

    /// <summary>
    /// Toggle handlers act only on an on value, so turning a toggle off never changes the mode by
    /// itself.
    /// </summary>
    public void ToggleTilePlacement(bool on)
    {
        if (on)
        {
            SetPlacementMode (PlacementMode.Tiles);
        }
    }

    public void ToggleCreaturePlacement(bool on)
    {
        if (on)
        {
            SetPlacementMode (PlacementMode.Creatures);
        }
    }

    public void TogglePatrolPlacement(bool on)
    {
        if (on)
        {
            SetPlacementMode (PlacementMode.Patrol);
        }
    }

    public void ToggleTreasurePlacement(bool on)
    {
        if (on)
        {
            SetPlacementMode (PlacementMode.Treasure);
        }
    }

    public void ToggleHealthPlacement(bool on)
    {
        if (on)
        {
            SetPlacementMode (PlacementMode.Health);
        }
    }

    public void ToggleMusicPlacement(bool on)
    {
        if (on)
        {
            SetPlacementMode (PlacementMode.Music);
        }
    }

    public void ToggleStoryPlacement(bool on)
    {
        if (on)
        {
            SetPlacementMode (PlacementMode.Story);
        }
    }

    /// Closes all other toggle buttons on the panel, forcing creature placement.
    public void ForceCreaturePlacement()
    {
        m_patrolButton.isOn = false;
        m_treasureButton.isOn = false;
        m_healthButton.isOn = false;
        m_musicButton.isOn = false;
        m_storyButton.isOn = false;

        // A toggle that is already on raises no event when set on again, so the mode is set
        // directly in that case; otherwise turning it on raises the event.
        if (m_creatureButton.isOn)
        {
            ToggleCreaturePlacement(true);
        }
        else
        {
            m_creatureButton.isOn = true;
        }
    }

    /// <summary>
    /// Flips between the two pro view sizes according to m_proViewMaximized.
    /// </summary>
    public void ToggleProViewMinMax()
    {
        if (m_proViewMaximized)
        {
            MinimizeProView();
        }
        else
        {
            MaximizeProView();
        }
    }

    /// <summary>
    /// Gives the player camera a quarter-resolution texture and the pro camera a full-screen one
    /// with its aspect reset to the screen's; on 1920x1080 that is 480x270 and 1920x1080. Old
    /// textures are released before replacement, point filtering keeps the low resolution crisp and
    /// blocky, and the MaximizePro trigger animates the window.
    /// </summary>
    public void MaximizeProView()
    {
        m_proViewMaximized = true;
        m_proViewMinMaxButtonLabel.text = TMCStrings.MINIMIZE;

        if (!m_proFalseFaceCanvas.enabled)
        {
            m_proFalseFaceCanvas.enabled = true;
        }

        Animator windowAnimator = m_playerWindow.GetComponent<Animator>();

        //maximize main player camera
        if (m_cameraTexture)
        {
            m_cameraTexture.Release();
        }

        m_cameraTexture = new RenderTexture(Screen.width / 4, Screen.height / 4, 0);
        m_cameraTexture.filterMode = FilterMode.Point;
        m_playerCamera.targetTexture = m_cameraTexture;
        m_playerWindow.GetComponentInChildren<RawImage>().texture = m_cameraTexture;

        //maximize the pro camera
        if (m_proCameraTexture)
        {
            m_proCameraTexture.Release();
        }

        m_proCameraTexture = new RenderTexture(Screen.width, Screen.height, 0);
        m_proCamera.targetTexture = m_proCameraTexture;
        m_proCameraTexture.filterMode = FilterMode.Point;
        m_proCamera.ResetAspect();
        m_proScreen.texture = m_proCameraTexture;

        windowAnimator.SetTrigger("MaximizePro");
    }

    /// <summary>
    /// Gives both cameras half-resolution textures, 960x540 on 1920x1080, and pins the pro camera's
    /// aspect to 1.6 (16:10) whatever the screen's shape, then fires ShrinkView.
    /// </summary>
    void MinimizeProView()
    {
        if (!m_proFalseFaceCanvas.enabled)
        {
            m_proFalseFaceCanvas.enabled = true;
        }
        
        m_proViewMaximized = false;
        m_proViewMinMaxButtonLabel.text = TMCStrings.MAXIMIZE;
        Animator windowAnimator = m_playerWindow.GetComponent<Animator>();

        if (m_cameraTexture)
        {
            m_cameraTexture.Release();
        }

        m_cameraTexture = new RenderTexture(Screen.width / 2, Screen.height / 2, 0);
        m_cameraTexture.filterMode = FilterMode.Point;
        m_playerCamera.targetTexture = m_cameraTexture;
        m_playerWindow.GetComponentInChildren<RawImage>().texture = m_cameraTexture;

        if (m_proCameraTexture)
        {
            m_proCameraTexture.Release();
        }

        m_proCamera.aspect = 1.6f;
        m_proCameraTexture = new RenderTexture(Screen.width / 2, Screen.height / 2, 0);
        m_proCamera.targetTexture = m_proCameraTexture;
        m_proCameraTexture.filterMode = FilterMode.Point;
        m_proScreen.texture = m_proCameraTexture;

        windowAnimator.SetTrigger("ShrinkView");
    }

    /// <summary>
    /// Swaps the pro camera for the face camera. The player view drops to quarter resolution, the
    /// pro camera is disabled, and the face camera renders a full-screen texture onto its canvas.
    /// Pending ShrinkView, ExpandView and MaximizePro triggers are reset so only MaximizeProFace
    /// fires.
    /// </summary>
    public void MaximizeProFaceView()
    {
        Animator windowAnimator = m_playerWindow.GetComponent<Animator>();
        m_proFalseFaceCanvas.enabled = false;

        //maximize main player camera
        if (m_cameraTexture)
        {
            m_cameraTexture.Release();
        }

        m_cameraTexture = new RenderTexture(Screen.width / 4, Screen.height / 4, 0);
        m_cameraTexture.filterMode = FilterMode.Point;
        m_playerCamera.targetTexture = m_cameraTexture;
        m_playerWindow.GetComponentInChildren<RawImage>().texture = m_cameraTexture;

        //turn off pro cam
        m_proCamera.enabled = false;

        //maximize the pro face camera
        if (m_proFaceCameraTexture)
        {
            m_proFaceCameraTexture.Release();
        }

        m_proFaceCameraTexture = new RenderTexture(Screen.width, Screen.height, 0);
        m_proFaceCameraTexture.filterMode = FilterMode.Point;
        m_proFaceCamera.targetTexture = m_proFaceCameraTexture;
        m_proFaceScreen.texture = m_proFaceCameraTexture;
        m_proFaceCamera.enabled = true;

        m_proCamera.ResetAspect();
        m_proFaceCanvas.enabled = true;

        windowAnimator.ResetTrigger("ShrinkView");
        windowAnimator.ResetTrigger("ExpandView");
        windowAnimator.ResetTrigger("MaximizePro");
        windowAnimator.SetTrigger("MaximizeProFace");
    }

    /// <summary>
    /// Turns the face camera and canvas off. The pro camera stays disabled until EnterWindowedMode
    /// or EnterCodaWindowedMode enables it again.
    /// </summary>
    public void EndProFaceView()
    {
        m_proFaceCamera.enabled = false;
        m_proFaceCanvas.enabled = false;
    }

    /// <summary>
    /// Ends editing and starts the spectated run. It leaves every tool, activates the hero at
    /// m_heroStart with full health, points its brain's home at the goal, registers the shipping
    /// game for brain events, inhibits input briefly and requests the spectating state.
    /// </summary>
    public void FinalizeLevel()
    {
        SetPlacementMode(PlacementMode.None);
        m_Hero.SetActive(true);
        BodyComponentNPC heroBody = m_Hero.GetComponent<BodyComponentNPC>();
        heroBody.TeleportBody(m_heroStart.position, m_heroStart.rotation, false, true);
        heroBody.SetCurrentHealth(heroBody.GetMaxHealth());

        BrainComponentAI heroBrain = heroBody.GetBrain();
        heroBrain.m_home = m_goal;
        heroBrain.RegisterBrainEventListener(m_finalShippingGame);

        TMCInputManager.InhibitInput(kInputDelay, true);
        m_finalShippingGame.m_shippingGameFSM.RequestStateChange(new TMCShippingGameStateSpectating.Request());
    }

    /// <summary>
    /// One layout file per user profile: e.g. profile ID 42 gives TMC42.layout.save.
    /// </summary>
    private static string GetDefaultLayoutFilename()
    {
        GlobalManagers globalManagers = GlobalManagers.GetInstance();
        string theOnlyLayoutFilename = "TMC" + globalManagers.m_steamManager.GetUserProfileID() + ".layout.save";
        return theOnlyLayoutFilename;
    }

    /// <summary>
    /// Asks for confirmation; OnNewLayoutConfirmed then clears the layout and restarts tile
    /// placement. Cancelling leaves the layout as it is.
    /// </summary>
    public void DoNewLayout()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();
        gm.m_screenManager.ShowModalDialogue(TMCStrings.CONFIRM_NEWLAYOUT, TMCModalDialogueScreen.Purpose.Query, OnNewLayoutConfirmed);
    }

    void OnNewLayoutConfirmed(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled)
    {
        if (!wasCanceled)
        {
            ClearLayout();
            SetPlacementMode (PlacementMode.Tiles);
        }
    }

    /// <summary>
    /// If the user's layout is found, CheckForLayoutFile shows the query whose handler loads it;
    /// otherwise a not-found notice is shown.
    /// </summary>
    public void DoOpenLayout()
    {
        if (!CheckForLayoutFile(ref m_layoutFileToLoad, TMCStrings.CONFIRM_NEWLAYOUT, OnLoadLayoutConfirmed, true))
        {
            GlobalManagers gm = GlobalManagers.GetInstance();
            gm.m_screenManager.ShowModalDialogue(TMCStrings.LAYOUT_FILENOTFOUND, TMCModalDialogueScreen.Purpose.Notification, null);
        }
    }

    /// <summary>
    /// Loads the path CheckForLayoutFile stored in m_layoutFileToLoad.
    /// </summary>
    void OnLoadLayoutConfirmed(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled)
    {
        if (!wasCanceled)
        {
            GlobalManagers gm = GlobalManagers.GetInstance();
            gm.m_SaveLoadManager.LoadLayout(m_layoutFileToLoad);
        }
    }

    /// <summary>
    /// Scans the layout folder for this user's file and prunes as it goes. Each .layout.save file
    /// reached is opened with an ES2Reader; one with no version tag, or a version older than the
    /// oldest allowed, is deleted and skipped. The first surviving file ending with the default
    /// name is written to layoutFileToLoad, optionally triggers the query dialog, and stops the
    /// scan, so files after it are not checked. Returns false if the folder is missing or no match
    /// survives.
    /// </summary>
    public bool CheckForLayoutFile(ref string layoutFileToLoad, string queryMsg, TMCModalDialogueScreen.DialogueFinishedDelegate dialogueFinishedDelegate, bool wantsQuery)
    {
        string layoutPath = SaveLoadManager.GetLayoutPath();
        if (!System.IO.Directory.Exists(layoutPath))
        {
            return false;
        }

        bool layoutFileFound = false;
        string[] allExistingFiles = System.IO.Directory.GetFiles(layoutPath);
        int numExistingFiles = allExistingFiles.Length;

        string existingFile;
        string theOnlyLayoutFilename = GetDefaultLayoutFilename();

        ES2Reader versioningReader;
        string saveFileVersionText = string.Empty;

        for (int existingFileIndex = 0; existingFileIndex < numExistingFiles; ++existingFileIndex)
        {
            existingFile = allExistingFiles[existingFileIndex];
            if (!existingFile.EndsWith(".layout.save"))
            {
                continue;
            }
            versioningReader = ES2Reader.Create(existingFile);
            bool hasVersionInfo = UtilityMethods.SafeRead<string>(ref saveFileVersionText, versioningReader, "kTMCSaveFileVersion");
            // The reader is disposed before any delete below, so its handle on the file is already
            // closed.
            versioningReader.Dispose();
            if (hasVersionInfo)
            {
                TMCSaveFileVersion saveFileVersion = new TMCSaveFileVersion(saveFileVersionText);
                if (saveFileVersion < SaveLoadManager.kOldestAllowedLayoutFileVersion)
                {
                    ES2.Delete(existingFile);
                    UtilityMethods.LogWarning(existingFile + " was deleted because it is ancient", this.gameObject);
                    continue;
                }
            }
            else
            {
                ES2.Delete(existingFile);
                UtilityMethods.LogWarning(existingFile + " was deleted because there is no version info in it", this.gameObject);
                continue;
            }

            // Directory.GetFiles returns full paths, so EndsWith matches the file name at the end
            // of the path.
            if (existingFile.EndsWith(theOnlyLayoutFilename))
            {
                layoutFileFound = true;
                layoutFileToLoad = existingFile;

                if (wantsQuery)
                {
                    GlobalManagers gm = GlobalManagers.GetInstance();
                    gm.m_screenManager.ShowModalDialogue(queryMsg, TMCModalDialogueScreen.Purpose.Query, dialogueFinishedDelegate);
                }
                break;
            }
        }

        return layoutFileFound;
    }

    /// <summary>
    /// Only checks whether a file with the default name exists, with no version check. If one does,
    /// it asks before overwriting; otherwise it saves at once, passing null as the dialog.
    /// </summary>
    public void DoSaveLayout()
    {
        // The load screen that loads the onlyLayoutFile should pull from the default name above to avoid these conditions
        bool onlyLayoutFileExists = false;
        string layoutPath = SaveLoadManager.GetLayoutPath();
        if (System.IO.Directory.Exists(layoutPath))
        {
            string[] allExistingFiles = System.IO.Directory.GetFiles(layoutPath);
            int numExistingFiles = allExistingFiles.Length;
            string theOnlyLayoutFilename = GetDefaultLayoutFilename();

            for (int existingFileIndex = 0; existingFileIndex < numExistingFiles; ++existingFileIndex)
            {
                string existingFile = allExistingFiles[existingFileIndex];
                if (existingFile.EndsWith(theOnlyLayoutFilename))
                {
                    onlyLayoutFileExists = true;
                    break;
                }
            }
        }
        
        if (onlyLayoutFileExists)
        {
            GlobalManagers gm = GlobalManagers.GetInstance();
            gm.m_screenManager.ShowModalDialogue(TMCStrings.CONFIRM_LAYOUTOVERWRITE, TMCModalDialogueScreen.Purpose.Query, OnSaveLayoutConfirmed);
        }
        else
        {

            OnSaveLayoutConfirmed(null, false);
        }
    }

    /// <summary>
    /// Saves with an empty game title.
    /// </summary>
    void OnSaveLayoutConfirmed(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled)
    {
        if (!wasCanceled)
        {
            SaveDefaultLayout(string.Empty);
        }
    }

    /// <summary>
    /// Creates the layout folder on the first save, then writes layoutPath/&lt;default name&gt;
    /// through the save load manager with the given title.
    /// </summary>
    public void SaveDefaultLayout(string gameTitle)
    {
        string layoutPath = SaveLoadManager.GetLayoutPath();
        if (!System.IO.Directory.Exists(layoutPath))
        {
            System.IO.Directory.CreateDirectory(layoutPath);
        }

        // Overwrite it if it already existed; layout data this class holds is not persistent truth
        GlobalManagers gm = GlobalManagers.GetInstance();
        gm.m_SaveLoadManager.SaveLayout(layoutPath + '/' + GetDefaultLayoutFilename(), gameTitle);
    }

    /// <summary>
    /// Only during placement: starts the return-home lerp that UpdateLayoutControl runs, and calls
    /// SetSkyBastardWalkMode(false) on the player body.
    /// </summary>
    public void DoHome()
    {
        if (m_finalShippingGame.IsPlacementInProgress())
        {
            m_isGoingHome = true;
            WorldManager.s_PlayerBody.SetSkyBastardWalkMode(false);
        }
    }

    public void SetLayoutInfo(string gameTitle, string personaName, string userProfileID)
    {
        m_layoutGameTitle = gameTitle;
        m_layoutPersonaName = personaName;
        m_layoutUserProfileID = userProfileID;
    }

    /// <summary>
    /// Tests the previewed palette tile at the current exit; endcap entries always count as
    /// blocked. A blocked tile moves the index one step in the m_cycleUpwards direction with
    /// wrap-around (palette of 5: 4 goes to 0 upward, 0 goes to 4 downward) and grows the failure
    /// streak. A clear tile resets the streak and is shown. Blocked slots are skipped at one slot
    /// per frame.
    /// </summary>
    private bool CheckCurrentTileForCollision()
    {
        LevelTile currentTile = m_LevelTilePalette[m_currentTileIndex];
        bool blockedByTile = TileCollidesWithGeo(currentTile, false, m_CurrentOutConnection) || currentTile.m_endCap;
        if (blockedByTile)
        {
            int paletteSize = m_LevelTilePalette.Count;
            ++m_numSuccessiveCollisionTileCheckFails;
            // Equality rather than at-least, so the warning starts once per streak.
            if (m_numSuccessiveCollisionTileCheckFails == paletteSize)
            {
                StartCoroutine(DeadEndWarning());
            }
            if (m_cycleUpwards)
            {
                m_currentTileIndex = (1 + m_currentTileIndex) % paletteSize;
            }
            else
            {
                m_currentTileIndex -= 1;
                if (m_currentTileIndex < 0)
                {
                    m_currentTileIndex = paletteSize- 1;
                }
            }
        }
        else
        {
            m_numSuccessiveCollisionTileCheckFails = 0;
            currentTile.ShowTile();
        }

        return blockedByTile;
    }

    /// <summary>
    /// One frame of the tile tool. At the tile cap it seals the last tile with connecting index -1,
    /// moves to LifeTally, clears the help text and stops. Otherwise it re-picks the exit the
    /// camera faces, then either removes the last tile, or, if the preview is clear, commits it on
    /// placement input or applies cycle input. Finally it re-previews when the tile or exit
    /// changed, and updates the remaining count.
    /// </summary>
    private void UpdateTilePlacement()
    {
        // Pre-empt all status from being overwritten
        if (m_PlacedTiles.Count >= m_MaxTiles)
        {
            m_LastTile.SetConnectingIndex(-1);
            SetPlacementMode (PlacementMode.LifeTally);
            SetReticleHelpText(string.Empty, string.Empty, string.Empty);
            return;
        }

        string place = TMCStrings.REDUX_PLACE + ' ' + TMCStrings.REDUX_TILE;
        string remove = string.Empty;
        string change = TMCStrings.REDUX_CHANGE + ' ' + TMCStrings.REDUX_TILE;

        bool hasLastTile = null != m_LastTile;
        if(hasLastTile)
        {
            // The exit is re-chosen every frame, so looking toward another exit of a branching
            // tile moves the preview there.
            m_CurrentOutConnection= GetOutConnection(m_LastTile,out m_CurrentOutConnectionIndex);
            remove = TMCStrings.REDUX_REMOVE + ' ' + TMCStrings.REDUX_PREVIOUSTILE;
        }
        SetReticleHelpText(place, remove, change);

        if (TMCInputManager.IsAttemptingTileRemoval())
        {
            RemoveTile();
            TMCInputManager.InhibitInput(kInputDelay, true);
            // Removal resets the failure streak because the preview position has changed.
            m_numSuccessiveCollisionTileCheckFails = 0;
        }
        else
        {
            bool blockedByTile = CheckCurrentTileForCollision();
            if (!blockedByTile)
            {
                if (TMCInputManager.IsAttemptingTilePlacement())
                {
                    CommitTile();
                    TMCInputManager.InhibitInput(kInputDelay, true);
                }
                else
                {
                    CycleTileChoice();
                }
            }
        }

        // Only the old palette entry's preview is turned off. TilePreviewOff also nulls both
        // connection fields, so TilePreviewRefresh recomputes the current exit before the previous
        // values are stored below.
        bool currentTileDiffersFromPrev = (m_previousTileIndex != m_currentTileIndex);
        bool connectionDiffersFromPrev = m_CurrentOutConnection != m_previousOutConnection;
        if(currentTileDiffersFromPrev || connectionDiffersFromPrev)
        {
            if (currentTileDiffersFromPrev)
            {
                TilePreviewOff(m_LevelTilePalette[m_previousTileIndex]);
            }
            TilePreviewRefresh(m_LevelTilePalette[m_currentTileIndex]);
        }
        m_previousTileIndex = m_currentTileIndex;
        m_previousOutConnection = m_CurrentOutConnection;

        m_tileCount.text = (m_MaxTiles - m_PlacedTiles.Count).ToString();
    }

    /// <summary>
    /// Placing a spawner makes it the one Patrol reselects on entry.
    /// </summary>
    public void OnSpawnerPlace(LevelSpawner ls)
    {
        m_lastSelectedPatrolSpawner = ls;
    }

    /// <summary>
    /// Forgets the remembered patrol spawner if it is the one being removed.
    /// </summary>
    public void OnSpawnerRemove(LevelSpawner ls)
    {
        if (ls == m_lastSelectedPatrolSpawner)
        {
            m_lastSelectedPatrolSpawner = null;
        }
    }

    /// <summary>
    /// Steps backward with wrap-around; index 0 in a palette of 4 becomes 3. For the spawner
    /// palette it keeps stepping until the creature's GroupID is one the player has scavenged;
    /// other palettes accept the first step. The loop has no bound, so the spawner palette needs at
    /// least one scavenged creature.
    /// </summary>
    void ChoosePreviousPaletteIndex(ref int paletteIndex, List<PlaceableLevelObject> objectsPalette)
    {
        bool usingSpawnerPalette = objectsPalette == m_LevelSpawnerPalette;
        do
        {
            paletteIndex -= 1;
            if (paletteIndex < 0)
            {
                paletteIndex = objectsPalette.Count - 1;
            }
            if(usingSpawnerPalette)
            {
                LevelSpawner currentSpawner = m_LevelSpawnerPalette[paletteIndex] as LevelSpawner;
                GroupID creatureType = currentSpawner.m_creaturePrefab.GetComponent<BehaviorComCreature>().GetSelfIdentifierFromBehavior();
                usingSpawnerPalette = !WorldManager.s_playerInventory.HasScavengedThisCreature(creatureType);
            }
        }
        while(usingSpawnerPalette);
    }

    /// <summary>
    /// Forward counterpart: (index + 1) % count, so index 3 of 4 becomes 0, with the same
    /// scavenged-creature filter for spawners.
    /// </summary>
    void ChooseNextPaletteIndex(ref int paletteIndex, List<PlaceableLevelObject> objectsPalette)
    {
        bool usingSpawnerPalette = objectsPalette == m_LevelSpawnerPalette;
        do
        {
            paletteIndex = ((paletteIndex + 1) % objectsPalette.Count);
            if(usingSpawnerPalette)
            {
                LevelSpawner currentSpawner = m_LevelSpawnerPalette[paletteIndex] as LevelSpawner;
                GroupID creatureType = currentSpawner.m_creaturePrefab.GetComponent<BehaviorComCreature>().GetSelfIdentifierFromBehavior();
                usingSpawnerPalette = !WorldManager.s_playerInventory.HasScavengedThisCreature(creatureType);
            }
        }
        while(usingSpawnerPalette);
    }

    /// <summary>
    /// Shared placement step for the object tools. It cycles the palette choice when there are
    /// several entries and the cooldown has run out, and keeps m_ObjecttoRemove in step with the
    /// aimed target. It removes that target on removal input; when nothing is targeted, it previews
    /// the palette object on the aimed ground and places a copy on placement input. It ends by
    /// writing whichever help labels apply.
    /// </summary>
    void PlaceObjects(List<PlaceableLevelObject> objectsPalette, List<PlaceableLevelObject> placedObjects, ref int paletteIndex, PlaceableLevelObject newTarget, string objectChangeName, string objectRemoveName, string objectPlaceName)
    {
        if (objectsPalette == null || objectsPalette.Count == 0)
        {
            return;
        }

        string place = string.Empty;
        string remove = string.Empty;
        string change = string.Empty;

        if(objectsPalette.Count > 1)
        {
            if(m_cycleInputDelay < 0f)
            {
                // Here left input moves to the next palette index and right to the previous. Both
                // end the old preview first and restart the cooldown.
                if (TMCInputManager.IsAttemptingTileCycleLeft())
                {
                    m_cycleInputDelay = kInputDelay;
                    objectsPalette[paletteIndex].EndPreviewObject();
                    ChooseNextPaletteIndex(ref paletteIndex, objectsPalette);
                }
                else if (TMCInputManager.IsAttemptingTileCycleRight())
                {
                    m_cycleInputDelay = kInputDelay;
                    objectsPalette[paletteIndex].EndPreviewObject();
                    ChoosePreviousPaletteIndex(ref paletteIndex, objectsPalette);
                }
            }
            change = TMCStrings.REDUX_CHANGE + ' ' + objectChangeName;
        }

        // Aiming at a placed object hides the palette preview and shows a removal preview instead.
        // The old removal preview ends whenever the aim changes.
        if (newTarget != m_ObjecttoRemove)
        {
            if(m_ObjecttoRemove)
            {
                m_ObjecttoRemove.EndPreviewRemoveObject();
                m_ObjecttoRemove = null;
            }
            if(newTarget)
            {
                objectsPalette[paletteIndex].EndPreviewObject();

                m_ObjecttoRemove = newTarget;
                m_ObjecttoRemove.PreviewRemoveObject(m_userContentPalette);
            }
        }

        if (m_ObjecttoRemove)
        {
            remove = TMCStrings.REDUX_REMOVE + ' ' + objectRemoveName;
            if (TMCInputManager.IsAttemptingTileRemoval())
            {
                placedObjects.Remove(m_ObjecttoRemove);
                m_ObjecttoRemove.RemoveObject();
            }
        }
        else
        {
            RaycastHit terrainHit;
            if (TerrainCastForPlacement(out terrainHit))
            {
                place = TMCStrings.REDUX_PLACE + ' ' + objectPlaceName;
                objectsPalette[paletteIndex].PreviewObject(m_userContentPalette, terrainHit.point, terrainHit.normal);
                if (TMCInputManager.IsAttemptingTilePlacement())
                {
                    // A null result is treated as too little life: the life warning flashes and
                    // nothing is added to the placed list.
                    GameObject objectPlaced = objectsPalette[paletteIndex].PlaceObject(this, true);
                    if(null == objectPlaced)
                    {
                        WarnAboutInsufficientLife();
                    }
                    else
                    {
                        PlaceableLevelObject placedObject = objectPlaced.GetComponent<PlaceableLevelObject>();
                        placedObjects.Add(placedObject);
                    }
                }
            }
            else
            {
                objectsPalette[paletteIndex].EndPreviewObject();
            }
        }

        SetReticleHelpText(place, remove, change);
    }

    /// <summary>
    /// Defers a story's removal to the next OnPlacementModeEnd.
    /// </summary>
    public void QueuePlacedStoryForRemoval(LevelStory storyToRemove)
    {
        m_PlacedStoriesToRemove.Add(storyToRemove);
    }

    /// <summary>
    /// Flashes the life warning for one second of real time.
    /// </summary>
    public void WarnAboutInsufficientLife()
    {
        StartCoroutine(InsufficientLifeWarning());
    }

    /// <summary>
    /// Casts from the screen centre, up to the game's targeting distance, against the placement
    /// layers. Only fairly flat ground is accepted: the normal's dot with up must exceed 0.8, a
    /// slope under about 36.9 degrees. A wall with a dot of 0 fails even though the ray hit it.
    /// </summary>
    public bool TerrainCastForPlacement(out RaycastHit hit)
    {
        Ray centeredMousePoint = WorldManager.s_worldCamera.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, kInputDelay));
        bool hitComplete = Physics.Raycast(centeredMousePoint, out hit, m_finalShippingGame.GetTargetingDistance(), WorldManager.s_reduxPlacementLayerMask) && Vector3.Dot(hit.normal, Vector3.up) > 0.8f;
        return hitComplete;
    }

    /// <summary>
    /// Writes three help lines for the input device in use. A line is shown only when its text is
    /// non-empty, and the other device's lines are hidden. Mouse lines lead with the left and right
    /// button names and the wheel or cycle key; pad lines lead with a bare colon, except the change
    /// line, which names the cycle input.
    /// </summary>
    public void SetReticleHelpText(string placeHelp, string removeHelp, string changeHelp)
    {
        bool isUsingMouseKB = TMCInputManager.IsUsingMouseAndKeyboard();

        if (isUsingMouseKB)
        {
            m_reticleHelpTextPlace.text = TMCInputMapping.GetKeyName(KeyCode.Mouse0) + ":" + placeHelp;
            m_reticleHelpTextRemove.text = TMCInputMapping.GetKeyName(KeyCode.Mouse1) + ":" + removeHelp;
            m_reticleHelpTextChange.text = TMCStrings.MOUSE_WHEEL + "/" + TMCInputManager.s_inputMappingCycleEquipment.GetInputName(true, false) + ":" + changeHelp;
        }
        else
        {
            m_reticleHelpTextPlaceGamePad.text = ":" + placeHelp;
            m_reticleHelpTextRemoveGamePad.text = ":" + removeHelp;
            m_reticleHelpTextChangeGamePad.text = TMCInputManager.s_inputMappingCycleEquipment.GetInputName(false, false) + ":" + changeHelp;
        }

        m_reticleHelpTextPlace.gameObject.SetActive(isUsingMouseKB && placeHelp.Length > 0);
        m_reticleHelpTextRemove.gameObject.SetActive(isUsingMouseKB && removeHelp.Length > 0);
        m_reticleHelpTextChange.gameObject.SetActive(isUsingMouseKB && changeHelp.Length > 0);

        m_reticleHelpTextPlaceGamePad.gameObject.SetActive(!isUsingMouseKB && placeHelp.Length > 0);
        m_reticleHelpTextRemoveGamePad.gameObject.SetActive(!isUsingMouseKB && removeHelp.Length > 0);
        m_reticleHelpTextChangeGamePad.gameObject.SetActive(!isUsingMouseKB && changeHelp.Length > 0);
    }

    /// <summary>
    /// Runs only after SetControlsUIActive turned it on. Shows the help panel for the device in
    /// use; the up and down lines appear only while the body can fly, and the walk/fly line offers
    /// walk mode when flying and fly mode otherwise.
    /// </summary>
    public void RefreshControlsUI()
    {
        if(!m_controlsUIActive)
        {
            return;
        }

        bool bodyCanFly = WorldManager.s_PlayerBody.CanFly();

        bool isUsingMouseKB = TMCInputManager.IsUsingMouseAndKeyboard();
        m_UIControlsGamepad.SetActive(!isUsingMouseKB);
        m_UIControls.SetActive(isUsingMouseKB);

        if (isUsingMouseKB)
        {
            m_UIControlHelpUp.gameObject.SetActive(bodyCanFly);
            m_UIControlHelpDown.gameObject.SetActive(bodyCanFly);
            if(bodyCanFly)
            {
                m_UIControlHelpUp.text = TMCStrings.SPACE + ":" + TMCStrings.UP;
                m_UIControlHelpDown.text = "C:" + TMCStrings.DOWN;
                m_UIControlHelpWalkFly.text = "R:" + TMCStrings.HELPTEXT_WALKMODE;
            }
            else
            {
                m_UIControlHelpWalkFly.text = "R:" + TMCStrings.HELPTEXT_FLYMODE;
            }
        }
        else
        {
            m_UIControlHelpUpGamepad.gameObject.SetActive(bodyCanFly);
            m_UIControlHelpDownGamepad.gameObject.SetActive(bodyCanFly);
            if(bodyCanFly)
            {
                m_UIControlHelpUpGamepad.text = ":" + TMCStrings.UP;
                m_UIControlHelpDownGamepad.text = ":" + TMCStrings.DOWN;
                m_UIControlHelpWalkFlyGamepad.text = ":" + TMCStrings.HELPTEXT_WALKMODE;
            }
            else
            {
                m_UIControlHelpWalkFlyGamepad.text = ":" + TMCStrings.HELPTEXT_FLYMODE;
            }
        }
    }

    /// <summary>
    /// Turning this off hides both panels at once, since RefreshControlsUI stops updating them
    /// while inactive.
    /// </summary>
    public void SetControlsUIActive(bool on)
    {
        m_controlsUIActive = on;
        if(!on)
        {
            // this should be sufficient for ensuring hide on state transition
            m_UIControls.SetActive(false);
            m_UIControlsGamepad.SetActive(false);
        }
    }

    /// <summary>
    /// Chooses the tile exit the camera looks most directly toward, by the dot of the view
    /// direction with the unit vector to each exit; with dots 0.2 and 0.9, the second exit wins.
    /// bestDot starts at -2, below any possible dot, so the first exit is always taken. A tile with
    /// no exits yields null and index -1.
    /// </summary>
    private Transform GetOutConnection(LevelTile tile,out int outConnectionIndex)
    {
        Vector3 forwardCam = (WorldManager.s_worldCamera.transform.forward).normalized;
        List<Transform> outConnections = tile.m_OutConnection;

        float bestDot = -2f;
        Transform bestOutConnection = null;
        int numConnections = outConnections.Count;
        outConnectionIndex = -1;
        for (int cIndex = 0; cIndex < numConnections; ++cIndex)
        {
            Vector3 octToConnection = (outConnections[cIndex].position - WorldManager.s_worldCamera.transform.position).normalized;
            float dot = Vector3.Dot(octToConnection, forwardCam);
            if (dot > bestDot)
            {
                bestOutConnection = outConnections[cIndex];
                bestDot = dot;
                outConnectionIndex = cIndex;
            }
        }
        return bestOutConnection;
    }

    /// <summary>
    /// From spectating, either leaves the coda playthrough or returns to creature placement and
    /// calls GetEditVOReadyImmediate.
    /// </summary>
    public void CancelSpectatorMode()
    {
        if(m_finalShippingGame.m_codaIsPlayingGame)
        {
            m_finalShippingGame.ExitCodaPlaythrough();
        }
        else
        {
            ForceCreaturePlacement();
            m_finalShippingGame.GetEditVOReadyImmediate();
        }
    }

    /// <summary>
    /// Puts both cameras on half-resolution textures in the player window, re-enabling the pro
    /// camera and re-activating the false face canvas's parent if it was hidden. The animator runs
    /// on unscaled time so window animations play even at a time scale of zero. Pending triggers
    /// are reset before ShrinkView, and the pro view starts minimized.
    /// </summary>
    public void EnterWindowedMode()
    {
        if(!m_proFalseFaceCanvas.transform.parent.gameObject.activeSelf)
        {
            m_proFalseFaceCanvas.transform.parent.gameObject.SetActive(true);
        }

        if (m_cameraTexture)
        {
            m_cameraTexture.Release();
        }
        if (m_proCameraTexture)
        {
            m_proCameraTexture.Release();
        }

        m_proCamera.enabled = true;
        m_proFalseFaceCanvas.enabled = true;

        m_cameraTexture = new RenderTexture(Screen.width / 2, Screen.height / 2, 0);
        m_cameraTexture.filterMode = FilterMode.Point;
        m_playerCamera.targetTexture = m_cameraTexture;

        m_proCamera.aspect = 1.6f;
        m_playerWindow.GetComponentInChildren<RawImage>().texture = m_cameraTexture;
        m_proCameraTexture = new RenderTexture(Screen.width / 2, Screen.height / 2, 0);
        m_proCameraTexture.filterMode = FilterMode.Point;
        m_proCamera.targetTexture = m_proCameraTexture;
        m_proScreen.texture = m_proCameraTexture;

        Animator windowAnimator = m_playerWindow.GetComponent<Animator>();
        windowAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        windowAnimator.ResetTrigger("ShrinkView");
        windowAnimator.ResetTrigger("ExpandView");
        windowAnimator.SetTrigger("ShrinkView");

        m_playerWindow.enabled = true;
        m_windowCamera.enabled = true;

        //We want the screen small when initialized
        m_proViewMaximized = false;
        m_proViewMinMaxButtonLabel.text = TMCStrings.MAXIMIZE;
    }

    /// <summary>
    /// Coda variant: hides the false face canvas's parent object, then sizes the textures as
    /// MaximizeProView does. It jumps the animator straight into the MaximizePro state with Play
    /// instead of a trigger, so no transition plays.
    /// </summary>
    public void EnterCodaWindowedMode()
    {
        m_proCamera.enabled = true;
        m_proFalseFaceCanvas.enabled = true;
        m_proFalseFaceCanvas.transform.parent.gameObject.SetActive(false);

        m_proViewMaximized = true;
        m_proViewMinMaxButtonLabel.text = TMCStrings.MINIMIZE;

        if (!m_proFalseFaceCanvas.enabled)
        {
            m_proFalseFaceCanvas.enabled = true;
        }

        Animator windowAnimator = m_playerWindow.GetComponent<Animator>();

        //maximize main player camera
        if (m_cameraTexture)
        {
            m_cameraTexture.Release();
        }

        m_cameraTexture = new RenderTexture(Screen.width / 4, Screen.height / 4, 0);
        m_cameraTexture.filterMode = FilterMode.Point;
        m_playerCamera.targetTexture = m_cameraTexture;
        m_playerWindow.GetComponentInChildren<RawImage>().texture = m_cameraTexture;

        //maximize the pro camera
        if (m_proCameraTexture)
        {
            m_proCameraTexture.Release();
        }

        m_proCameraTexture = new RenderTexture(Screen.width, Screen.height, 0);
        m_proCamera.targetTexture = m_proCameraTexture;
        m_proCameraTexture.filterMode = FilterMode.Point;
        m_proCamera.ResetAspect();
        m_proScreen.texture = m_proCameraTexture;

        windowAnimator.ResetTrigger("ShrinkView");
        windowAnimator.ResetTrigger("ExpandView");
        windowAnimator.Play("MaximizePro");
        
        m_playerWindow.enabled = true;
        m_windowCamera.enabled = true;
    }

    /// <summary>
    /// Gives the player camera a full-resolution texture and the pro camera a half-resolution one,
    /// then clears pending triggers and fires ExpandView.
    /// </summary>
    public void ExitWindowedMode()
    {
        m_playerWindow.enabled = true;
        m_windowCamera.enabled = true;

        if (m_cameraTexture)
        {
            m_cameraTexture.Release();
            m_proCameraTexture.Release();
        }

        m_cameraTexture = new RenderTexture(Screen.width, Screen.height, 0);
        m_cameraTexture.filterMode = FilterMode.Point;
        m_playerCamera.targetTexture = m_cameraTexture;
        m_playerWindow.GetComponentInChildren<RawImage>().texture = m_cameraTexture;

        m_proCameraTexture = new RenderTexture(Screen.width / 2, Screen.height / 2, 0);
        m_proCamera.targetTexture = m_proCameraTexture;
        m_proScreen.texture = m_proCameraTexture;

        Animator windowAnimator = m_playerWindow.GetComponent<Animator>();
        windowAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        windowAnimator.ResetTrigger("ShrinkView");
        windowAnimator.ResetTrigger("ExpandView");
        windowAnimator.ResetTrigger("MaximizePro");
        windowAnimator.SetTrigger("ExpandView");
    }

    /// <summary>
    /// Shows the tile warning for one second, counted down each frame with GetSafeDeltaRealTime.
    /// </summary>
    private IEnumerator DeadEndWarning()
    {
        m_tileWarning.enabled = true;
        float timer = 1.0f;
        while (timer > 0)
        {
            timer -= UtilityMethods.GetSafeDeltaRealTime();
            yield return null;
        }
        m_tileWarning.enabled = false;
    }

    /// <summary>
    /// Same one-second display for the life warning.
    /// </summary>
    private IEnumerator InsufficientLifeWarning()
    {
        m_lifeWarning.enabled = true;
        float timer = 1.0f;
        while (timer > 0)
        {
            timer -= UtilityMethods.GetSafeDeltaRealTime();
            yield return null;
        }
        m_lifeWarning.enabled = false;
    }

    /// <summary>
    /// Applies one cycle step per press. Left steps back with wrap (0 becomes count-1) and right
    /// steps forward modulo count; each records the direction in m_cycleUpwards and inhibits input
    /// for kInputDelay. Returns whether a step happened.
    /// </summary>
    private bool CycleTileChoice()
    {
        if (TMCInputManager.IsAttemptingTileCycleLeft())
        {
            TMCInputManager.InhibitInput(kInputDelay, true);
            m_currentTileIndex -= 1;
            if (m_currentTileIndex < 0)
            {
                m_currentTileIndex = m_LevelTilePalette.Count - 1;
            }
            m_cycleUpwards = false;
            return true;
        }
        else if (TMCInputManager.IsAttemptingTileCycleRight())
        {
            TMCInputManager.InhibitInput(kInputDelay, true);
            m_currentTileIndex = (m_currentTileIndex + 1) % m_LevelTilePalette.Count;
            m_cycleUpwards = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Previews the tile at the last tile's current exit, recomputing the exit if it was cleared;
    /// for the first tile it uses m_StartTransform and makes sure the start highlight exists. The
    /// tile is hidden right after, and CheckCurrentTileForCollision shows it on a frame where it is
    /// not blocked.
    /// </summary>
    private void TilePreviewRefresh(LevelTile tile)
    {
        if (m_LastTile)
        {
            if (!m_CurrentOutConnection)
            {
                m_CurrentOutConnection = GetOutConnection(m_LastTile,out m_CurrentOutConnectionIndex);
            }
            tile.PreviewTile(m_CurrentOutConnection.position, m_CurrentOutConnection.rotation);
        }
        else
        {
            tile.PreviewTile(m_StartTransform.position, m_StartTransform.rotation);
            PlaceStartObject();
        }
        tile.HideTile();
    }

    /// <summary>
    /// Ends a tile's preview and forgets both exits, so the next refresh recomputes the exit.
    /// </summary>
    private void TilePreviewOff(LevelTile tile)
    {
        tile.EndPreviewTile();
        m_CurrentOutConnection = null;
        m_previousOutConnection = null;
    }

    /// <summary>
    /// Returns the first endcap tile of the given theme from the main palette, or null.
    /// </summary>
    public LevelTile GetRelevantEndcap(TileTheme theme)
    {
        m_tileIterator = m_LevelTilePalette.GetEnumerator();
        while(m_tileIterator.MoveNext())
        {
            LevelTile currentTile = m_tileIterator.Current;
            if(currentTile.m_tileTheme == theme 
                && currentTile.m_endCap)
            {
                return currentTile;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first dead end of the given theme, or null.
    /// </summary>
    public LevelTile GetDeadEnd(TileTheme theme)
    {
        m_tileIterator = m_deadEndPalette.GetEnumerator();
        while(m_tileIterator.MoveNext())
        {
            LevelTile currentTile = m_tileIterator.Current;
            if (currentTile.m_tileTheme == theme)
            {
                return currentTile;
            }
        }
        return null;
    }

    /// <summary>
    /// Places the previewed tile. It re-checks collision and shows the dead end warning if blocked.
    /// Otherwise it tells the previous tile which exit was used, keeps the copy PlaceTile returns
    /// as the new last tile, and picks that tile's facing exit.
    /// </summary>
    private void CommitTile()
    {
        LevelTile tileToPlace = m_LevelTilePalette[m_currentTileIndex];

        bool blockedByTile = TileCollidesWithGeo(tileToPlace, false, m_CurrentOutConnection);
        if (blockedByTile)
        {
            StartCoroutine(DeadEndWarning());
            return;
        }

        if(null != m_LastTile)
        {
            m_LastTile.SetConnectingIndex(m_CurrentOutConnectionIndex);
        }

        m_LastTile = tileToPlace.PlaceTile();
        m_PlacedTiles.Add(m_LastTile);

        m_CurrentOutConnection = GetOutConnection(m_LastTile, out m_CurrentOutConnectionIndex);
    }

    /// <summary>
    /// Undoes the newest tile. Unity defers Destroy to the end of the frame, so the removed tile's
    /// m_paletteIndex can still be read to put the preview back on the same palette entry. The
    /// previous tile becomes last again, with its exit re-chosen and its endcaps cleared; removing
    /// the only tile returns the preview to the start.
    /// </summary>
    private void RemoveTile()
    {
        if (null == m_LastTile)
        {
            return;
        }

        GameObject lastTileObject = m_LastTile.gameObject;
        m_PlacedTiles.Remove(m_LastTile);
        Destroy(lastTileObject);

        int numPlacedTiles = m_PlacedTiles.Count;
        if (numPlacedTiles > 0)
        {
            m_currentTileIndex = m_LastTile.m_paletteIndex;
            m_LastTile = m_PlacedTiles[numPlacedTiles - 1];
            m_CurrentOutConnection = GetOutConnection(m_LastTile, out m_CurrentOutConnectionIndex);
            m_LastTile.ClearEndCaps();
        }
        else
        {
            m_LastTile = null;
            m_CurrentOutConnection = null;
        }
    }

    /// <summary>
    /// Moves the tile onto a connection and tests its collider bounds, which are axis-aligned world
    /// boxes, against every placed tile except the last and against their held endcaps. The last
    /// tile is skipped because the new tile touches it at the joint. The first overlap returns
    /// true. The endcap path uses the given connection; the normal path uses
    /// m_CurrentOutConnection, recomputed when null. With no last tile nothing is tested and the
    /// result is false, so the first tile at the start is always accepted.
    /// </summary>
    public bool TileCollidesWithGeo(LevelTile tile, bool isEndcap, Transform connection)
    {
        if (isEndcap)
        {
            tile.transform.position = connection.position;
            tile.transform.rotation = connection.rotation;
            UtilityMethods.Assert(tile.gameObject.activeSelf, "collider.bounds is zeroed and useless when the checked tile is not active", tile.gameObject);
            Bounds replacementBounds = tile.collider.bounds;
            UtilityMethods.Assert(replacementBounds.extents.sqrMagnitude > 0f, "this tile has zero extents on its collider bounds", tile.gameObject);

            m_tileIterator = m_PlacedTiles.GetEnumerator();
            while (m_tileIterator.MoveNext())
            {
                LevelTile tileSelected = m_tileIterator.Current;
                if (tileSelected == m_LastTile)
                {
                    continue;
                }

                if (replacementBounds.Intersects(tileSelected.collider.bounds))
                {
                    return true;
                }
                if (tileSelected.m_heldEndcaps.Count > 0)
                {
                    m_endCapIterator = tileSelected.m_heldEndcaps.GetEnumerator();
                    while (m_endCapIterator.MoveNext())
                    {
                        LevelTile subCap = m_endCapIterator.Current;
                        if (replacementBounds.Intersects(subCap.collider.bounds))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        if (!m_CurrentOutConnection)
        {
            if (m_LastTile)
            {
                m_CurrentOutConnection = GetOutConnection(m_LastTile, out m_CurrentOutConnectionIndex);
            }
            else
            {
                return false;
            }
        }
        if (m_LastTile && !isEndcap)
        {
            tile.transform.position = m_CurrentOutConnection.position;
            tile.transform.rotation = m_CurrentOutConnection.rotation;
            UtilityMethods.Assert(tile.gameObject.activeSelf, "collider.bounds is zeroed and useless when the checked tile is not active", tile.gameObject);
            Bounds replacementBounds = tile.collider.bounds;
            UtilityMethods.Assert(replacementBounds.extents.sqrMagnitude > 0f, "this tile has zero extents on its collider bounds", tile.gameObject);

            m_tileIterator = m_PlacedTiles.GetEnumerator();
            while (m_tileIterator.MoveNext())
            {
                LevelTile tileSelected = m_tileIterator.Current;
                if (tileSelected == m_LastTile)
                {
                    continue;
                }

                if (replacementBounds.Intersects(tileSelected.collider.bounds))
                {
                    return true;
                }
                if (tileSelected.m_heldEndcaps.Count > 0)
                {
                    m_endCapIterator = tileSelected.m_heldEndcaps.GetEnumerator();
                    while(m_endCapIterator.MoveNext())
                    {
                        LevelTile subCap = m_endCapIterator.Current;
                        if (replacementBounds.Intersects(subCap.collider.bounds))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Capacity must be positive because UpdateVisibleLife divides by it.
    /// </summary>
    public void SetLifeCapacity(int desiredCapacity)
    {
        UtilityMethods.Assert(desiredCapacity > 0, "SetMemoryCapacity to 0 will cause divide by zero down the line", this.gameObject);
        m_memoryCapacity = desiredCapacity;
    }

    public int GetLifeCapacity()
    {
        return m_memoryCapacity;
    }

    public int GetAvailableLife()
    {
        return m_availableMemory;
    }

    public void SetAvailableLife(int desiredAllocation)
    {
        m_availableMemory = desiredAllocation;
    }

    /// <summary>
    /// Spends life only if enough is left: with 100 available, a request of 30 succeeds and leaves
    /// 70, while a request of 80 after that fails and leaves 70 untouched.
    /// </summary>
    public bool LifeMalloc(int desiredMemory)
    {
        if (desiredMemory > m_availableMemory)
        {
            return false;
        }
        m_availableMemory -= desiredMemory;
        return true;
    }

    /// <summary>
    /// Returns life, clamped so the balance never exceeds capacity: with a capacity of 1024 and
    /// 1000 available, freeing 50 gives 1024.
    /// </summary>
    public void LifeFree(int desiredMemory)
    {
        m_availableMemory += desiredMemory;
        if (m_availableMemory > m_memoryCapacity)
        {
            m_availableMemory = m_memoryCapacity;
        }
    }

    /// <summary>
    /// Eases the slider toward the share of capacity still available, treating a negative balance
    /// as zero. With 256 of 1024 left the target is 0.25; at 60 fps each frame closes 3/60 = 0.05
    /// of the remaining gap.
    /// </summary>
    private void UpdateVisibleLife(float deltaSeconds)
    {
        int safeAvailableMemory = System.Math.Max(0, m_availableMemory);
        float usedProportion = (float)safeAvailableMemory / (float)m_memoryCapacity;
        float lerpProp = Mathf.Min(1.0f, 3.0f * deltaSeconds);
        m_visibleLifePercent = Mathf.Lerp(m_visibleLifePercent, usedProportion, lerpProp);
        m_availableLifeSlider.value = m_visibleLifePercent;
    }

    /// <summary>
    /// The layout component's own transform is not part of its save data.
    /// </summary>
    public bool ShouldSaveLoadTheTransform()
    {
        return false;
    }

    /// <summary>
    /// Tags have the form instance.property; e.g. Layout and m_PlacedTiles3 give
    /// Layout.m_PlacedTiles3.
    /// </summary>
    public string CreateSaveTag(string savedInstanceID, string propertyName)
    {
        string tag = savedInstanceID + '.' + propertyName;
        return tag;
    }

    /// <summary>
    /// Shared scratch list for palette indices during save and load; LoadComponent replaces it with
    /// each list it reads.
    /// </summary>
    private static List<int> s_scratchIntList = new List<int>();
    private static List<int>.Enumerator s_scratchIntListIterator;
    /// <summary>
    /// For each of the six placed lists, saves every object under the list name plus its position
    /// (m_PlacedTiles0, m_PlacedTiles1, ...), then the list of palette indices under the bare list
    /// name. LoadComponent reads the same tags in the same order, so a renamed tag no longer
    /// matches earlier saves.
    /// </summary>
    public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
    {
        // always save lists.. even if empty, because if they're not present, the
        // loading code can't tell that this is a Data-initialized file, vs the ancient directory-based files.

        {
            m_tileIterator = m_PlacedTiles.GetEnumerator();
            s_scratchIntList.Clear();
            int tileSaveIndex = 0;
            while(m_tileIterator.MoveNext())
            {
                LevelTile placedTile = m_tileIterator.Current;
                s_scratchIntList.Add(placedTile.m_paletteIndex);
                placedTile.SaveComponent(activeWriter, CreateSaveTag(savedInstanceID, "m_PlacedTiles" + tileSaveIndex));
                ++tileSaveIndex;
            }
            activeWriter.Write<int>(s_scratchIntList, CreateSaveTag(savedInstanceID, "m_PlacedTiles"));
        }

        {
            m_placeableObjectIterator = m_PlacedSpawners.GetEnumerator();
            s_scratchIntList.Clear();
            int spawnerSaveIndex = 0;
            while(m_placeableObjectIterator.MoveNext())
            {
                PlaceableLevelObject spawner = m_placeableObjectIterator.Current;
                s_scratchIntList.Add(spawner.m_paletteIndex);
                spawner.SaveComponent(activeWriter, CreateSaveTag(savedInstanceID, "m_PlacedSpawners" + spawnerSaveIndex));
                ++spawnerSaveIndex;
            }
            activeWriter.Write<int>(s_scratchIntList, CreateSaveTag(savedInstanceID, "m_PlacedSpawners"));
        }

        {
            m_placeableObjectIterator = m_PlacedTreasures.GetEnumerator();
            s_scratchIntList.Clear();
            int treasureSaveIndex = 0;
            while (m_placeableObjectIterator.MoveNext())
            {
                PlaceableLevelObject treasure = m_placeableObjectIterator.Current;
                s_scratchIntList.Add(treasure.m_paletteIndex);
                treasure.SaveComponent(activeWriter, CreateSaveTag(savedInstanceID, "m_PlacedTreasures" + treasureSaveIndex));
                ++treasureSaveIndex;
            }
            activeWriter.Write<int>(s_scratchIntList, CreateSaveTag(savedInstanceID, "m_PlacedTreasures"));
        }
        {
            m_placeableObjectIterator = m_PlacedHealth.GetEnumerator();
            s_scratchIntList.Clear();
            int healthSaveIndex = 0;
            while (m_placeableObjectIterator.MoveNext())
            {
                PlaceableLevelObject health = m_placeableObjectIterator.Current;
                s_scratchIntList.Add(health.m_paletteIndex);
                health.SaveComponent(activeWriter, CreateSaveTag(savedInstanceID, "m_PlacedHealth" + healthSaveIndex));
                ++healthSaveIndex;
            }
            activeWriter.Write<int>(s_scratchIntList, CreateSaveTag(savedInstanceID, "m_PlacedHealth"));
        }
        {
            m_placeableObjectIterator = m_PlacedMusicTriggers.GetEnumerator();
            s_scratchIntList.Clear();
            int musicSaveIndex = 0;
            while (m_placeableObjectIterator.MoveNext())
            {
                PlaceableLevelObject music = m_placeableObjectIterator.Current;
                s_scratchIntList.Add(music.m_paletteIndex);
                music.SaveComponent(activeWriter, CreateSaveTag(savedInstanceID, "m_PlacedMusicTriggers" + musicSaveIndex));
                ++musicSaveIndex;
            }
            activeWriter.Write<int>(s_scratchIntList, CreateSaveTag(savedInstanceID, "m_PlacedMusicTriggers"));
        }
        {
            m_placeableObjectIterator = m_PlacedStories.GetEnumerator();
            s_scratchIntList.Clear();
            int storySaveIndex = 0;
            while (m_placeableObjectIterator.MoveNext())
            {
                PlaceableLevelObject story = m_placeableObjectIterator.Current;
                s_scratchIntList.Add(story.m_paletteIndex);
                story.SaveComponent(activeWriter, CreateSaveTag(savedInstanceID, "m_PlacedStories" + storySaveIndex));
                ++storySaveIndex;
            }
            activeWriter.Write<int>(s_scratchIntList, CreateSaveTag(savedInstanceID, "m_PlacedStories"));
        }
    }

    /// <summary>
    /// Returns to an empty layout. Sends the player home and resets the tile tool to its initial
    /// state. Destroys the placed tiles, which also removes the exit highlight parented to the last
    /// one, and removes every placed object before clearing the lists. Palettes, palette selections
    /// and the start highlight are kept.
    /// </summary>
    public void ClearLayout()
    {
        WorldManager.s_PlayerBody.SetSkyBastardWalkMode (false);
        m_isGoingHome = true;

        m_currentTileIndex = 1;
        m_previousTileIndex = 0;
        m_cycleUpwards = true;

        m_CurrentOutConnection = null;
        m_previousOutConnection = null;
        m_LastTile = null;
        m_numSuccessiveCollisionTileCheckFails = 0;

        m_finishCap = null;

        m_tileIterator = m_PlacedTiles.GetEnumerator();
        while (m_tileIterator.MoveNext())
        {
            Destroy(m_tileIterator.Current.gameObject);
        }
        m_PlacedTiles.Clear();

        m_placeableObjectIterator = m_PlacedSpawners.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            m_placeableObjectIterator.Current.RemoveObject();
        }
        m_PlacedSpawners.Clear();

        m_placeableObjectIterator = m_PlacedTreasures.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            m_placeableObjectIterator.Current.RemoveObject();
        }
        m_PlacedTreasures.Clear();

        m_placeableObjectIterator = m_PlacedHealth.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            m_placeableObjectIterator.Current.RemoveObject();
        }
        m_PlacedHealth.Clear();

        m_placeableObjectIterator = m_PlacedMusicTriggers.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            m_placeableObjectIterator.Current.RemoveObject();
        }
        m_PlacedMusicTriggers.Clear();

        m_placeableObjectIterator = m_PlacedStories.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            m_placeableObjectIterator.Current.RemoveObject();
        }
        m_PlacedStories.Clear();
    }

    /// <summary>
    /// Loading always starts from an empty layout.
    /// </summary>
    public void PreLoadComponent()
    {
        ClearLayout();
    }

    /// <summary>
    /// Rebuilds each placed list from its saved palette indices, in the order SaveComponent wrote
    /// them. Each index picks a palette template; a copy is made and then given its own saved data
    /// by position. Tile templates are shown only around PlaceTile and hidden again, and objects
    /// use PlaceObject with false, where interactive placement passes true. The palettes must
    /// already be built, since the indices go straight into them.
    /// </summary>
    public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
    {
        {
            s_scratchIntList = activeReader.ReadList<int>(CreateSaveTag(savedInstanceID, "m_PlacedTiles"));
            s_scratchIntListIterator = s_scratchIntList.GetEnumerator();
            int loadcounter = 0;
            while(s_scratchIntListIterator.MoveNext())
            {
                LevelTile retiled = m_LevelTilePalette[s_scratchIntListIterator.Current];
                retiled.ShowTile();
                LevelTile placedTile = retiled.PlaceTile();
                retiled.HideTile();

                placedTile.PreLoadComponent();
                placedTile.LoadComponent(activeReader, CreateSaveTag(savedInstanceID, "m_PlacedTiles" + loadcounter));

                m_PlacedTiles.Add(placedTile);
                ++loadcounter;
            }
        }
        {
            s_scratchIntList = activeReader.ReadList<int>(CreateSaveTag(savedInstanceID, "m_PlacedSpawners"));
            s_scratchIntListIterator = s_scratchIntList.GetEnumerator();
            PlaceableLevelObject loaded;
            int loadcounter = 0;
            while(s_scratchIntListIterator.MoveNext())
            {
                loaded = m_LevelSpawnerPalette[s_scratchIntListIterator.Current].PlaceObject(this, false).GetComponent<PlaceableLevelObject>();
                loaded.PreLoadComponent();
                loaded.LoadComponent(activeReader, CreateSaveTag(savedInstanceID, "m_PlacedSpawners" + loadcounter));
                m_PlacedSpawners.Add(loaded);
                ++loadcounter;
            }
        }
        {
            s_scratchIntList = activeReader.ReadList<int>(CreateSaveTag(savedInstanceID, "m_PlacedTreasures"));
            s_scratchIntListIterator = s_scratchIntList.GetEnumerator();
            PlaceableLevelObject loaded;
            int loadcounter = 0;
            while (s_scratchIntListIterator.MoveNext())
            {
                loaded = m_LevelTreasurePalette[s_scratchIntListIterator.Current].PlaceObject(this, false).GetComponent<PlaceableLevelObject>();
                loaded.PreLoadComponent();
                loaded.LoadComponent(activeReader, CreateSaveTag(savedInstanceID, "m_PlacedTreasures" + loadcounter));
                m_PlacedTreasures.Add(loaded);
                ++loadcounter;
            }
        }
        {
            s_scratchIntList = activeReader.ReadList<int>(CreateSaveTag(savedInstanceID, "m_PlacedHealth"));
            s_scratchIntListIterator = s_scratchIntList.GetEnumerator();
            PlaceableLevelObject loaded;
            int loadcounter = 0;
            while (s_scratchIntListIterator.MoveNext())
            {
                loaded = m_LevelHealthPalette[s_scratchIntListIterator.Current].PlaceObject(this, false).GetComponent<PlaceableLevelObject>();
                loaded.PreLoadComponent();
                loaded.LoadComponent(activeReader, CreateSaveTag(savedInstanceID, "m_PlacedHealth" + loadcounter));
                m_PlacedHealth.Add(loaded);
                ++loadcounter;
            }
        }
        {
            s_scratchIntList = activeReader.ReadList<int>(CreateSaveTag(savedInstanceID, "m_PlacedMusicTriggers"));
            s_scratchIntListIterator = s_scratchIntList.GetEnumerator();
            PlaceableLevelObject loaded;
            int loadcounter = 0;
            while (s_scratchIntListIterator.MoveNext())
            {
                loaded = m_LevelMusicTriggerPalette[s_scratchIntListIterator.Current].PlaceObject(this, false).GetComponent<PlaceableLevelObject>();
                loaded.PreLoadComponent();
                loaded.LoadComponent(activeReader, CreateSaveTag(savedInstanceID, "m_PlacedMusicTriggers" + loadcounter));
                m_PlacedMusicTriggers.Add(loaded);
                ++loadcounter;
            }
        }
        {
            s_scratchIntList = activeReader.ReadList<int>(CreateSaveTag(savedInstanceID, "m_PlacedStories"));
            s_scratchIntListIterator = s_scratchIntList.GetEnumerator();
            PlaceableLevelObject loaded;
            int loadcounter = 0;
            while (s_scratchIntListIterator.MoveNext())
            {
                loaded = m_LevelStoryPalette[s_scratchIntListIterator.Current].PlaceObject(this, false).GetComponent<PlaceableLevelObject>();
                loaded.PreLoadComponent();
                loaded.LoadComponent(activeReader, CreateSaveTag(savedInstanceID, "m_PlacedStories" + loadcounter));
                m_PlacedStories.Add(loaded);
                ++loadcounter;
            }
        }
    }

    /// <summary>
    /// Finishes a load. Ensures the start highlight exists, post-loads tiles in order so m_LastTile
    /// ends as the final one, and post-loads all objects. Unless the tile tool is active, it seals
    /// the path through OnTileCompletion. It then hides the placement canvas for the coda
    /// playthrough, or moves to LifeTally.
    /// </summary>
    public void PostLoadComponent()
    {
        PlaceStartObject();

        m_tileLoadIterator = m_PlacedTiles.GetEnumerator();
        m_LastTile = null;
        while (m_tileLoadIterator.MoveNext())
        {
            m_LastTile = m_tileLoadIterator.Current;
            m_LastTile.PostLoadComponent();
        }

        m_placeableObjectIterator = m_PlacedSpawners.GetEnumerator();
        PlaceableLevelObject placedObject;
        while (m_placeableObjectIterator.MoveNext())
        {
            placedObject = m_placeableObjectIterator.Current;
            placedObject.PostLoadComponent();
        }

        m_placeableObjectIterator = m_PlacedTreasures.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            placedObject = m_placeableObjectIterator.Current;
            placedObject.PostLoadComponent();
        }

        m_placeableObjectIterator = m_PlacedHealth.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            placedObject = m_placeableObjectIterator.Current;
            placedObject.PostLoadComponent();
        }

        m_placeableObjectIterator = m_PlacedMusicTriggers.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            placedObject = m_placeableObjectIterator.Current;
            placedObject.PostLoadComponent();
        }

        m_placeableObjectIterator = m_PlacedStories.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            placedObject = m_placeableObjectIterator.Current;
            placedObject.PostLoadComponent();
        }

        if (m_currentPlacementMode != PlacementMode.Tiles)
        {
            OnTileCompletion();
        }

        if(m_finalShippingGame.m_codaIsPlayingGame)
        {
            m_PlacementCanvas.SetActive(false);
        }
        else
        {
            SetPlacementMode(PlacementMode.LifeTally);
        }
    }

    /// <summary>
    /// Sums the current life cost of every placed object across the five object lists; tiles are
    /// not counted.
    /// </summary>
    public int GetAllocatedLifeCost()
    {
        int allocatedLifeCost = 0;

        m_placeableObjectIterator = m_PlacedSpawners.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            allocatedLifeCost += m_placeableObjectIterator.Current.GetCurrentAllocatedLifeCost();
        }
        
        m_placeableObjectIterator = m_PlacedTreasures.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            allocatedLifeCost += m_placeableObjectIterator.Current.GetCurrentAllocatedLifeCost();
        }

        m_placeableObjectIterator = m_PlacedHealth.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            allocatedLifeCost += m_placeableObjectIterator.Current.GetCurrentAllocatedLifeCost();
        }

        m_placeableObjectIterator = m_PlacedMusicTriggers.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            allocatedLifeCost += m_placeableObjectIterator.Current.GetCurrentAllocatedLifeCost();
        }

        m_placeableObjectIterator = m_PlacedStories.GetEnumerator();
        while (m_placeableObjectIterator.MoveNext())
        {
            allocatedLifeCost += m_placeableObjectIterator.Current.GetCurrentAllocatedLifeCost();
        }

        return allocatedLifeCost;
    }

    /// <summary>
    /// Closes the tile phase. It caps all open exits of the last tile and places the goal at the
    /// transform that returns, turns off every tile preview, swaps the builder canvas for the
    /// placement canvas, hides the reticle, and flags the shipping game to build paths.
    /// </summary>
    public void OnTileCompletion()
    {
        Transform endTransform = null;

        if (null != m_LastTile)
        {
            endTransform = m_LastTile.CapAllConnections();
        }

        PlaceEndMarker(endTransform);

        m_tilePaletteIterator = m_LevelTilePalette.GetEnumerator();
        while(m_tilePaletteIterator.MoveNext())
        {
            TilePreviewOff(m_tilePaletteIterator.Current);
        }

        m_BuilderCanvas.SetActive(false);
        m_PlacementCanvas.SetActive(true);
        ActivatePlayerReduxReticle(false);
        m_finalShippingGame.m_needToBuildPaths = true;
    }

    /// <summary>
    /// Does nothing for a null transform, as with an empty layout. Otherwise it moves the goal to
    /// the end, creates the exit highlight once and parents it to the last tile, and sets the end
    /// marker 10 units above the goal.
    /// </summary>
    private void PlaceEndMarker(Transform endTransform)
    {
        if (endTransform)
        {
            m_finalShippingGame.m_endMarker.SetActive(true);
            m_goal.transform.position = endTransform.transform.position;
            if (null == m_finishCap)
            {
                m_finishCap = Instantiate(m_userContentPalette.m_exitHighlightPrefab) as GameObject;
                m_finishCap.transform.position = endTransform.position;
                m_finishCap.transform.rotation = endTransform.rotation;
                m_finishCap.transform.parent = m_LastTile.transform;
            }
            m_finalShippingGame.m_endMarker.transform.position = m_goal.transform.position + Vector3.up * 10f;
        }
    }

    /// <summary>
    /// Creates the start highlight at m_StartTransform the first time only.
    /// </summary>
    private void PlaceStartObject()
    {
        if (null == m_StartCap)
        {
            m_StartCap = Instantiate(m_userContentPalette.m_startHighlightPrefab) as GameObject;
            m_StartCap.transform.position = m_StartTransform.position;
            m_StartCap.transform.rotation = m_StartTransform.rotation;
        }
    }

    /// <summary>
    /// With 512 of 1024 available and a visible share of 0.5, this yields a tab, then Life:
    /// 512/1024 (50.0%), then a newline.
    /// </summary>
    public string GetLayoutControlDebugInfo()
    {
        string debugInfo = "\tLife: " + m_availableMemory.ToString() + '/' + m_memoryCapacity.ToString() + " (" + (100.0f * m_visibleLifePercent).ToString("0.0") + "%)\n";
        return debugInfo;
    }
}
