using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The level editor's content of 5-MenuScreenRedux, as the scene file holds it: the
/// shipping game with its states' widgets, LayoutControl with its canvases, toggles and buttons
/// wired as the scene wires them, the content palette and its prefabs, the hero, the ground.
/// </summary>
public static class EditorScene
{
    public const string kScene = "5-MenuScreenRedux";

    public static TMCFinalShippingGame Game { get { return GlobalManagers.GetInstance().GetFinalShippingGame(); } }
    public static LayoutControl Layout { get { return Game.m_LevelLayoutControl; } }

    /// <summary>Boots the redux scene with the editor content and runs until the editor is ready.</summary>
    public static void Boot(bool hasFinishedGame = false)
    {
        // a static the game sets once per process; a fresh Steam stand-in needs the request again
        TMCSteamManager.s_statsRequested = false;
        global::Game.Boot(kScene, frames: 5, content: Build);
        if (hasFinishedGame)
        {
            WorldManager.s_playerInventory.m_playerHasFinishedGame = true;
        }
        global::Game.Run(10);
    }

    /// <summary>Waits for the content button (the main menu's "play" button), clicks it and runs until tile placement.</summary>
    public static void StartEditing()
    {
        global::Game.RunUntil(() => Game.m_UserContentButton.activeSelf);
        GameObject.FindObjectOfType<UserContentButton>().Clicked();
        global::Game.RunUntil(() => Game.m_shippingGameFSM.GetCurrentGameState() is TMCShippingGameStatePlacingTiles);
        global::Game.Run(60);
    }

    public static void Press(KeyCode key, bool ctrl = false)
    {
        if (ctrl)
        {
            InputFeed.KeyDown(KeyCode.LeftControl);
        }
        InputFeed.KeyDown(key);
        global::Game.Run(1);
        InputFeed.KeyUp(key);
        if (ctrl)
        {
            InputFeed.KeyUp(KeyCode.LeftControl);
        }
        global::Game.Run(15);
    }

    /// <summary>Answers the open query dialog (Return confirms, Escape cancels).</summary>
    public static void Answer(bool confirm)
    {
        global::Game.Run(20);
        Press(confirm ? KeyCode.Return : KeyCode.Escape);
    }

    /// <summary>Places tiles with the left mouse button until the tile limit moves the editor on to the life tally.</summary>
    public static void PlaceAllTiles()
    {
        for (int i = 0; i < 20 && State() == "TMCShippingGameStatePlacingTiles"; i++)
        {
            Press(KeyCode.Mouse0);
        }
    }

    /// <summary>Moves the mouse down until the view looks down at the ground ahead, where the reticle places content.</summary>
    public static void LookDown()
    {
        for (int i = 0; i < 300 && WorldManager.s_worldCamera.transform.forward.y > -0.6f; i++)
        {
            InputFeed.SetAxis("Mouse Y", -1f);
            global::Game.Run(1);
        }
        InputFeed.SetAxis("Mouse Y", 0f);
        global::Game.Run(2);
    }

    /// <summary>Boots, gives the player's overworld progress, builds a layout of tiles and reaches creature placement.</summary>
    public static void BootAndBuildTiles()
    {
        Boot();
        BehaviorInventoryPlayer inventory = WorldManager.s_playerInventory;
        inventory.m_numAreasDiscovered = 2;
        inventory.m_numAreasTotal = 2;
        inventory.m_numAudioLogsAcquired = 1;
        inventory.m_numAudioLogsTotal = 2;
        StartEditing();
        PlaceAllTiles();
        global::Game.RunUntil(() => State() == "TMCShippingGameStatePlacingCreatures", 3000);
        Answer(true);
    }

    /// <summary>Moves the hero into the completion volume at the layout's end.</summary>
    public static void HeroReachesTheEnd()
    {
        LevelTileTrigger end = GameObject.FindObjectOfType<LevelTileTrigger>();
        Game.m_demoHero.TeleportBody(end.transform.position, Quaternion.identity, false, true);
        global::Game.Run(2);
    }

