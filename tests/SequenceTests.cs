/*
 * Tests how scripted sequences and cutscene scripts drive the overworld scene. Each test boots the
 * overworld with a content callback that builds its volumes and scripts. It then either moves the
 * player into a volume or calls the scripts directly, runs frames, and asserts on player input,
 * the cutscene flag, shown and hidden objects and the camera's parent. Floor and Sequence build
 * scene pieces; Save and Reload round-trip through the save file to prove a sequence remembers
 * that it ran. Save must finish before Reload starts.
 */
using UnityEngine;
using Xunit;

/// <summary>Scripted sequences and cutscenes.</summary>
public class SequenceTests
{
    /// <summary>Ground under the scene's volumes, so the player stands where the test puts them.</summary>
    public static void Floor()
    {
        // The box is centred at y -1.5 and is 1 thick, so its top is at y -1. At 400 by 400 it
        // lies under every volume the tests place, from x -60 to x 30.
        GameObject floor = new GameObject("Floor");
        floor.transform.position = new Vector3(0f, -1.5f, 0f);
        floor.AddComponent<BoxCollider>().size = new Vector3(400f, 1f, 400f);
    }

    /// <summary>A cutscene volume as a scene holds it: a trigger box with the sequence and its custom scripts.</summary>
    public static ScriptedSequenceTrigger Sequence(string name, Vector3 at, float length)
    {
        GameObject go = new GameObject(name);
        go.transform.position = at;
        // A trigger collider lets the player walk into the volume and raise trigger events without
        // being blocked by it.
        go.AddComponent<BoxCollider>().isTrigger = true;
        ScriptedSequenceTrigger sequence = go.AddComponent<ScriptedSequenceTrigger>();
        GameScenes.FillArt(sequence);
        sequence.SceneLength = length;
        // The ease curve rises from 0 to 2 by 0.1 s and holds 2 until the scene's length, so it
        // peaks above 1. The input-lock test replaces it with a curve that tops out at exactly 1.
        sequence.EaseInandOut = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.1f, 2f), new Keyframe(length, 2f));
        return sequence;
    }

    /// <summary>Saves progress and scene as the game does, running frames until the save completes.</summary>
    public static void Save()
    {
        bool saved = false;
        // The completion callback sets the flag, and RunUntil keeps running frames until it does,
        // so Reload only ever reads a finished save.
        Game.Managers.m_SaveLoadManager.InitiateSave(true, false, () => saved = true);
        Game.RunUntil(() => saved);
    }

    /// <summary>Restarts the scene from its save file, as Continue does.</summary>
    public static void Reload(string scene)
    {
        // Progress restoration is requested before the level loads, so it is already in place when
        // the new scene starts.
        SaveLoadManager.RestorePROgressUponStart(true, true);
        Application.LoadLevel(scene);
        // After one frame for the load to begin, frames run until both the load-completion flag
        // and the managers report finished.
        Game.Run(1);
        Game.RunUntil(() => SaveLoadManager.s_hasTriggeredLoadCompletionEvent && Game.Managers.IsFinishedLoading());
    }

    [Fact]
    public void EnteringTheVolumeRunsTheCutsceneOnceAndSavesThatItRan()
    {
        ScriptedSequenceTrigger sequence = null;
        GameObject shown = null, hidden = null;
        Game.Boot("2-OverWorld", frames: 10, content: () =>
        {
            sequence = Sequence("Cutscene", new Vector3(20f, 0f, 0f), 1f);
            sequence.gameObject.AddComponent<FogDownScript>();
            sequence.PlayerInputDisabled = true;
            sequence.AutoDisable = true;
            shown = new GameObject("ShownDuring");
            shown.SetActive(false);
            hidden = new GameObject("HiddenDuring");
            sequence.ActiveDuringSequence = new[] { shown };
            sequence.HiddenDuringSequence = new[] { hidden };
        });
        // Fog is set after boot so that a drop to 0 during the scene can only come from the
        // FogDownScript on the volume.
        RenderSettings.fogDensity = 0.5f;
        Assert.Empty(Game.Exceptions());

        // The volume's position is its box centre, so placing the player there puts them inside
        // the trigger.
        WorldManager.s_PlayerObject.transform.position = sequence.transform.position;
        Game.Run(10);
        Assert.True(sequence.IsSceneActive(), string.Join("\n", Game.Log));
        Assert.True(shown.activeSelf);
        Assert.False(hidden.activeSelf);
        Assert.Equal(0f, RenderSettings.fogDensity);
        Assert.False(PlayerInput.InputEnabled);
        Assert.True(WorldManager.s_PlayerBody.m_InCutscene);

        // The scene lasts 1 s; 120 frames is the limit for it to end, after which input, the
        // cutscene flag and both object lists must be back to their resting states.
        Game.RunUntil(() => !sequence.IsSceneActive(), 120);
        Assert.True(PlayerInput.InputEnabled);
        Assert.False(WorldManager.s_PlayerBody.m_InCutscene);
        Assert.False(shown.activeSelf);
        Assert.True(hidden.activeSelf);

        Save();
        // The first instance is kept so that NotSame can show that Reload rebuilt the volume
        // through the content callback and reassigned sequence.
        ScriptedSequenceTrigger first = sequence;
        Reload("2-OverWorld");
        Assert.NotSame(first, sequence);
        // On the rebuilt instance the triggerable flag is already false, so the scene's earlier
        // run was restored from the save.
        Assert.False(sequence.m_canBeenTriggered, string.Join("\n", Game.Log));
        WorldManager.s_PlayerObject.transform.position = sequence.transform.position;
        Game.Run(10);
        Assert.False(sequence.IsSceneActive());
        Assert.False(shown.activeSelf);
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void AnEaseCurveThatRisesToOneLocksInputDuringTheSequence()
    {
        ScriptedSequenceTrigger sequence = null;
        Game.Boot("2-OverWorld", frames: 10, content: () =>
        {
            sequence = Sequence("Cutscene", new Vector3(20f, 0f, 0f), 1f);
            // This curve has only two keys and ends at 1, its peak, with no fall-off key.
            sequence.EaseInandOut = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.1f, 1f));
            sequence.PlayerInputDisabled = true;
        });

        // RunSequence starts the scene directly, without the player entering the volume.
        sequence.RunSequence();
        Game.Run(20);
        Assert.False(PlayerInput.InputEnabled);
        Assert.True(WorldManager.s_PlayerBody.m_InCutscene);
        Game.RunUntil(() => !sequence.IsSceneActive(), 120);
        Assert.True(PlayerInput.InputEnabled);
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void OutsideTriggerWaitsForItsSequenceAndDelayAndAnEndWithoutInputKeepsInputOff()
    {
        ScriptedSequenceTrigger first = null, second = null;
        ScriptedSequenceOutsideTrigger outside = null;
        Game.Boot("2-OverWorld", frames: 10, content: () =>
        {
            Floor();
            first = Sequence("First", new Vector3(-30f, 0f, 0f), 0.5f);
            second = Sequence("Second", new Vector3(-60f, 0f, 0f), 0.5f);
            second.PlayerInputDisabled = true;
            second.m_endCondition = ScriptedSequenceEndCondition.NoInput;
            outside = new GameObject("Outside").AddComponent<ScriptedSequenceOutsideTrigger>();
            outside.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            outside.transform.position = new Vector3(30f, 0f, 0f);
            outside.m_sequenceToRun = second;
            outside.m_requiredSequence = first;
            outside.m_delay = 0.25f;
        });
        // Something else than the player entering a sequence's volume does not start it.
        GameObject crate = new GameObject("Crate");
        // The crate has a CharacterController and sits at the first volume's centre, yet the first
        // scene must not start, because only the player entering a volume starts it.
        crate.AddComponent<CharacterController>();
        crate.transform.position = first.transform.position;
        // The player stands in the outside trigger from the start, but the second scene must not
        // run while its required sequence has not.
        WorldManager.s_PlayerObject.transform.position = outside.transform.position;
        Game.Run(10);
        Assert.False(first.IsSceneActive());
        Assert.False(second.IsSceneActive());

        first.RunSequence();
        Game.RunUntil(() => !first.IsSceneActive(), 60);
        // Five frames after the first scene ends, the second has still not started, which the test
        // takes as the 0.25 s delay still running. The next 30 frames must see it start.
        Game.Run(5);
        Assert.False(second.IsSceneActive());
        Game.RunUntil(() => second.IsSceneActive(), 30);
        // Once it fires, the outside trigger deactivates its own object and clears its triggerable
        // flag.
        Assert.False(outside.gameObject.activeSelf);
        Assert.False(outside.m_canBeTriggered);

        Game.RunUntil(() => !second.IsSceneActive(), 60);
        // With the NoInput end condition, input stays off and the player stays in cutscene after
        // the scene ends.
        Assert.False(PlayerInput.InputEnabled);
        Assert.True(WorldManager.s_PlayerBody.m_InCutscene);
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void InterruptingOrDisablingASceneRestoresTheWorldAndReleasesInput()
    {
        ScriptedSequenceTrigger sequence = null;
        GameObject shown = null;
        Game.Boot("2-OverWorld", frames: 10, content: () =>
        {
            sequence = Sequence("Cutscene", new Vector3(20f, 0f, 0f), 5f);
            sequence.PlayerInputDisabled = true;
            sequence.m_sceneInterruptTime = 0.5f;
            shown = new GameObject("ShownDuring");
            shown.SetActive(false);
            sequence.ActiveDuringSequence = new[] { shown };
        });
        int finished = 0;
        sequence.RegisterDelegateSequenceFinished(() => finished++);

        sequence.RunSequence();
        Game.Run(20);
        Assert.False(PlayerInput.InputEnabled);
        // The second interrupt call must not add to the first: the finished delegate is later
        // counted exactly once.
        sequence.InterruptScene();
        sequence.InterruptScene();
        // Fifteen frames after the interrupt, the shown object is still active and the delegate
        // has not run. Thirty frames later the scene has wound down well before its 5 s length.
        Game.Run(15);
        Assert.True(shown.activeSelf);
        Assert.Equal(0, finished);
        Game.Run(30);
        Assert.False(shown.activeSelf);
        Assert.Equal(1, finished);
        Assert.False(sequence.IsSceneActive());

        // Turned off halfway, a running scene gives control back itself.
        Game.Boot("2-OverWorld", frames: 10, content: () =>
        {
            // The second boot builds a fresh scene, so sequence points to a new volume.
            sequence = Sequence("Cutscene", new Vector3(20f, 0f, 0f), 5f);
            sequence.PlayerInputDisabled = true;
        });
        sequence.RunSequence();
        Game.Run(20);
        Assert.False(PlayerInput.InputEnabled);
        // The scene's object is deactivated mid-scene, and within one frame input and the cutscene
        // flag are released.
        sequence.gameObject.SetActive(false);
        Game.Run(1);
        Assert.True(PlayerInput.InputEnabled);
        Assert.False(WorldManager.s_PlayerBody.m_InCutscene);
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void PlayerAnimationTriggerShowsItsObjectsAndFlysTheCameraForTheSceneLength()
    {
        PlayerAnimationTrigger trigger = null;
        MeshRenderer shown = null;
        Game.Boot("2-OverWorld", frames: 10, content: () =>
        {
            GameObject go = new GameObject("Flyby");
            go.transform.position = new Vector3(20f, 0f, 0f);
            go.AddComponent<BoxCollider>().isTrigger = true;
            go.AddComponent<Animation>();
            // OffsetCam, under RootCam, sits 5 units up; after 30 frames the world camera must be
            // parented to it.
            GameScenes.Child(GameScenes.Child(go, "RootCam"), "OffsetCam").transform.localPosition = new Vector3(0f, 5f, 0f);
            trigger = go.AddComponent<PlayerAnimationTrigger>();
            GameScenes.FillArt(trigger);
            trigger.MyAnim = new AnimationClip { name = "Flyby", length = 1f };
            trigger.SceneLength = 1f;
            // The ease rises to 1 by 0.2 s, holds until 0.8 s and falls to 0 at 1 s, matching the
            // 1 s clip and scene length.
            trigger.EaseInandOut = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 1f), new Keyframe(0.8f, 1f), new Keyframe(1f, 0f));
            shown = GameScenes.Placeholder(new GameObject("Shown")).GetComponent<MeshRenderer>();
            // The renderer starts disabled, so its being enabled during the scene shows that the
            // Show list acted.
            shown.enabled = false;
            trigger.Show = new[] { shown.gameObject };
        });
        Transform camera = WorldManager.s_worldCamera.transform;

        WorldManager.s_PlayerObject.transform.position = trigger.transform.position;
        Game.Run(30);
        Assert.True(shown.enabled);
        Assert.Equal(trigger.transform.FindChild("RootCam").FindChild("OffsetCam"), camera.parent);
        // After a total of 90 frames the scene is over: the renderer is off again and the camera
        // is back under the player.
        Game.Run(60);
        Assert.False(shown.enabled);
        Assert.Equal(WorldManager.s_PlayerObject.transform, camera.parent);
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Exceptions()));
    }

    [Fact]
    public void TrapSelfScriptGivesControlBackAfterItsSceneAndSavesThatItRan()
    {
        ScriptedSequenceTrigger sequence = null;
        TrapSelfSequence trap = null;
        Game.Boot("2-OverWorld", frames: 10, content: () =>
        {
            sequence = Sequence("TrapSelf", new Vector3(20f, 0f, 0f), 0.5f);
            sequence.PlayerInputDisabled = true;
            sequence.m_disablebodyImmediate = true;
            sequence.m_endCondition = ScriptedSequenceEndCondition.NoInput;
            trap = sequence.gameObject.AddComponent<TrapSelfSequence>();
            trap.sceneLength = 1f;
        });

        WorldManager.s_PlayerObject.transform.position = sequence.transform.position;
        // Entering the volume turns input off within 30 frames, and the low-resolution hand under
        // the camera is then rendered.
        Game.RunUntil(() => !PlayerInput.InputEnabled, 30);
        Assert.True(WorldManager.s_worldCamera.transform.FindChild("HandsBase").FindChild("LowResHand").renderer.enabled);
        // The trap's 1 s scene outlasts the 0.5 s sequence, so input is still off 45 frames later.
        // Input then returns despite the NoInput end condition that keeps it off in the
        // outside-trigger test.
        Game.Run(45);
        Assert.False(PlayerInput.InputEnabled);
        Game.RunUntil(() => PlayerInput.InputEnabled, 30);
        Assert.False(WorldManager.s_PlayerBody.m_InCutscene);

        Save();
        Reload("2-OverWorld");
        // The private triggered flag is read by reflection after the reload to show the trap's run
        // was saved.
        Assert.True((bool)GameScenes.GetField(trap, "m_hasBeenTriggered"));
        Assert.Empty(Game.Exceptions());
    }

    /// <summary>Cues due together all fire once, and StartTime does not run again to undo a later StopTime.</summary>
    [Fact]
    public void WeaponsSequenceFiresEachCueOnceSoStopTimeHoldsAfterStartTime()
    {
        WeaponsSequenceScript weapons = null;
        AudioSource audio = null;
        Game.Boot("2-OverWorld", frames: 10, content: () =>
        {
            weapons = new GameObject("WeaponsSequence").AddComponent<WeaponsSequenceScript>();
            GameScenes.FillArt(weapons);
            weapons.sceneLength = 5f;
            weapons.m_Sword = new GameObject("Sword");
            Animation mother = new GameObject("Mother").AddComponent<Animation>();
            mother.AddClip(new AnimationClip { length = 1f }, "Die");
            mother.AddClip(new AnimationClip { length = 1f }, "EndingLoop");
            weapons.m_MomScript = mother.gameObject.AddComponent<OpeningMotherSequence>();
            weapons.m_MomScript.MotherAnimation = mother;
            audio = new GameObject("Hum").AddComponent<AudioSource>();
            weapons.audios = new[] { audio };
            // Two identical LoseSword cues and a StartTime cue are all due at time 0, with
            // StopTime due at 0.5 s.
            weapons.m_Notifies.Add(new Notify { time = 0f, name = "LoseSword" });
            weapons.m_Notifies.Add(new Notify { time = 0f, name = "LoseSword" });
            weapons.m_Notifies.Add(new Notify { time = 0f, name = "StartTime" });
            weapons.m_Notifies.Add(new Notify { time = 0.5f, name = "StopTime" });
        });

        // Trigger fires the time-0 cues immediately, so the sword is already inactive when the
        // call returns.
        weapons.Trigger();
        Assert.False(weapons.m_Sword.activeSelf);
        // The sword is re-enabled and stays on over five frames, which shows that neither
        // LoseSword cue fires a second time.
        weapons.m_Sword.SetActive(true);
        Game.Run(5);
        Assert.True(weapons.m_Sword.activeSelf);
        Game.Run(60);
        // After 60 frames the StopTime cue has run, and the hum stays disabled because StartTime
        // does not fire again.
        Assert.False(audio.enabled);
        Assert.Empty(Game.Exceptions());
    }
}
