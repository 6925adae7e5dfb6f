using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The 3-DemoScene cast that DemoSceneControl's states read, placed as the scene file holds it:
/// Maze (the demo hero), Ish (the starfather), one stage guard, the baby and one guard kept back
/// to fight it, the chamber-pause and baby-trigger volumes, the reboot screen, the mocap scenes
/// and the windowed-mode canvas. Widgets, cameras and crowd cues are blank (EditorScene.Fill);
/// voice lines are short so the states move on within a few seconds.
/// </summary>
public static class DemoScene
{
    public static DemoSceneControl Demo;
    public static BodyComponentNPC Maze, Ish, Guard, Baby, BabyGuard;
    public static GroupIDCreature MazeID, GuardID;
    public static ScriptedSequenceTrigger Assemble;

    /// <summary>Boots 3-DemoScene with the cast; the reboot screen starts itself once loading ends.</summary>
    public static void Boot()
    {
        StorySetPieceTests.Boot("3-DemoScene", Build);
    }

    /// <summary>
    /// A short voice line of the thread (an action outside its thread completes at once), on the
    /// Old Pro bus, which an edit window's time stop leaves playing.
    /// </summary>
    static TMCNarrativeActionVO Line(TMCNarrativeThread thread, string name, float seconds = 0.2f)
    {
        TMCNarrativeActionVO line = NarrativeTests.Line(name, NarrativeTests.Cue(name, seconds, "OldPro"));
        thread.m_actionSequence.Add(line);
        return line;
    }

    static BodyComponentNPC Creature(string name, Vector3 at, GroupIDCreature id)
    {
        return AIScene.Creature(name, AIScene.At(at.x, at.z), id, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>());
    }

    /// <summary>A volume that sends method to the demo when Maze walks in (a SendMessage_Generic, as the scene wires them).</summary>
    static GameObject Volume(string name, Vector3 at, string method)
    {
        GameObject go = new GameObject(name);
        go.transform.position = AIScene.At(at.x, at.z);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(3f, 3f, 3f);
        SendMessage_Generic send = go.AddComponent<SendMessage_Generic>();
        send.m_messageTarget = Demo.gameObject;
        send.m_optionalTriggerObject = Maze.gameObject;
        send.m_methodName = method;
        return go;
    }

    static MocapSceneNotifies Mocap(string name, TMCNarrativeThread thread)
    {
        GameObject go = new GameObject(name);
        MocapSceneNotifies mocap = go.AddComponent<MocapSceneNotifies>();
        mocap.m_scriptedSceneThread = thread;
        mocap.m_sceneAction = Line(thread, name);
        mocap.m_Materials = new Material[0];
        mocap.m_Animations = new Animator[0];
        mocap.m_demoscene = Demo;
        EditorScene.Fill(mocap, go);
        GameScenes.Child(mocap.m_keyboardFill.gameObject, "PromptText").AddComponent<UnityEngine.UI.Text>();
        GameScenes.Child(mocap.m_gamepadFill.gameObject, "PromptText").AddComponent<UnityEngine.UI.Text>();
        return mocap;
    }