    public static void ClickOK(TMCModalTextInputScreen screen)
    {
        global::Game.Run(20);
        ((Button)GameScenes.GetField(screen, "m_okButton")).onClick.Invoke();
        global::Game.Run(2);
    }

    public static int Placed(string list)
    {
        return ((System.Collections.ICollection)GameScenes.GetField(Layout, list)).Count;
    }

    /// <summary>
    /// No script threw, but for one throw seen and left as the game has it: a removed spawner's
    /// creature, destroyed after its emptied patrol route and before that route, looks up that route.
    /// </summary>
    public static void AssertNoExceptions()
    {
        List<string> thrown = global::Game.Exceptions().FindAll(e => !e.Contains("PatrolRoute.IsCompatibleWithThisRoute"));
        Assert.True(thrown.Count == 0, string.Join("\n", global::Game.Log));
    }

    public static string State()
    {
        TMCShippingGameState state = Game.m_shippingGameFSM.GetCurrentGameState();
        return state == null ? "null" : state.GetType().Name;
    }

    public static void Build()
    {
        GameObject player = GameObject.FindWithTag("Player");
        player.transform.position = new Vector3(0f, 1f, -10f);

        GameObject ground = new GameObject("Ground");
        ground.layer = LayerMask.NameToLayer("ReduxPlacement");
        ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
        ground.transform.position = new Vector3(0f, -0.5f, 0f);

        new GameObject("MenuMarker").AddComponent<MeshRenderer>();
        new GameObject("MenuInput").AddComponent<MenuInput>();
        new GameObject("Astar").AddComponent<AstarPath>();

        // the editor's text input dialogs use the screen manager's text input canvas; the GlobalInfo
        // prefab knows every group ID by name, the editor's creatures' too
        GlobalManagers managers = NarrativeTests.PrefabManagers();
        s_knownGroupIDs = managers.m_SaveLoadManager.m_knownGroupIDs;
        TMCUserContentPalette palette = BuildPalette();
        object textInputCanvas = GameScenes.GetField(managers.m_screenManager.m_editCreatureNameScreen, "m_modalCanvasPrefab");

        GameObject layoutObject = new GameObject("LayoutControl");
        LayoutControl layout = layoutObject.AddComponent<LayoutControl>();
        layout.m_userContentPalette = palette;
        GameScenes.SetField(layout, "m_MaxTiles", 3);
        GameObject hero = Creature("Hero", "Hero");
        hero.tag = "DemoHero";
        hero.SetActive(false);
        GameObject heroStart = new GameObject("HeroStart");
        heroStart.transform.position = new Vector3(0f, 1f, 0f);
        layout.m_heroStart = heroStart.transform;
        GameScenes.SetField(layout, "m_Hero", hero);
        GameScenes.SetField(layout, "m_goal", new GameObject("Goal"));
        GameScenes.SetField(layout, "m_StartTransform", new GameObject("TileStart").transform);
        GameScenes.SetField(layout, "m_demoHumanID", hero.GetComponent<BehaviorComCreature>().m_selfIDCreature);
        GameObject waypoint = GameScenes.Placeholder(new GameObject("ReduxWaypoint"));
        waypoint.AddComponent<ReduxWaypoint>();
        GameScenes.Child(waypoint, "Arrow");
        GameScenes.SetField(layout, "m_reduxWaypointPrefab", EngineHost.MakeAsset(waypoint));
        layout.m_reduxWaypointBeamPrefab = GameScenes.Prefab<LineRenderer>("ReduxWaypointBeam");
        Fill(layout, layoutObject);
        GameScenes.SetField(layout.m_nameLayoutScreen, "m_modalCanvasPrefab", textInputCanvas);
        GameScenes.SetField(layout.m_placeStoryScreen, "m_modalCanvasPrefab", textInputCanvas);
        ((Canvas)GameScenes.GetField(layout, "m_playerWindow")).gameObject.AddComponent<Animator>();
        Child<RawImage>(((Canvas)GameScenes.GetField(layout, "m_playerWindow")).gameObject, "PlayerView");
        Child<Animator>(((Canvas)GameScenes.GetField(layout, "m_proFalseFaceCanvas")).transform.parent.gameObject, "ProFace");

        GameObject gameObject = new GameObject("FinalShippingGame");
        TMCFinalShippingGame game = gameObject.AddComponent<TMCFinalShippingGame>();
        game.m_demoHero = hero.GetComponent<BodyComponentNPC>();
        game.m_demoHeroID = hero.GetComponent<BehaviorComCreature>().m_selfIDCreature;
        game.m_pacingFalloffSpeed = new AnimationCurve(new Keyframe(0f, -1f), new Keyframe(100f, -1f));
        game.m_pacingIncreaseSpeed = new AnimationCurve(new Keyframe(0f, 1f));
        game.m_StimText = new Text[4];
        for (int i = 0; i < game.m_StimText.Length; i++)
        {
            game.m_StimText[i] = TextWithAnimation(gameObject, "StimText" + i);
        }
        game.m_boredText = TextWithAnimation(gameObject, "BoredText");
        game.m_proShippingVO = VO("ProShipping", 2f);
        game.m_proWelcomeVO = VO("ProWelcome", 2f);
        game.m_teamCallVO = VO("TeamCall", 1f);
        GameScenes.SetField(game, "m_astar", GameObject.FindObjectOfType<AstarPath>());

        GameObject contentButton = new GameObject("UserContentButton");
        UserContentButton button = contentButton.AddComponent<UserContentButton>();
        button.m_shippingGameScript = game;
        Fill(button, contentButton);
        game.m_UserContentButton = contentButton;

        object spectating = GameScenes.GetField(game, "m_gameStateSpectating");
        Button cancel = Child<Button>(gameObject, "CancelSpectatorMode");
        Child<Text>(cancel.gameObject, "Text");
        cancel.onClick.AddListener(() => layout.CancelSpectatorMode());
        GameScenes.SetField(spectating, "m_cancelSpectatorModeButton", cancel);
        GameScenes.SetField(spectating, "m_audioListener", GameObject.FindObjectOfType<SECTR_AudioSystem>());
        object success = GameScenes.GetField(game, "m_gameStateSuccess");
        Button shipIt = Child<Button>(gameObject, "ShipIt");
        shipIt.onClick.AddListener(game.OnShipItButtonPressed);
        GameScenes.SetField(success, "m_shipItButton", shipIt);
        Button tryAgain = Child<Button>(gameObject, "TryAgain");
        tryAgain.onClick.AddListener(game.RefuseSuccess);
        GameScenes.SetField(success, "m_iterateButton", tryAgain);
        object gameOver = GameScenes.GetField(game, "m_gameStateGameOver");
        Button gameOverTryAgain = Child<Button>(gameObject, "GameOverTryAgain");
        gameOverTryAgain.onClick.AddListener(game.RefuseSuccess);
        GameScenes.SetField(gameOver, "m_tryAgainButton", gameOverTryAgain);
        game.m_desktopButtonArray = new Button[6];
        Action[] desktopClicks = { game.OnDesktopClickLevelEditor, game.OnDesktopClickOverworld, game.OnDesktopClickNewGame,
            game.OnDesktopClickOptions, game.OnDesktopClickInventory, game.OnDesktopClickQuitApplication };
        for (int i = 0; i < desktopClicks.Length; i++)
        {
            Action click = desktopClicks[i];
            game.m_desktopButtonArray[i] = Child<Button>(gameObject, "DesktopButton" + i);
            game.m_desktopButtonArray[i].onClick.AddListener(() => click());
        }
        Fill(game, gameObject);
        // The welcome line and the team call play in the redux thread, which GlobalInfo lists; the
        // desktop and its incoming call stay hidden until the game shows them.
        game.m_scriptedReduxThread = NarrativeTests.Thread("ReduxThread", game.m_proWelcomeVO, game.m_teamCallVO);
        ((GameObject)GameScenes.GetField(game, "m_desktopCanvas")).SetActive(false);
        ((GameObject)GameScenes.GetField(game, "m_incomingCall")).SetActive(false);
        GameScenes.SetField(game.m_editCreatureNameScreen, "m_modalCanvasPrefab", textInputCanvas);
        game.m_desktopTransition.gameObject.AddComponent<Animator>();
        GameObject tunnelParent = new GameObject("ExitTunnelParent");
        tunnelParent.AddComponent<Animation>();
        game.m_exitTunnel.transform.parent = tunnelParent.transform;
        game.m_exitTunnel.sharedMaterial = new Material(Shader.Find("Placeholder"));

        // the palette's toggles and buttons call LayoutControl as their scene events do
        Wire(layout, "m_creatureButton", layout.ToggleCreaturePlacement);
        Wire(layout, "m_patrolButton", layout.TogglePatrolPlacement);
        Wire(layout, "m_treasureButton", layout.ToggleTreasurePlacement);
        Wire(layout, "m_healthButton", layout.ToggleHealthPlacement);
        Wire(layout, "m_musicButton", layout.ToggleMusicPlacement);
        Wire(layout, "m_storyButton", layout.ToggleStoryPlacement);
        ((Button)GameScenes.GetField(layout, "m_finalizeButton")).onClick.AddListener(layout.FinalizeLevel);
        ((Button)GameScenes.GetField(layout, "m_saveButton")).onClick.AddListener(layout.DoSaveLayout);
        ((Button)GameScenes.GetField(layout, "m_resetButton")).onClick.AddListener(layout.DoNewLayout);
        ((Button)GameScenes.GetField(layout, "m_openButton")).onClick.AddListener(layout.DoOpenLayout);
    }

