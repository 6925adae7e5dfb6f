/*
 * Builds in code the objects the game's scripts expect from its scenes and Resources, and hands
 * them to EngineHost. Register must run first: it makes the audio bus tree, which later steps read
 * from the two static bus fields. It then registers the GlobalInfo object, blank materials,
 * textures, a font, named effect objects, and one builder per scene name, and each builder calls
 * BuildScene with its own name. Objects are assembled from Child, Placeholder, Prefab and Line,
 * and FillArt gives blank art to serialized fields still null. GetField and SetField reach private
 * fields by reflection.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What Unity would load from the game's scenes and Resources, as plain objects with blank
/// placeholders for art: only the objects, components, children and field values that the
/// scripts look up. Tests place each job's own content on top of these.
/// </summary>
public static partial class GameScenes
{
    /// <summary>
    /// The scene Program loads first; building it adds the EntryMap object on top of the player
    /// rig.
    /// </summary>
    public const string kFirstScene = "Utility-EntryMap";

    /// <summary>
    /// Every name here gets a registered builder in Register; BuildScene special-cases four of them
    /// and gives the rest only the player rig.
    /// </summary>
    public static readonly string[] kScenes =
    {
        "Utility-EntryMap", "0-TitleScreen", "1-IntroScene", "2-OverWorld", "3-DemoScene", "4-TheVoid",
        "5-MenuScreenRedux", "Utility-ContinueHoldingPen", "Utility-PlayerHoldingPen",
    };

    /// <summary>The audio bus tree, an asset shared by every scene's audio system.</summary>
    static SECTR_AudioBus s_masterBus;

    /// <summary>The bus of Old Pro's lines.</summary>
    static SECTR_AudioBus s_oldProBus;

    /// <summary>
    /// Order matters: the buses come first because MakeGlobalInfo's voice lines read s_oldProBus
    /// and every player rig's audio system reads s_masterBus, so this must run before any scene
    /// builds.
    /// </summary>
    public static void Register()
    {
        // The root bus has no parent; FX, Ambience, TMCMusic, ScriptedAudio and VO_Parent hang
        // from it, and VO and OldPro hang from VO_Parent, making a tree three levels deep.
        s_masterBus = Bus("Master", null);
        Bus("FX", s_masterBus);
        Bus("Ambience", s_masterBus);
        Bus("TMCMusic", s_masterBus);
        Bus("ScriptedAudio", s_masterBus);
        SECTR_AudioBus voParent = Bus("VO_Parent", s_masterBus);
        Bus("VO", voParent);
        s_oldProBus = Bus("OldPro", voParent);
        EngineHost.RegisterResource("GlobalInfo", MakeGlobalInfo());
        foreach (string path in new[] { "Materials/CodeSnipsCorrupt", "Materials/TeleportBeam", "Materials/LowRes" })
        {
            EngineHost.RegisterResource(path, new Material(Shader.Find("Placeholder")));
        }
        foreach (string path in new[] { "Textures/DigitalMask_MASK", "Textures/TeleportDissolve_MASK" })
        {
            EngineHost.RegisterResource(path, new Texture2D(1, 1));
        }
        EngineHost.RegisterResource("Fonts/dlxfont", new Font());
        foreach (string path in new[] { "Prefabs/FX/TeleportCreatureWarmUp", "Prefabs/FX/TeleportCreatureTeleport", "Prefabs/FX/TeleportCreatureCoolDown",
            "Prefabs/FX/BloodHit", "Prefabs/FX/ParasiteSplat", "Prefabs/FX/Mindspace_Switch", "Prefabs/FX/Mindspace_Switch_Minor",
            "Prefabs/FX/Mindspace_BehaviorReward", "Prefabs/MindSpace/MoreArrow_UI" })
        {
            // The object's name is the last path segment, so "Prefabs/FX/BloodHit" gives
            // "BloodHit"; a path with no slash keeps its whole text, since LastIndexOf gives -1
            // and Substring starts at 0.
            EngineHost.RegisterResource(path, new GameObject(path.Substring(path.LastIndexOf('/') + 1)));
        }
        foreach (string scene in kScenes)
        {
            // A fresh local per iteration, so each lambda builds the scene it was registered
            // under.
            string name = scene;
            EngineHost.RegisterScene(name, () => BuildScene(name));
        }
    }

    /// <summary>
    /// Builds one scene's contents by name; any name other than the continue pen gets the player
    /// rig, and only the names tested below get extras.
    /// </summary>
    public static void BuildScene(string name)
    {
        // The continue pen builds no player rig, so it holds no audio system or EventSystem of its
        // own.
        if (name == "Utility-ContinueHoldingPen")
        {
            // Only the loader: it continues with the managers of the scene the player left.
            new GameObject("ContinueLoad").AddComponent<ContinueLoadScript>();
            return;
        }
        // The rig must exist before the Find below, since BuildPlayerRig is what creates the
        // "SECTR Audio" object.
        GameObject player = BuildPlayerRig();
        if (name == "3-DemoScene" || name == "5-MenuScreenRedux")
        {
            // In these scenes the audio system (the listener) follows the player's camera.
            GameObject.Find("SECTR Audio").transform.parent = player.transform.FindChild("MainCamera");
        }
        if (name == "5-MenuScreenRedux")
        {
            // The menu scene's player walks in from the title.
            player.AddComponent<MainMenuSequence>();
        }
        if (name == "Utility-EntryMap")
        {
            new GameObject("EntryMap").AddComponent<EntryMap>();
        }
    }

    /// <summary>The objects every scene holds for the player: body, brain, camera, hands, listener.</summary>
    public static GameObject BuildPlayerRig()
    {
        // The player body carries the unit-cube art, the Player tag and layer, and a
        // CharacterController; its ColorMesh child gets a cube of its own.
        GameObject player = Placeholder(new GameObject("Player"));
        player.tag = "Player";
        player.layer = LayerMask.NameToLayer("Player");
        player.AddComponent<CharacterController>();
        Placeholder(Child(player, "ColorMesh"));
        BodyComponentPlayer body = player.AddComponent<BodyComponentPlayer>();
        // The throwing state is read from the body by reflection; FillArt handles no LineRenderer
        // fields and fills only GameObject fields named "...Prefab", so the guide beam and target
        // are set here by hand.
        object throwing = GetField(body, "m_playerBodyStateThrowing");
        SetField(throwing, "m_throwGuideBeam", Prefab<LineRenderer>("ThrowGuideBeam"));
        SetField(throwing, "m_throwGuideTarget", Prefab<MeshRenderer>("ThrowGuideTarget").gameObject);
        player.AddComponent<BrainComponentPlayer>();
        player.AddComponent<PlayerObjectScript>();
        player.AddComponent<PlayerCameraAnimator>();
        // Runs after the body's fields are set and fills only fields still null, so the values set
        // above are left as they are.
        FillArt(body);

        // MainCamera is a child at the player's origin; BuildScene may later move the audio system
        // under it.
        GameObject camera = Child(player, "MainCamera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        PlayerFunctions functions = camera.AddComponent<PlayerFunctions>();
        functions.m_RingSprayPrevisPrefab = Prefab<Transform>("RingSprayPrevis").gameObject;
        functions.m_ApplePlacementPrevisPrefab = Prefab<Transform>("ApplePlacementPrevis").gameObject;
        camera.AddComponent<PlayerInput>();
        camera.AddComponent<MC_GUIInput>();
        // Four extra cameras under MainCamera; only GhostCam also gets the edge-detect effect
        // below.
        foreach (string name in new[] { "GhostCam", "DepthCam", "TransGhostCam", "BloodCam" })
        {
            Child(camera, name).AddComponent<Camera>();
        }
        camera.transform.FindChild("GhostCam").gameObject.AddComponent<EdgeDetectWhiteC>();
        camera.AddComponent<GhostScriptC>();
        camera.AddComponent<PostProcessFX>();
        // Each blood-line effect is a PostAnimationFX on its own child of the camera, made by
        // ScreenEffect.
        BloodLineC bloodLine = camera.AddComponent<BloodLineC>();
        bloodLine.m_getLifeEffect = ScreenEffect(camera, "GetLife");
        bloodLine.m_summonEffect = ScreenEffect(camera, "Summon");
        bloodLine.m_sendLifeOut = ScreenEffect(camera, "SendLifeOut");
        camera.AddComponent<Vignetting>();
        camera.AddComponent<TeleportMotionBlur>();
        GameObject hands = Child(camera, "HandsBase");
        hands.tag = "Hands";
        // The hands' Animation holds one one-second clip, registered under the name "Idlebase".
        hands.AddComponent<Animation>().AddClip(new AnimationClip { name = "Idlebase", length = 1f }, "Idlebase");
        Child(hands, "Bone01");
        // Both hand meshes get a material from the "Hands" shader rather than the placeholder one,
        // each its own instance.
        Child(hands, "Line04").AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Hands"));
        Child(hands, "LowResHand").AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Hands"));

        // The listener object sits at scene root, not under the camera.
        new GameObject("Player_Listener");
        // The eye-glow object is a root object; FillArt gives its script's null art fields blank
        // values.
        FillArt(new GameObject("OldProGlowObject").AddComponent<OldProEyeGlowScript>());
        // The mind-space room, 1000 up: the player's spot, the text mark ahead and to the left, the
        // stats mark ahead and to the right, the right wall.
        GameObject mindSpace = new GameObject("MindSpaceScene");
        // Worked position: the text mark's local (-2, 1, 5) puts it at world (-2, 1001, 5), and
        // the stats mark's (2, 1, 5) at (2, 1001, 5).
        mindSpace.transform.position = new Vector3(0f, 1000f, 0f);
        foreach (string name in new[] { "WaveForm", "Cursor", "Corrupted_LogElements", "CodeParent", "CorruptedCodeParent", "MindSpacePlayer" })
        {
            Child(mindSpace, name);
        }
        Child(mindSpace, "MindSpaceTextMark").transform.localPosition = new Vector3(-2f, 1f, 5f);
        Child(mindSpace, "MindSpaceStatsMark").transform.localPosition = new Vector3(2f, 1f, 5f);
        Child(mindSpace, "MindSpaceRightWall").transform.localPosition = new Vector3(5f, 0f, 5f);
        // The corrupted-stat group nests its own children: a bare button transform and a cube
        // backing.
        GameObject corruptedStat = Child(mindSpace, "Corrupted_StatElements");
        Child(corruptedStat, "statButtonTransform");
        Placeholder(Child(corruptedStat, "CorruptedStatBacking"));
        Child(mindSpace, "RenderScreen").AddComponent<MeshRenderer>();
        Child(mindSpace, "BlackRoom").AddComponent<MeshRenderer>();
        // Every scene's audio system shares the one bus tree from Register, so s_masterBus must be
        // set before any rig is built.
        new GameObject("SECTR Audio").AddComponent<SECTR_AudioSystem>().MasterBus = s_masterBus;
        new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        return player;
    }

    /// <summary>A full-screen effect of the player camera: a blank material whose intensity falls from 1 to 0 in a second.</summary>
    static PostAnimationFX ScreenEffect(GameObject camera, string name)
    {
        // The effect object is named by the caller ("GetLife", "Summon" or "SendLifeOut") and sits
        // at the camera's origin.
        PostAnimationFX fx = Child(camera, name).AddComponent<PostAnimationFX>();
        fx.ScreenMat = new Material(Shader.Find("Placeholder"));
        fx.IntensityCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
        return fx;
    }

    /// <summary>
    /// Makes one named bus; a null parent marks the root of the tree.
    /// </summary>
    static SECTR_AudioBus Bus(string name, SECTR_AudioBus parent)
    {
        SECTR_AudioBus bus = new SECTR_AudioBus();
        bus.name = name;
        bus.Parent = parent;
        return bus;
    }

    /// <summary>
    /// Creates a named child of the given object at its local origin; callers set any other local
    /// position afterwards, as the mind-space marks do.
    /// </summary>
    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    /// <summary>Blank art: a unit cube mesh with a plain material.</summary>
    public static GameObject Placeholder(GameObject go)
    {
        Mesh mesh = new Mesh();
        Vector3[] v = new Vector3[8];
        for (int i = 0; i < 8; i++)
        {
            // Bits 0, 1 and 2 of i pick -0.5 or +0.5 on x, y and z: i = 5 (binary 101) gives (0.5,
            // -0.5, 0.5), so the eight vertices are the corners of a unit cube centred on the
            // origin.
            v[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
        }
        mesh.vertices = v;
        // The 36 indices make 12 triangles, two per face: vertices 0 to 3 share z = -0.5 and 4 to
        // 7 share z = +0.5, and the following pairs cover the y faces and then the x faces.
        mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Placeholder"));
        return go;
    }

    /// <summary>
    /// Builds the GlobalInfo resource: config prefabs and player ID first, then FillArt, then the
    /// managers' prefabs, which are reached through the component's private m_globalManagers field.
    /// </summary>
    static GameObject MakeGlobalInfo()
    {
        GameObject go = new GameObject("GlobalInfo");
        GlobalInfoComponent info = go.AddComponent<GlobalInfoComponent>();
        info.m_audioConfigPrefab = Prefab<TMCConfigAudio>("ConfigAudio");
        info.m_abilitiesConfigPrefab = Prefab<TMCConfigAbilities>("ConfigAbilities");
        info.m_worldConfigPrefab = Prefab<TMCConfigWorld>("ConfigWorld");
        // The localization prefab is private on the component, so it is set here and read back
        // later by reflection.
        SetField(info, "m_localizationPrefab", Prefab<I2.Loc.LanguageSource>("Localization"));
        // The spore prefab goes on the abilities config made two lines above, so that line must
        // come first.
        info.m_abilitiesConfigPrefab.m_parasiteProjectilePrefab = Prefab<TMCProjectileParasiteSpore>("ParasiteSpore");
        info.m_playerID = Prefab<GroupID>("PlayerID");
        // The player ID's group name is private, so "Player" is set by reflection.
        SetField(info.m_playerID, "m_groupName", "Player");
        // FillArt does not walk into Unity objects, so the world config, a component of its own,
        // is filled in a separate call.
        FillArt(info);
        FillArt(info.m_worldConfigPrefab);
        GlobalManagers managers = (GlobalManagers)GetField(info, "m_globalManagers");
        // The player ID joins the save/load manager's known group IDs, as the parasite's ID does
        // in NPCArt.
        managers.m_SaveLoadManager.m_knownGroupIDs.Add(info.m_playerID.gameObject);
        Canvas reticle = Prefab<Canvas>("ReticleCanvas");
        // Each of the 16 prompt names gets a Text with a "Button" child holding another Text.
        foreach (string name in new[] { "Use", "UseGamePad", "Edit", "EditGamePad", "CycleAlly", "CycleAllyGamePad", "Fill", "FillGamePad",
            "TakeLife", "TakeLifeGamePad", "Throw", "ThrowGamePad", "TrapCircle", "WaypointReticle", "Pickup", "PickupGamePad" })
        {
            GameObject hud = Child(reticle.gameObject, name);
            hud.AddComponent<UnityEngine.UI.Text>();
            Child(hud, "Button").AddComponent<UnityEngine.UI.Text>();
        }
        Child(reticle.gameObject, "Dot").AddComponent<UnityEngine.UI.Image>();
        // TrapCircle and WaypointReticle already exist from the loop above, so FindChild finds
        // them; they gain an Animator and an Image beside their Text.
        foreach (string name in new[] { "TrapCircle", "WaypointReticle" })
        {
            reticle.transform.FindChild(name).gameObject.AddComponent<Animator>();
            reticle.transform.FindChild(name).gameObject.AddComponent<UnityEngine.UI.Image>();
        }
        // The reticle is handed to MakeAsset only after all of its children are added.
        SetField(managers.m_screenManager, "m_reticleCanvasPrefab", EngineHost.MakeAsset(reticle));
        AddScreenPrefabs(managers.m_screenManager);
        GameObject trapSelf = new GameObject("TrapSelfSequence");
        Child(trapSelf, "SceneMarker").AddComponent<ScriptedSequenceTrigger>();
        // The trap-self sequence holds a SceneMarker child with a ScriptedSequenceTrigger.
        managers.m_TutorialManager.m_trapSelfPrefab = EngineHost.MakeAsset(trapSelf);
        info.m_abilitiesConfigPrefab.m_mindSwapTreasureGlowPrefab = EngineHost.MakeAsset(Placeholder(new GameObject("TreasureGlow")));
        managers.m_WorldManager.m_stolenEffect = EngineHost.MakeAsset(Placeholder(new GameObject("StolenEffect")));
        managers.m_narrativeThreadManager.m_glitchSphere = EngineHost.MakeAsset(Placeholder(new GameObject("GlitchSphere")));
        // Both mind-space UI fields are private and take a GameObject: each gets the object of a
        // line prefab named after the field.
        foreach (string field in new[] { "m_boxLinePrefab", "m_circuitryPrefab" })
        {
            SetField(managers.m_MindSpaceUIManager, field, Line(field).gameObject);
        }
        OldProMindspaceLines(managers);
        LifePoolArt(managers.m_LifePoolManager);
        NPCArt(managers.m_NPCManager, managers.m_SaveLoadManager);
        I2.Loc.LanguageSource localization = (I2.Loc.LanguageSource)GetField(info, "m_localizationPrefab");
        // Five languages, each with a display name and a two-letter code, are appended to the
        // source's language list.
        foreach (string[] language in new[] { new[] { "English", "en" }, new[] { "French", "fr" }, new[] { "Italian", "it" }, new[] { "German", "de" }, new[] { "Spanish", "es" } })
        {
            localization.mLanguages.Add(new I2.Loc.LanguageData { Name = language[0], Code = language[1] });
        }
        return go;
    }

    /// <summary>
    /// Old Pro's lines for the mind space: the first-inspection tutorial (its thread and voice-over
    /// action) and the comments played after an inspection, silent cues of half a second.
    /// </summary>
    static void OldProMindspaceLines(GlobalManagers managers)
    {
        // The tutorial's action is set before Thread is called, because that action is what Thread
        // puts in the new thread's sequence.
        TMCTutorial intro = managers.m_TutorialManager.m_firstLaidEyesOnMindspace;
        intro.m_narrativeAction = VoiceLine("FirstMindspace");
        intro.m_narrativeThread = Thread(managers, "OldProTutorials", intro.m_narrativeAction);
        managers.m_TutorialManager.m_oldProCommentsAfterInspection = Thread(managers, "OldProAfterInspection", VoiceLine("AfterInspection"));
    }

    static TMCNarrativeActionVO VoiceLine(string name)
    {
        // The cue plays on the OldPro bus from Register, so the bus step there must already have
        // run.
        SECTR_AudioCue cue = new SECTR_AudioCue { name = name, Bus = s_oldProBus };
        cue.AudioClips.Add(new AudioClip { name = name, length = 0.5f });
        return new TMCNarrativeActionVO { name = name, m_audioCue = cue };
    }

    /// <summary>A narrative thread asset, listed with the narrative manager's tracked threads as GlobalInfo lists it.</summary>
    public static TMCNarrativeThread Thread(GlobalManagers managers, string name, params TMCNarrativeAction[] actions)
    {
        // Every call appends the new thread to the manager's tracked list, so two calls with the
        // same name give two tracked threads; actions keep the order they are passed in.
        TMCNarrativeThread thread = new TMCNarrativeThread { name = name };
        thread.m_actionSequence.AddRange(actions);
        ((System.Collections.Generic.List<TMCNarrativeThread>)GetField(managers.m_narrativeThreadManager, "m_trackedNarrativeThreads")).Add(thread);
        return thread;
    }

    /// <summary>The life pool's trap prefabs: the trap grid (grid mesh, blood decal), the life decal and the path blocker.</summary>
    static void LifePoolArt(LifePoolManager lifePool)
    {
        // Grid lines every 2 units, each 0.2 units wide.
        GameObject grid = new GameObject("TrapGrid");
        DynamicGridMesh mesh = grid.AddComponent<DynamicGridMesh>();
        mesh.GridSpacing = 2f;
        mesh.GridWidth = 0.2f;
        FillArt(mesh);
        BloodPlaced blood = grid.AddComponent<BloodPlaced>();
        // The decal generator sits on the same TrapGrid object, and the decal renderer is a cube
        // child's MeshRenderer.
        blood.DecalGen = grid.AddComponent<BloodDecals>();
        blood.DecalRenderer = Placeholder(Child(grid, "Decal")).GetComponent<MeshRenderer>();
        // FillArt runs on each script after its own fields are set, so only fields still null get
        // blank art.
        FillArt(blood);
        FillArt(blood.DecalGen);
        SetField(lifePool, "m_gridPrefab", EngineHost.MakeAsset(grid));
        GameObject decal = new GameObject("LifeDecal");
        // The life decal is an empty root whose Decals child carries the decal component.
        Child(decal, "Decals").AddComponent<DS_Decals>();
        SetField(lifePool, "m_lifeDecalPrefab", EngineHost.MakeAsset(decal));
        // The blocker is a prefab holding a navmesh cut; only its GameObject goes in the private
        // field.
        SetField(lifePool, "m_lifeBlockerPrefab", Prefab<Pathfinding.NavmeshCut>("LifeBlocker").gameObject);
    }

    /// <summary>
    /// The NPC manager's prefabs: the ally waypoint (a blank marker) and its beam, the group-think
    /// beam, the parasite attachment, and the parasite, a ground creature of its own group whose
    /// data the save/load lists know, as a saved parasite names them.
    /// </summary>
    static void NPCArt(NPCManager npc, SaveLoadManager saveLoad)
    {
        // The waypoint marker is a cube with an AllyWaypoint script, made an asset before it goes
        // in the private field.
        GameObject waypoint = Placeholder(new GameObject("AllyWaypoint"));
        waypoint.AddComponent<AllyWaypoint>();
        SetField(npc, "m_allyWaypointPrefab", EngineHost.MakeAsset(waypoint));
        npc.m_allyWaypointBeam = Line("AllyWaypointBeam");
        npc.m_groupThinkBeam = Line("GroupThinkBeam");
        npc.m_parasiteAttachment = EngineHost.MakeAsset(Placeholder(new GameObject("ParasiteAttachment")));
        GameObject parasite = Placeholder(new GameObject("Parasite"));
        parasite.AddComponent<CharacterController>();
        BehaviorComCreature behavior = parasite.AddComponent<BehaviorComCreature>();
        // The parasite's ID, movement and action data are separate prefab objects, so the
        // save/load lists below can each hold a GameObject.
        behavior.m_selfIDCreature = Prefab<GroupIDCreature>("ParasiteID");
        // The group name "Parasite" is private on the ID and is set by reflection, like the
        // player's.
        SetField(behavior.m_selfIDCreature, "m_groupName", "Parasite");
        behavior.m_movementData = Prefab<MovementDataGround>("ParasiteMovement");
        behavior.m_actionData = Prefab<ActionDataMelee>("ParasiteAction");
        BodyComponentNPC body = parasite.AddComponent<BodyComponentNPC>();
        // The body center is a child at the parasite's origin.
        body.m_BodyCenter = Child(parasite, "BodyCenter").transform;
        parasite.AddComponent<BrainComponentAI>();
        FillArt(behavior);
        FillArt(body);
        // The parasite becomes an asset only after all of its components and art are in place.
        SetField(npc, "m_parasitePrefab", EngineHost.MakeAsset(parasite));
        saveLoad.m_knownGroupIDs.Add(behavior.m_selfIDCreature.gameObject);
        saveLoad.m_knownMovementData.Add(behavior.m_movementData.gameObject);
        saveLoad.m_knownActionData.Add(behavior.m_actionData.gameObject);
    }

    /// <summary>A line prefab with a blank material.</summary>
    public static LineRenderer Line(string name)
    {
        // The line gets its own placeholder material, and the asset's LineRenderer is what comes
        // back.
        LineRenderer line = new GameObject(name).AddComponent<LineRenderer>();
        line.sharedMaterial = new Material(Shader.Find("Placeholder"));
        return EngineHost.MakeAsset(line);
    }

    /// <summary>A prefab asset: a new object holding T, never live itself.</summary>
    public static T Prefab<T>(string name) where T : Component
    {
        return EngineHost.MakeAsset(new GameObject(name).AddComponent<T>());
    }

    /// <summary>
    /// Blank art for the serialized fields a scene or prefab would have filled: materials, fonts,
    /// textures, meshes and "...Prefab" objects left null, through the plain serialized classes.
    /// </summary>
    public static void FillArt(object target)
    {
        // Each serialized field is handled once: a null field of one of the listed art types gets
        // a new blank object, and a non-null instance of a plain serializable class (not a string,
        // struct, array, generic or Unity object) is walked into recursively; other fields are
        // left alone.
        foreach (FieldInfo f in SerializedFields(target))
        {
            object value = f.GetValue(target);
            Type t = f.FieldType;
            if (value == null && t == typeof(Material)) f.SetValue(target, new Material(Shader.Find("Placeholder")));
            else if (value == null && t == typeof(Font)) f.SetValue(target, new Font());
            else if (value == null && (t == typeof(Texture2D) || t == typeof(Texture))) f.SetValue(target, new Texture2D(1, 1));
            else if (value == null && t == typeof(Mesh)) f.SetValue(target, new Mesh());
            else if (value == null && t == typeof(PhysicMaterial)) f.SetValue(target, new PhysicMaterial(f.Name));
            else if (value == null && t == typeof(GUIStyle)) f.SetValue(target, new GUIStyle());
            else if (value == null && t == typeof(GameObject) && f.Name.EndsWith("Prefab")) f.SetValue(target, EngineHost.MakeAsset(new GameObject(f.Name)));
            else if (value != null && !t.IsValueType && t != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(t) && t.IsSerializable && !t.IsArray && !t.IsGenericType) FillArt(value);
        }
    }

    /// <summary>The fields a scene file holds for target: public or [SerializeField], through its script classes.</summary>
    public static System.Collections.Generic.IEnumerable<FieldInfo> SerializedFields(object target)
    {
        // Walks from the runtime type up the base classes and stops at the first class from
        // UnityEngine's own assembly, or at the end of the chain for plain classes, so engine
        // fields are never listed.
        for (Type type = target.GetType(); type != null && type.Assembly != typeof(UnityEngine.Object).Assembly; type = type.BaseType)
        {
            // DeclaredOnly lists each class's own fields at its own level, including private ones
            // that a query on a subclass would not return.
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Fields marked [NonSerialized] and readonly fields are skipped; private fields
                // pass only with [SerializeField].
                if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null))
                {
                    yield return f;
                }
            }
        }
    }

    /// <summary>
    /// Reads a field by name, private ones included; if no class in the chain has that name, Field
    /// returns null and this call throws NullReferenceException.
    /// </summary>
    public static object GetField(object target, string field)
    {
        return Field(target, field).GetValue(target);
    }

    /// <summary>Sets a serialized field as the scene file would, private ones included.</summary>
    public static void SetField(object target, string field, object value)
    {
        Field(target, field).SetValue(target, value);
    }

    /// <summary>
    /// Searches each class from the runtime type upward, because reflection on a subclass does not
    /// return private fields declared in its base classes; the nearest declaring class wins, and
    /// null comes back if none has the name.
    /// </summary>
    static FieldInfo Field(object target, string field)
    {
        FieldInfo info = null;
        for (Type type = target.GetType(); info == null && type != null; type = type.BaseType)
        {
            info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
        return info;
    }
}
