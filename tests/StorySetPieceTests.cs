/*
 * Drives whole story set pieces end to end: the call that takes the player from the overworld into
 * the demo, the void's intro and its hand-off to the menu, a player-controlled mocap camera panned
 * across north, and the demo's full run to the void. Each test boots a scene with the Steam
 * manager's static flags cleared. The setup callback gives the script under test the child
 * objects, labels, narrative threads and sequences it needs. The test then runs frames until a
 * scene load, a flag or a demo state is reached, and checks input locking, save and progress
 * files, unlocked achievements and the exception log.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Story set pieces: the IT call into the demo, the void's finale.</summary>
public class StorySetPieceTests
{
    /// <summary>Boots as a fresh process would: the Steam manager's request flags are statics that outlive a quit.</summary>
    internal static void Boot(string scene, System.Action content)
    {
        TMCSteamManager.s_statsRequested = false;
        TMCSteamManager.s_statStoragePending = false;
        Game.Boot(scene, frames: 20, content: content);
    }

    static bool Achieved(TMCAchievementEnum id)
    {
        bool achieved;
        return SteamUserStats.GetAchievement(id.ToString(), out achieved) && achieved;
    }

    /// <summary>
    /// Adds a Text to a named child and returns it, so it can be assigned straight to the script
    /// field that needs a label.
    /// </summary>
    static Text Label(GameObject parent, string name)
    {
        return GameScenes.Child(parent, name).AddComponent<Text>();
    }

    [Fact]
    public void TheITCallLocksInputSavesAndLoadsTheDemoWithProgress()
    {
        CodaBastardITCallScript call = null;
        GameObject bastard = null;
        Boot("2-OverWorld", () =>
        {
            call = new GameObject("ITChat").AddComponent<CodaBastardITCallScript>();
            GameScenes.FillArt(call);
            call.m_colorTargets = new[] { Color.white, Color.red };
            call.m_contactText = Label(call.gameObject, "Contact");
            // This label goes in through GameScenes.SetField, unlike the fields beside it, which
            // are assigned directly.
            GameScenes.SetField(call, "m_BastardHeaderText", Label(call.gameObject, "Header"));
            call.m_textFields = new[] { Label(call.gameObject, "Line0") };
            bastard = new GameObject("SkyBastard");
        });
        // Checked before the transition so that a fault while building the call is not mistaken
        // for one in the level change.
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Exceptions()));

        // Input is locked and the bastard object is hidden within this call, before any frame
        // runs.
        call.LevelTranstionToDemo(bastard);
        Assert.False(PlayerInput.InputEnabled);
        Assert.False(bastard.activeSelf);
        // Up to 300 frames for the demo scene to load; by then input must be enabled again.
        Game.RunUntil(() => Application.loadedLevelName == "3-DemoScene", 300);
        Assert.True(PlayerInput.InputEnabled);
        // The overworld's scene save file must exist, so the transition saves before it loads the
        // demo.
        Assert.True(System.IO.File.Exists(SaveLoadManager.GetSceneFileName("2-OverWorld")));
        // The achievement is checked only once loading has completed and the managers report they
        // are finished.
        Game.RunUntil(() => SaveLoadManager.s_hasTriggeredLoadCompletionEvent && Game.Managers.IsFinishedLoading(), 300);
        Assert.True(Achieved(TMCAchievementEnum.TMC_ACHIEVEMENT_SKYBASTARD));
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Exceptions()));
    }

    [Fact]
    public void TheVoidPlaysItsIntoThenSavesTheInvitationAndLoadsTheMenuAfterTheLastLine()
    {
        VoidControlScript voidControl = null;
        ScriptedSequenceTrigger internetIn = null;
        TMCNarrativeThread toTitle = null;
        Boot("4-TheVoid", () =>
        {
            GameObject go = new GameObject("VoidControl");
            voidControl = go.AddComponent<VoidControlScript>();
            GameScenes.FillArt(voidControl);
            // These six fields each get a Text label, set by name through reflection.
            foreach (string name in new[] { "m_adminUsernameText", "m_codaSkyBastardCanvasHeader", "m_UIControlHelpUp", "m_UIControlHelpUpGamepad", "m_UIControlHelpDown", "m_UIControlHelpDownGamepad" })
            {
                GameScenes.SetField(voidControl, name, Label(go, name));
            }
            // These four fields each get a plain child object, with no Text on it.
            foreach (string name in new[] { "m_codaSkyBastardCanvasObject", "m_playerVoidReticle", "m_UIControls", "m_UIControlsGamepad" })
            {
                GameScenes.SetField(voidControl, name, GameScenes.Child(go, name));
            }
            voidControl.m_FPSCounter = GameScenes.Child(go, "FPS");
            // The FPS counter object gets its own Text child.
            Label(voidControl.m_FPSCounter, "Text");
            voidControl.m_proIntroRoom = new GameObject("ProIntroRoom");
            // m_proIshQuit is assigned inside the argument, so the void thread's only line is the
            // same object the script holds as its quit line.
            voidControl.m_voidThread = NarrativeTests.Thread("Void", voidControl.m_proIshQuit = NarrativeTests.Line("IshQuit", NarrativeTests.Cue("IshQuit", 0.5f, "VO")));
            toTitle = NarrativeTests.Thread("GoToTitle", NarrativeTests.Line("Title1", NarrativeTests.Cue("Title1", 0.5f, "VO")),
                NarrativeTests.Line("Title2", NarrativeTests.Cue("Title2", 0.5f, "VO")));
            // The title thread has two lines of 0.5 s each, which the menu load has to wait out.
            voidControl.m_ProGoToTitleVOThread = toTitle;
            internetIn = SequenceTests.Sequence("InternetIn", new Vector3(0f, 0f, -50f), 1f);
            voidControl.m_InternetInSequence = internetIn;
        });

        // The intro: the old pro's line, then the pro room goes and the internet comes in.
        Game.RunUntil(() => !voidControl.m_proIntroRoom.activeSelf, 300);
        // Waits for the internet sequence to start, then checks that the script marked the
        // bastards as connecting by that point.
        Game.RunUntil(() => internetIn.IsSceneActive(), 200);
        Assert.True(voidControl.m_bastardsConnecting);
        // The invitation is triggered only after the sequence has run its course.
        Game.RunUntil(() => !internetIn.IsSceneActive(), 200);

        voidControl.ProInvitesYouToTitle();
        // The title-screen invitation flag is set within the call, before any frame runs.
        Assert.True(MC_GUIButton_TitleScreen.s_invitationFromOldProBackToWhereWeMet);
        Game.Run(60);
        // Sixty frames later the void is still loaded, so the menu load waits on the title thread
        // rather than starting at once.
        Assert.Equal("4-TheVoid", Application.loadedLevelName);
        Game.RunUntil(() => Application.loadedLevelName == "5-MenuScreenRedux", 900);
        // The progress file must record the void as the loaded level, which shows the progress
        // save happened before the menu load.
        ES2Reader progress = ES2Reader.Create(SaveLoadManager.GetProgressFileName());
        Assert.Equal("4-TheVoid", progress.Read<string>("loadedLevelName"));
        Game.RunUntil(() => SaveLoadManager.s_hasTriggeredLoadCompletionEvent && Game.Managers.IsFinishedLoading(), 300);
        // EZ Bake access and the achievement are checked only after the menu scene has finished
        // loading.
        Assert.True(WorldManager.s_playerInventory.m_playerHasEZBakeAccess);
        Assert.True(Achieved(TMCAchievementEnum.TMC_ACHIEVEMENT_PASSENGER), string.Join("\n", Game.Log));
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Exceptions()));
    }

    [Fact]
    public void AMocapCameraPannedPastNorthStopsAtItsLimitInsteadOfJumpingBack()
    {
        MocapCameraControl cam = null;
        Boot("3-DemoScene", () =>
        {
            cam = new GameObject("PreE4Cam").AddComponent<MocapCameraControl>();
            // Yaw 355 is five degrees short of north, so a pan to the right crosses the 360/0
            // wrap.
            cam.transform.localRotation = Quaternion.Euler(0f, 355f, 0f);
            cam.m_moveIncrements = 60f;
            cam.m_playerControlled = true;
        });

        // Held right for a third of a second: 20 degrees asked, clamped at the 15-degree limit.
        InputFeed.KeyDown(KeyCode.RightArrow);
        Game.Run(20);
        InputFeed.KeyUp(KeyCode.RightArrow);
        // eulerAngles.y reads from 0 to 360, so the expected 10 is 355 + 15 wrapped past 360; an
        // unclamped pan would read 15, and a jump back would land far from both.
        Assert.Equal(10f, cam.transform.localRotation.eulerAngles.y, 1);
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Exceptions()));
    }

    [Fact]
    public void TheDemoRunsFromTheRebootThroughBothEditWindowsToTheBabysFailureAndLoadsTheVoid()
    {
        // Boots the demo scene, which starts in its opening-sequences state.
        DemoScene.Boot();
        DemoSceneControl demo = DemoScene.Demo;
        Assert.Equal("DemoSceneStateOpeningSequences", DemoScene.State());
        // Up to 3000 frames for the opening sequences to reach the assemble sequence.
        Game.RunUntil(() => DemoScene.Assemble.IsSceneActive(), 3000);
        demo.StartHackSequence(); // the assemble sequence's "StartHacking" notify
        // The header naming the tester shows the hack sequence has begun, while the state is still
        // the opening one.
        Game.RunUntil(() => demo.m_BastardHeaderText.text.Contains("Tester"), 600);
        Assert.Equal("DemoSceneStateOpeningSequences", DemoScene.State());
        WorldManager.s_PlayerObject.transform.position += new Vector3(0f, 0f, 1f); // the player's first move
        // RunTo advances the demo until it reaches the named state or the frame limit runs out.
        DemoScene.RunTo("FirstEditWindow", 600);
        // During the edit window the world is frozen, with a time scale of zero, and inspection is
        // allowed.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(DemoSceneControl.s_inspectionIsAllowed);

        // The player's edit: the stage guard now hates Maze. After Ish's vamp the show goes live.
        ((BehaviorComCreature)DemoScene.Guard.GetBehaviorCapabilities()).AddEnemy(DemoScene.MazeID);
        DemoScene.RunTo("PlayToChamber", 600);
        // Inspection is withdrawn as soon as play resumes toward the chamber.
        Assert.False(DemoSceneControl.s_inspectionIsAllowed);
        DemoScene.RunTo("FixDemo", 600);
        Assert.Equal(1f, Time.timeScale);
        DemoScene.RunTo("SecondEditWindow", 3000);
        // By the second edit window the guard, now hostile to Maze, is no longer alive.
        Assert.False(DemoScene.Guard.WasAliveAndWellLastFrame());
        Game.RunUntil(() => DemoSceneControl.s_inspectionIsAllowed, 600);

        // The second edit: the baby now hates Maze. Maze walks to the chamber, the doors open and
        // the baby, woken by her entering its room, breaks the demo.
        ((BehaviorComCreature)DemoScene.Baby.GetBehaviorCapabilities()).AddEnemy(DemoScene.MazeID);
        DemoScene.RunTo("PlayToBaby", 600);
        DemoScene.RunTo("Conclusion", 3000);
        Assert.True(demo.m_hasReachedTheChamber);
        // The first door stands at 90 degrees of yaw, meaning it has opened.
        Assert.Equal(90f, demo.m_door1.transform.eulerAngles.y, 1);
        Assert.True(DemoScene.BabyGuard.gameObject.activeSelf);
        // Maze's brain has the baby as its enemy body, which ties the breakdown to the second
        // edit.
        Assert.Same(DemoScene.Baby, DemoScene.Maze.GetBrain().GetEnemyBody());

        // Pro laughs, seizes the feed and Ish gives his whole speech; then the player kills the feed.
        Game.RunUntil(() => demo.m_killFeedActive, 1200);
        // When the kill-feed prompt appears, the whole speech has played and the simulation is
        // paused.
        Assert.True(demo.m_starfatherHasCompletedHisEntireSpeech);
        Assert.True(Game.Managers.IsSimPaused());
        // Escape is held for one frame, then released, to kill the feed.
        InputFeed.KeyDown(KeyCode.Escape);
        Game.Run(1);
        InputFeed.KeyUp(KeyCode.Escape);
        Game.RunUntil(() => Application.loadedLevelName == "4-TheVoid", 300);
        Assert.True(Achieved(TMCAchievementEnum.TMC_ACHIEVEMENT_STARFATHER));
        Game.RunUntil(() => SaveLoadManager.s_hasTriggeredLoadCompletionEvent && Game.Managers.IsFinishedLoading(), 300);
        // After the void loads, Maze's group is in the player's inventory and the player is no
        // longer in a cutscene.
        Assert.True(WorldManager.s_playerInventory.HasGroupIDInInventory(DemoScene.MazeID));
        Assert.False(WorldManager.s_PlayerBody.m_InCutscene);
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Exceptions()));
    }
}