    /// <summary>
    /// The desktop's stream icon, the stream's screen cover (canvas, animator, texts) and the pro face
    /// canvas's group as the scene holds them; the cover's clips call back into it by animation
    /// events, which the caller plays.
    /// </summary>
    public static GameStream_ScreenCover StreamCover(out Button streamIcon)
    {
        GameObject holder = new GameObject("GameStreamCover");
        GameStream_ScreenCover cover = holder.AddComponent<GameStream_ScreenCover>();
        cover.m_shippingGame = Game;
        Fill(cover, holder);
        cover.m_canvas.enabled = false;
        GameScenes.SetField(Game, "m_streamingScript", cover);
        streamIcon = Child<Button>((GameObject)GameScenes.GetField(Game, "m_desktopCanvas"), "CodaStreamIcon");
        streamIcon.onClick.AddListener(Game.OnDesktopClickCodaStreaming);
        // the stream's windowed mode hides the pro face canvas's own group, not the editor's canvases
        Layout.m_proFalseFaceCanvas.transform.parent = GameScenes.Child(Layout.gameObject, "ProFalseFaceGroup").transform;
        return cover;
    }

    static void Wire(LayoutControl layout, string field, Action<bool> toggled)
    {
        ((Toggle)GameScenes.GetField(layout, field)).onValueChanged.AddListener(on => toggled(on));
    }

