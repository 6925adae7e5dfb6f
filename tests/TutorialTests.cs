/*
 * Tests how tutorials reach the screen, from trigger volumes, PlayMaker actions, a delayed
 * self-trap help and a discovery guide. It also tests how presentation is recorded, saved and
 * gated by the tutorials option and reminder times. Tutorial edits a tutorial on the prefab
 * managers' TutorialManager from within the boot content callback. Volume builds 2 m trigger
 * boxes, and WalkTo places the player inside them. Pop-up help is read through ScreenTests' canvas
 * lookup, and saved state is read back from ES2 files.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

/// <summary>Tutorials, pop-up help and goals.</summary>
public class TutorialTests
{
    /// <summary>Gives one of the GlobalInfo prefab's tutorials its text (and whether it is modal, its reminder time).</summary>
    public static TMCTutorial Tutorial(string field, string text, bool modal = false, float reminder = -1f)
    {
        // The tutorial is fetched by field name through reflection. The text goes in through
        // SetField, while the modal flag and reminder threshold are assigned directly.
        TMCTutorial tutorial = (TMCTutorial)GameScenes.GetField(NarrativeTests.PrefabManagers().m_TutorialManager, field);
        GameScenes.SetField(tutorial, "m_tutorialText", text);
        tutorial.m_Modal = modal;
        tutorial.m_reminderThreshold = reminder;
        return tutorial;
    }

    /// <summary>A trigger volume (a 2 m box) holding T at the given place.</summary>
    public static T Volume<T>(Vector3 at) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.position = at;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // With size 2 and the default centre, the box reaches one unit each way from the given
        // point, so WalkTo to that point lands inside it.
        box.size = new Vector3(2f, 2f, 2f);
        return go.AddComponent<T>();
    }

    public static void WalkTo(Vector3 at)
    {
        // The player is placed directly rather than walked, and the two frames after it let the
        // trigger volumes react to the entry.
        WorldManager.s_PlayerObject.transform.position = at;
        Game.Run(2);
    }

    public static string PopUpHelp()
    {
        return ScreenTests.TextAt("PopUpHelpCanvas", "HelpText").text;
    }

    [Fact]
    public void ATriggerVolumeShowsItsTutorialOnceAndTheStatusIsSaved()
    {
        TriggerVolumeTutorialText first = null, second = null;
        ScreenTests.BootInWorld(() =>
        {
            // The term is given English and French text, and the tutorial text refers to it
            // through its LOCALIZE: key.
            LocalizationTests.Terms("TUT_MAP", "Press [Map] for the map", "Appuyez sur [Map] pour la carte");
            Tutorial("m_mapTraining", "LOCALIZE:TUT_MAP");
            first = Volume<TriggerVolumeTutorialText>(new Vector3(10f, 0f, 0f));
            second = Volume<TriggerVolumeTutorialText>(new Vector3(20f, 0f, 0f));
            GameScenes.SetField(first, "m_tutorialEnum", TutorialEnum.MapTraining);
            GameScenes.SetField(second, "m_tutorialEnum", TutorialEnum.MapTraining);
        });

        WalkTo(new Vector3(10f, 0f, 0f));
        Assert.Equal("TMCPopUpHelpScreen", ScreenTests.Top("secondary").GetType().Name);
        // The localized [Map] token is shown as the bound key: "Press [Map] for the map" becomes
        // "Press [M] for the map".
        Assert.Equal("Press [M] for the map", PopUpHelp());
        Assert.True(Game.Managers.m_TutorialManager.HasTutorialBeenPresented(TutorialEnum.MapTraining));
        // The volume switches itself off once it has fired.
        Assert.False(first.gameObject.activeSelf);

        // Shown once: it runs its time out, and a second volume for it shows nothing.
        Game.RunUntil(() => ScreenTests.Top("secondary") == null, 700);
        WalkTo(new Vector3(20f, 0f, 0f));
        Assert.Null(ScreenTests.Top("secondary"));

        // The tutorial statuses go into the progress file, not the scene file read in the next
        // test.
        Game.Managers.m_SaveLoadManager.InitiateSave(false);
        Game.Run(30);
        List<bool> statuses = ES2Reader.Create(SaveLoadManager.GetProgressFileName()).ReadList<bool>("tutorialStatuses");
        // Exactly one status is true: the map training shown above.
        Assert.Equal(1, statuses.Count(presented => presented));
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Log));
    }

    [Fact]
    public void PlayMakerActionsTriggerATutorialWithItsVoiceAndSetTheGoal()
    {
        PlayMakerFSM fsm = null;
        SECTR_AudioCue voice = null;
        ScreenTests.BootInWorld(() =>
        {
            LocalizationTests.Terms("GOAL_WELL", "Find the well", "Trouvez le puits");
            voice = NarrativeTests.Cue("SummonTalk", 0.5f, "OldPro");
            TMCNarrativeActionVO line = NarrativeTests.Line("SummonTalk", voice);
            TMCTutorial tutorial = Tutorial("m_summonPets", "Summon your pets");
            tutorial.m_narrativeThread = NarrativeTests.Thread("OldProTalk", line);
            tutorial.m_narrativeAction = line;
            CALRERATriggerTutorial teach = new CALRERATriggerTutorial();
            // Reset runs before the fields are set, so its defaults do not overwrite the tutorial
            // and goal chosen here.
            teach.Reset();
            teach.m_tutorialToTrigger = TutorialEnum.SummonPets;
            CALRERAUpdateGoal goal = new CALRERAUpdateGoal();
            goal.Reset();
            goal.Goal = "LOCALIZE:GOAL_WELL";
            fsm = new GameObject("Teacher").AddComponent<PlayMakerFSM>();
            // The only transition is from Idle to Teach on TEACH; entering Teach runs the tutorial
            // action, then the goal action.
            fsm.Fsm.States = new[]
            {
                new FsmState(fsm.Fsm) { Name = "Idle", Transitions = new[] { new FsmTransition { FsmEvent = new FsmEvent("TEACH"), ToState = "Teach" } } },
                new FsmState(fsm.Fsm) { Name = "Teach", Actions = new FsmStateAction[] { teach, goal } },
            };
        });

        fsm.SendEvent("TEACH");
        Game.Run(2);
        Assert.Equal("Summon your pets", PopUpHelp());
        Assert.True(NarrativeTests.Sounding(voice));
        Assert.Equal("Find the well", WorldManager.m_CurrentGoalText);

        // The goal goes into the scene's save file.
        Game.Managers.m_SaveLoadManager.InitiateSave(true);
        // Sixty frames give the save time to finish before its file is opened.
        Game.Run(60);
        Assert.Equal("Find the well", ES2Reader.Create(SaveLoadManager.GetSceneFileName("2-OverWorld")).Read<string>("m_CurrentGoalText"));
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Log));
    }

    [Fact]
    public void ModalFirstThenRemindersAndTheTutorialsOptionDecideWhatShows()
    {
        DiscoveryGuide guide = null;
        ScreenTests.BootInWorld(() =>
        {
            Tutorial("m_trapSelf", "Trap yourself", modal: true, reminder: 2f);
            Tutorial("m_recallLifeTutorial", "Recall your life");
            Volume<DelayedSelfTrapHelp>(new Vector3(10f, 0f, 0f)).m_waitTime = 0.5f;
            guide = Volume<DiscoveryGuide>(new Vector3(20f, 0f, 0f));
            guide.m_discoveryMessage = "Old lab";
        });
        TutorialManager tutorials = Game.Managers.m_TutorialManager;

        // With tutorials off in the options, one is marked presented but shows nothing.
        Game.Managers.m_options.m_tutorials = false;
        // With the option off, the attempt still succeeds and records the tutorial as presented;
        // it just puts nothing on the secondary stack.
        Assert.True(tutorials.AttemptTutorialPresentation(TutorialEnum.RecallLife));
        Game.Run(2);
        Assert.True(tutorials.HasTutorialBeenPresented(TutorialEnum.RecallLife));
        Assert.Null(ScreenTests.Top("secondary"));
        Game.Managers.m_options.m_tutorials = true;

        // The self-trap help waits its time after entry, then a modal tutorial shows as a dialogue.
        WalkTo(new Vector3(10f, 0f, 0f));
        // Twenty frames in, the 0.5 s wait has not yet run out, so the main stack still shows the
        // HUD.
        Game.Run(20);
        Assert.Equal("TMCOutsideHUDScreen", ScreenTests.Top("main").GetType().Name);
        Game.RunUntil(() => ScreenTests.Top("main") is TMCModalDialogueScreen, 30);
        Assert.Equal("Trap yourself", ScreenTests.TextAt("ModalCanvas", "ModalBackground/ModalText").text);
        Game.Run(20);
        Game.Press(KeyCode.Return);
        // Again before its reminder time: refused; after it: a pop-up, not the dialogue.
        Assert.False(tutorials.AttemptTutorialPresentation(TutorialEnum.TrapSelf));
        // 120 frames cover the 2 s reminder threshold set above, after which the attempt succeeds.
        Game.Run(120);
        Assert.True(tutorials.AttemptTutorialPresentation(TutorialEnum.TrapSelf));
        Game.Run(2);
        Assert.Equal("TMCOutsideHUDScreen", ScreenTests.Top("main").GetType().Name);
        Assert.Equal("Trap yourself", PopUpHelp());

        // A discovery point shows its message once.
        WalkTo(new Vector3(20f, 0f, 0f));
        Game.RunUntil(() => PopUpHelp() == "Old lab", 700);
        Assert.True(guide.m_discovered);
        Game.RunUntil(() => ScreenTests.Top("secondary") == null, 400);
        // Leaving the volume and coming back does not show the discovery message again.
        WalkTo(new Vector3(30f, 0f, 0f));
        WalkTo(new Vector3(20f, 0f, 0f));
        Assert.Null(ScreenTests.Top("secondary"));

        Assert.False(tutorials.AttemptTutorialPresentation(TutorialEnum.UNLOCK_FlyingCreaturesCantBeTrapped));
        Assert.True(tutorials.IsFlightTutorialUninhibited());
    }
}