    static void Build()
    {
        AIScene.Box("Floor", new Vector3(0f, -0.5f, 30f), new Vector3(40f, 1f, 80f));
        new GameObject("A*").AddComponent<AstarPath>();

        MazeID = AIScene.Group("Maze");
        GuardID = AIScene.Group("Guard");
        NarrativeTests.PrefabManagers().m_SaveLoadManager.m_knownGroupIDs.Add(MazeID.gameObject);
        Maze = Creature("Maze", new Vector3(0f, 0f, 0f), MazeID);
        Ish = Creature("Ish", new Vector3(-4f, 0f, 0f), AIScene.Group("Ish"));
        Guard = Creature("Guard", new Vector3(3f, 0f, 1f), GuardID);
        Baby = Creature("Baby", new Vector3(0f, 0f, 20f), AIScene.Group("Baby"));
        AIScene.Box("ChamberWall", AIScene.At(0f, 16f), new Vector3(40f, 4f, 1f));
        BabyGuard = Creature("BabyGuard", new Vector3(4f, 0f, 20f), GuardID);

        GameObject go = new GameObject("DemoSceneControl");
        go.SetActive(false);
        Demo = go.AddComponent<DemoSceneControl>();
        TMCNarrativeThread scripted = NarrativeTests.Thread("DemoScripted");
        Demo.m_scriptedThread = scripted;
        Demo.m_IshVampThread = NarrativeTests.Thread("IshVamps");
        Line(Demo.m_IshVampThread, "Vamp1");
        Demo.m_ishVampBackground = new[] { NarrativeTests.Cue("VampBacking", 0.2f, "ScriptedAudio") };
        Demo.m_proBabyDemoScript = Line(scripted, "ProBabyDemoScript");
        Demo.m_IshSuperCutOutro = Line(scripted, "IshSuperCutOutro");
        Demo.m_proAfterFail = Line(scripted, "ProAfterFail");
        Demo.m_WaitForDemoAction = Line(scripted, "WaitForDemo");
        Demo.m_demoHero = Maze;
        Demo.m_demoStarfather = Ish;
        Demo.m_demoGuards = new List<BodyComponentNPC> { Guard };
        Demo.m_babyBody = Baby;
        Demo.m_guardsSpawnedToFightTheBaby = new List<BodyComponentNPC> { BabyGuard };
        GameScenes.SetField(Demo, "m_demoHeroID", MazeID);
        GameScenes.SetField(Demo, "m_audioListener", GameObject.Find("SECTR Audio").GetComponent<SECTR_AudioSystem>());
        Demo.m_postMocapPlacement = GameScenes.Child(go, "PostMocapPlacement").transform;
        Demo.m_postMocapPlacement.position = new Vector3(0f, 0f, -5f);
        Demo.m_codaPlanSequence = SequenceTests.Sequence("CodaPlan", new Vector3(0f, 0f, -150f), 2f);
        Demo.m_crowdController = GameScenes.Child(go, "Crowd").AddComponent<E4CrowdControl>();
        Demo.m_door1 = GameScenes.Child(go, "Door1").AddComponent<DemoDoorsOpen>();
        Demo.m_door2 = GameScenes.Child(go, "Door2").AddComponent<DemoDoorsOpen>();
        Demo.m_door1.m_rotateAmount = Demo.m_door2.m_rotateAmount = 90f;
        Demo.m_door1.m_rotateTime = Demo.m_door2.m_rotateTime = 0.5f;
        Demo.m_PreE4CameraControl = GameScenes.Child(go, "PreE4Cam").AddComponent<MocapCameraControl>();
        Demo.m_PostE4CameraControl = GameScenes.Child(go, "PostE4Cam").AddComponent<MocapCameraControl>();
        foreach (string name in new[] { "m_mocapSceneScript", "m_mocapScenePostDemo", "m_mocapSceneIntroIntoCharacter", "m_mocapSceneIshReactsToFail",
            "m_mocapSceneOutsideChamber", "m_mocapSceneReactToCombat", "m_mocapSceneIshResumeDemo", "m_mocapSceneIshCombatAftermath" })
        {
            GameScenes.SetField(Demo, name, Mocap(name, scripted));
        }
        EditorScene.Fill(Demo, go);
        GameScenes.Child(Demo.m_mocapUI, "Text").AddComponent<UnityEngine.UI.Text>();
        GameScenes.Child(Demo.m_goalUI.gameObject, "Text").AddComponent<UnityEngine.UI.Text>();
        Demo.m_windowedModeCanvas.gameObject.AddComponent<Animator>();
        ((Component)GameScenes.GetField(Demo, "m_timerLabelTop")).transform.parent = GameScenes.Child(go, "TimerPanel").transform;

        DemoRebootSequence reboot = GameScenes.Child(go, "Reboot").AddComponent<DemoRebootSequence>();
        Demo.m_rebootSequence = reboot;
        reboot.m_demoScript = Demo;
        reboot.m_delayTime = 0.02f;
        reboot.m_colorTargets = new[] { Color.white, Color.cyan };
        reboot.m_colorShiftTime = 0.5f;
        reboot.m_narativeThread = NarrativeTests.Thread("Coda");
        reboot.m_codaReactsToOverride = Line(reboot.m_narativeThread, "CodaReactsToOverride");
        reboot.m_codaReactsToMovement = Line(reboot.m_narativeThread, "CodaReactsToMovement");
        Assemble = reboot.m_assembleSequence = SequenceTests.Sequence("Assemble", new Vector3(0f, 0f, -160f), 1f);
        reboot.m_sswitchSequence = SequenceTests.Sequence("SSwitch", new Vector3(0f, 0f, -170f), 1f);
        EditorScene.Fill(reboot, reboot.gameObject);
        reboot.m_keyboardKill.AddComponent<UnityEngine.UI.Text>();
        GameScenes.Child(reboot.m_gamepadKill, "KillText").AddComponent<UnityEngine.UI.Text>();

        Demo.m_chamberPause = Volume("ChamberPause", new Vector3(0f, 0f, 4f), "OnChamberPause");
        Demo.m_babyTrigger = Volume("BabyTrigger", new Vector3(0f, 0f, 12f), "OnBabyTrigger");
        go.SetActive(true);
    }

    /// <summary>The demo FSM's current state, by type name.</summary>
    public static string State()
    {
        DemoSceneState state = Demo.m_demoSceneFSM.GetCurrentDemoState();
        return state == null ? "none" : state.GetType().Name;
    }

    /// <summary>Runs frames until the demo reaches the state; fails with the demo's debug text.</summary>
    public static void RunTo(string state, int maxFrames)
    {
        for (int i = 0; i < maxFrames && State() != "DemoSceneState" + state; i++)
        {
            EngineHost.RunFrame();
        }
        Xunit.Assert.True(State() == "DemoSceneState" + state, Describe());
    }

    /// <summary>The demo's own debug text and the log, for failure messages.</summary>
    public static string Describe()
    {
        return Demo.GetDemoSceneDebugInfo() + "\nBabyTrigger " + Demo.m_babyTrigger.activeSelf + " home " + (Maze.GetBrain().m_home ? Maze.GetBrain().m_home.name : "-")
            + " babyBrain " + Baby.GetBrain().enabled + "\n" + Game.Managers.m_VOManager.GetDebugInfoForVOManager() + AIScene.Describe(Maze, Guard, Baby);
    }
}