    /// <summary>The palette: two floor tiles, an end cap and a dead end, and one prefab of each placeable kind.</summary>
    static TMCUserContentPalette BuildPalette()
    {
        TMCUserContentPalette palette = new GameObject("UserContentPalette").AddComponent<TMCUserContentPalette>();
        palette.m_LevelTilePrefabs = new[] { Tile("TileA", false), Tile("TileB", false) };
        palette.m_LevelDeadEndPrefabs = new[] { Tile("DeadEnd", true) };
        // the exit marker at the layout's end holds the completion volume
        GameObject exit = new GameObject("ExitHighlight");
        BoxCollider exitVolume = exit.AddComponent<BoxCollider>();
        exitVolume.isTrigger = true;
        exitVolume.size = new Vector3(4f, 4f, 4f);
        exit.AddComponent<LevelTileTrigger>().m_triggerType = LevelTriggerType.Completion;
        palette.m_exitHighlightPrefab = EngineHost.MakeAsset(exit);
        palette.m_startHighlightPrefab = EngineHost.MakeAsset(new GameObject("StartHighlight"));

        GameObject creature = Creature("Grunt", "Grunt");
        LevelSpawner spawner = GameScenes.Prefab<LevelSpawner>("GruntSpawner");
        spawner.m_creaturePrefab = EngineHost.MakeAsset(creature);
        GameScenes.SetField(spawner, "m_spawnerPlacementCost", 30);
        palette.m_LevelSpawnerPrefabs = new[] { spawner };
        LevelTreasure treasure = GameScenes.Prefab<LevelTreasure>("Treasure");
        treasure.m_treasureValue = 20;
        palette.m_LevelTreasurePrefabs = new[] { treasure };
        LevelHealth health = GameScenes.Prefab<LevelHealth>("Health");
        health.m_HealthValue = 25;
        palette.m_LevelHealthPrefabs = new[] { health };
        LevelMusicTrigger music = GameScenes.Prefab<LevelMusicTrigger>("Music");
        GameScenes.SetField(music, "m_songTitle", "SONG_1");
        GameScenes.SetField(music, "m_song", Cue("Song", 30f));
        music.gameObject.AddComponent<MeshRenderer>();
        palette.m_LevelMusicTriggerPrefabs = new[] { music };
        LevelStory story = GameScenes.Prefab<LevelStory>("Story");
        GameScenes.FillArt(story.gameObject.AddComponent<QuestionNote>());
        story.m_storyVal = 15;
        palette.m_LevelStoryPrefabs = new[] { story };

        palette.m_previewEffect = GameScenes.Prefab<FXOverlay>("PreviewEffect");
        palette.m_removalEffect = GameScenes.Prefab<FXOverlay>("RemovalEffect");
        GameScenes.FillArt(palette.m_previewEffect);
        GameScenes.FillArt(palette.m_removalEffect);
        foreach (FieldInfo f in typeof(TMCUserContentPalette).GetFields())
        {
            if (f.FieldType == typeof(ParticleSystem))
            {
                f.SetValue(palette, GameScenes.Prefab<ParticleSystem>(f.Name));
            }
        }
        return palette;
    }

    /// <summary>A 10 x 1 x 10 floor tile whose single out connection lies 10 ahead.</summary>
    static LevelTile Tile(string name, bool endCap)
    {
        GameObject go = GameScenes.Placeholder(new GameObject(name));
        go.AddComponent<BoxCollider>().size = new Vector3(10f, 1f, 10f);
        go.layer = LayerMask.NameToLayer("ReduxPlacement");
        GameObject connection = GameScenes.Child(go, "CP_OUT");
        connection.transform.localPosition = new Vector3(0f, 0f, 10f);
        LevelTile tile = go.AddComponent<LevelTile>();
        tile.m_endCap = endCap;
        return EngineHost.MakeAsset(tile);
    }

    static List<GameObject> s_knownGroupIDs;

    /// <summary>A creature as its prefab holds it: body, brain and behaviours, with its own group ID.</summary>
    public static GameObject Creature(string name, string groupName)
    {
        GameObject go = GameScenes.Placeholder(new GameObject(name));
        CharacterController controller = go.AddComponent<CharacterController>();
        controller.height = 2f;
        controller.radius = 0.5f;
        controller.center = new Vector3(0f, 1f, 0f);
        go.AddComponent<Animator>();
        BehaviorComCreature behaviors = go.AddComponent<BehaviorComCreature>();
        behaviors.m_selfIDCreature = GameScenes.Prefab<GroupIDCreature>(groupName + "ID");
        GameScenes.SetField(behaviors.m_selfIDCreature, "m_groupName", groupName);
        s_knownGroupIDs.Add(behaviors.m_selfIDCreature.gameObject);
        BodyComponentNPC body = go.AddComponent<BodyComponentNPC>();
        body.m_HealthMax = 100;
        body.m_BodyCenter = GameScenes.Child(go, "BodyCenter").transform;
        body.m_BodyCenter.localPosition = new Vector3(0f, 1f, 0f);
        go.AddComponent<BrainComponentAI>();
        GameScenes.FillArt(body);
        GameScenes.FillArt(behaviors);
        GameScenes.FillArt(go.GetComponent<BrainComponentAI>());
        return go;
    }

    public static SECTR_AudioCue Cue(string name, float length)
    {
        SECTR_AudioCue cue = new SECTR_AudioCue();
        cue.name = name;
        cue.AudioClips.Add(new AudioClip { name = name, length = length });
        return cue;
    }

    public static TMCNarrativeActionVO VO(string name, float length)
    {
        TMCNarrativeActionVO vo = new TMCNarrativeActionVO();
        vo.name = name;
        vo.m_audioCue = Cue(name, length);
        return vo;
    }

    static Text TextWithAnimation(GameObject parent, string name)
    {
        Text text = Child<Text>(parent, name);
        Animation animation = text.gameObject.AddComponent<Animation>();
        animation.clip = new AnimationClip { name = name + "Clip", length = 1f };
        return text;
    }

    public static T Child<T>(GameObject parent, string name) where T : Component
    {
        return GameScenes.Child(parent, name).AddComponent<T>();
    }

    static readonly Type[] kWidgets =
    {
        typeof(Text), typeof(Button), typeof(Toggle), typeof(Slider), typeof(Image), typeof(RawImage), typeof(Canvas),
        typeof(Camera), typeof(Animator), typeof(Animation), typeof(Transform),
    };

    /// <summary>
    /// Gives every empty serialized widget field (texts, buttons, canvases, cameras, objects, narrative
    /// threads) of target and its serialized plain members a child of holder, as the scene holds them.
    /// </summary>
    public static void Fill(object target, GameObject holder)
    {
        foreach (FieldInfo f in GameScenes.SerializedFields(target))
        {
            object value = f.GetValue(target);
            Type t = f.FieldType;
            if (value != null && !(value is UnityEngine.Object && (UnityEngine.Object)value == null))
            {
                if (!t.IsValueType && t != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(t) && t.IsSerializable
                    && !t.IsArray && !t.IsGenericType && t.Assembly == typeof(LayoutControl).Assembly)
                {
                    Fill(value, holder);
                }
                continue;
            }
            if (t == typeof(GameObject) && !f.Name.EndsWith("Prefab"))
            {
                f.SetValue(target, GameScenes.Child(holder, f.Name));
            }
            else if (t == typeof(Renderer))
            {
                MeshRenderer renderer = Child<MeshRenderer>(holder, f.Name);
                renderer.sharedMaterial = new Material(Shader.Find("Placeholder"));
                f.SetValue(target, renderer);
            }
            else if (Array.IndexOf(kWidgets, t) >= 0)
            {
                GameObject child = GameScenes.Child(holder, f.Name);
                f.SetValue(target, t == typeof(Transform) ? (object)child.transform : child.AddComponent(t));
            }
            else if (t == typeof(SECTR_AudioCue))
            {
                f.SetValue(target, Cue(f.Name, 5f));
            }
            else if (t == typeof(TMCNarrativeThread))
            {
                TMCNarrativeThread thread = new TMCNarrativeThread();
                thread.name = f.Name;
                f.SetValue(target, thread);
            }
        }
    }
}
