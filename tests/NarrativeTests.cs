/*
 * Builds narrative content in code: audio cues on buses of the scene's SECTR audio tree,
 * voice-over lines with timed subtitle tags, threads tracked by the GlobalInfo prefab's narrative
 * manager, usable commentary objects and PlayMaker triggers. Each test creates its content inside
 * the ScreenTests.BootInWorld callback. It then steps the game with Game.Run and Game.RunUntil,
 * watching playing AudioSources through Sounding and the subtitle canvas through Subtitle. The
 * tests cover line order and saved flags, present-once, the subtitle rules for language, option
 * and pause, music replacement, readables, and a replay from a completion callback.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Narrative threads, voice-over, music and subtitles.</summary>
public class NarrativeTests
{
    /// <summary>A bus of the scene's SECTR audio system, by name.</summary>
    public static SECTR_AudioBus Bus(string name)
    {
        // Breadth-first walk from the master bus: the list grows while the loop reads it, and the
        // loop re-reads Count on every pass, so appended children are visited as well.
        List<SECTR_AudioBus> open = new List<SECTR_AudioBus> { GameObject.Find("SECTR Audio").GetComponent<SECTR_AudioSystem>().MasterBus };
        for (int i = 0; i < open.Count; i++)
        {
            open.AddRange(open[i].Children);
        }
        // A name no bus has gives null; if two buses share a name, the one nearest the master bus
        // wins.
        return open.Find(b => b.name == name);
    }

    /// <summary>An audio cue asset with one clip of the given length.</summary>
    public static SECTR_AudioCue Cue(string name, float seconds, string bus, bool loops = false)
    {
        // The bus is looked up when the cue is made, which needs the scene's SECTR Audio object,
        // so the tests make cues inside the boot callback.
        SECTR_AudioCue cue = new SECTR_AudioCue { name = name, Bus = Bus(bus), Loops = loops };
        // Sounding identifies a cue by this first clip, so each cue needs its own clip.
        cue.AudioClips.Add(new AudioClip { name = name, length = seconds });
        return cue;
    }

    /// <summary>A voice-over action whose subtitles are the given loc tags, one a second from 0.</summary>
    public static TMCNarrativeActionVO Line(string name, SECTR_AudioCue cue, params string[] subtitleTags)
    {
        TMCNarrativeActionVO line = new TMCNarrativeActionVO { name = name, m_audioCue = cue };
        for (int i = 0; i < subtitleTags.Length; i++)
        {
            // Entry i starts at i seconds: tags A, B, C start at 0, 1 and 2.
            line.m_subtitleEntries.Add(new TMCSubtitleEntry { m_startTime = i, m_subtitleLocTag = subtitleTags[i] });
        }
        return line;
    }

    /// <summary>A narrative thread asset, tracked by GlobalInfo's narrative manager as the prefab lists it.</summary>
    public static TMCNarrativeThread Thread(string name, params TMCNarrativeAction[] actions)
    {
        return GameScenes.Thread(PrefabManagers(), name, actions);
    }

    /// <summary>The managers held by the GlobalInfo prefab, whose serialized data the game copies at boot.</summary>
    public static GlobalManagers PrefabManagers()
    {
        // The managers are read from a non-public field by reflection, so content added here is
        // part of the data the game copies at boot.
        return (GlobalManagers)GameScenes.GetField(((GameObject)Resources.Load("GlobalInfo")).GetComponent<GlobalInfoComponent>(), "m_globalManagers");
    }

    /// <summary>A usable story point of the thread, as the scene holds one.</summary>
    public static CommentaryObject Commentary(TMCNarrativeThread thread, TMCNarrativeAction specific = null)
    {
        GameObject go = new GameObject("Commentary");
        go.AddComponent<BoxCollider>();
        CommentaryObject commentary = go.AddComponent<CommentaryObject>();
        GameScenes.SetField(commentary, "m_narrativeThreadReference", thread);
        GameScenes.SetField(commentary, "m_specificNarrativeAction", specific);
        // The Tape child is what the tests expect hidden once the tape is used, or given m_usedMat
        // for a readable.
        commentary.Children = new[] { GameScenes.Placeholder(GameScenes.Child(go, "Tape")) };
        commentary.m_usedMat = new Material(Shader.Find("Placeholder"));
        return commentary;
    }

    /// <summary>A PlayMaker FSM whose "Play" state triggers the thread (its next line, or the given action).</summary>
    public static PlayMakerFSM Trigger(TMCNarrativeThread thread, TMCNarrativeAction specific = null)
    {
        PlayMakerFSM fsm = new GameObject("NarrativeTrigger").AddComponent<PlayMakerFSM>();
        CALRERATriggerNarrativeThread action = new CALRERATriggerNarrativeThread();
        // Reset runs before the fields are assigned, so its defaults cannot overwrite the thread
        // and action.
        action.Reset();
        action.m_narrativeThreadReference = thread;
        action.m_specificNarrativeAction = specific;
        // Idle moves to Play on the PLAY event, and Play runs the trigger action; tests fire it
        // with SendEvent("PLAY").
        fsm.Fsm.States = new[]
        {
            new FsmState(fsm.Fsm) { Name = "Idle", Transitions = new[] { new FsmTransition { FsmEvent = new FsmEvent("PLAY"), ToState = "Play" } } },
            new FsmState(fsm.Fsm) { Name = "Play", Actions = new FsmStateAction[] { action } },
        };
        return fsm;
    }

    public static bool Sounding(SECTR_AudioCue cue)
    {
        // A cue is sounding while any AudioSource plays its first clip; Cue gives every cue
        // exactly one clip.
        return Object.FindObjectsOfType<AudioSource>().Any(s => s.clip == cue.AudioClips[0] && s.isPlaying);
    }

    public static string Subtitle()
    {
        return ScreenTests.TextAt("SubtitleCanvas", "Backing/Text").text;
    }

    [Fact]
    public void CommentaryAndTriggerPlayLinesInOrderWithSubtitlesAndSaveThem()
    {
        SECTR_AudioCue first = null, second = null;
        TMCNarrativeThread thread = null;
        CommentaryObject tape = null;
        PlayMakerFSM trigger = null;
        ScreenTests.BootInWorld(() =>
        {
            LocalizationTests.Terms("LOG1_A", "Day one.", "Jour un.", "LOG2_A", "Day two.", "Jour deux.");
            first = Cue("Log1", 1.5f, "VO");
            second = Cue("Log2", 1f, "VO");
            thread = Thread("Logs", Line("Log1", first, "LOG1_A"), Line("Log2", second, "LOG2_A"));
            tape = Commentary(thread);
            trigger = Trigger(thread);
        });
        Game.Managers.m_options.m_narrativeSubtitles = true;

        // The tape and the trigger are used in the same frame, and the asserts expect the second
        // to queue Log2 rather than replay Log1.
        tape.OnFrob(WorldManager.s_PlayerBody);
        trigger.SendEvent("PLAY");
        Game.Run(2);
        float started = Time.time;
        Assert.True(Sounding(first));
        Assert.False(Sounding(second));
        Assert.Equal("Day one.", Subtitle());
        Assert.False(tape.Children[0].activeSelf);

        Game.RunUntil(() => !Sounding(first), 200);
        // The window around the 1.5-second clip allows for frame steps at both ends.
        Assert.InRange(Time.time - started, 1.45f, 1.6f);
        Game.RunUntil(() => Sounding(second), 5);
        Assert.Equal("Day two.", Subtitle());
        Game.RunUntil(() => !TMCVOManager.IsCueInProgress(second), 100);
        // Once the subtitle screen leaves its layer, the text is expected empty and the canvas
        // inactive.
        Game.RunUntil(() => ScreenTests.Top("subtitle") == null, 300);
        Assert.Equal("", Subtitle());
        Assert.False(ScreenTests.Canvas("SubtitleCanvas").activeSelf);

        TMCNarrativeThreadManager narrative = Game.Managers.m_narrativeThreadManager;
        Assert.True(narrative.HasActionBeenPlayed(thread, thread.m_actionSequence[1]));
        Assert.Null(narrative.GetNextUnplayedActionPrefab(thread));
        // The flags go into the progress file.
        Game.Managers.m_SaveLoadManager.InitiateSave(false);
        Game.Run(30);
        // The progress file lists the presented action names under the thread name followed by
        // NarrativeThreadInstance.m_hasBeenPresented.
        Assert.Equal(new[] { "Log1", "Log2" }, ES2Reader.Create(SaveLoadManager.GetProgressFileName()).ReadList<string>("Logs.NarrativeThreadInstance.m_hasBeenPresented"));
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Log));
    }

    [Fact]
    public void ALineIsPresentedOnceAndItsSubtitlesFollowLanguageOptionAndPause()
    {
        TMCNarrativeThread thread = null;
        SECTR_AudioCue cue = null, cue2 = null;
        ScreenTests.BootInWorld(() =>
        {
            LocalizationTests.Terms("HI", "Hello.", "Bonjour.", "BYE", "Bye.", "Salut.");
            cue = Cue("Hi", 0.5f, "VO");
            cue2 = Cue("Bye", 0.5f, "VO");
            thread = Thread("Greetings", Line("Hi", cue, "HI"), Line("Bye", cue2, "BYE"));
        });
        TMCNarrativeThreadManager narrative = Game.Managers.m_narrativeThreadManager;
        TMCOptions options = Game.Managers.m_options;
        List<string> done = new List<string>();
        // English with subtitles turned off is the case where no subtitle is shown.
        options.m_narrativeSubtitles = false;

        // English with subtitles off: the line plays without subtitles.
        Assert.True(narrative.PlayNarrativeAction(thread, thread.m_actionSequence[0], null, null, a => done.Add(a.name)));
        Game.Run(2);
        Assert.True(Sounding(cue));
        Assert.Null(ScreenTests.Top("subtitle"));
        Game.RunUntil(() => done.Count == 1, 60);

        // Presented once: asked again, it answers at once and does not play.
        Assert.False(narrative.PlayNarrativeAction(thread, thread.m_actionSequence[0], null, null, a => done.Add(a.name)));
        // The second request still ran the completion callback, at once, so "Hi" appears twice.
        Assert.Equal(new[] { "Hi", "Hi" }, done);
        Game.Run(2);
        Assert.False(Sounding(cue));

        // Another language shows the subtitles whatever the option says.
        options.m_language = SupportedLanguage.French;
        options.RefreshLanguage(Game.Managers);
        narrative.PlayNarrativeAction(thread, thread.m_actionSequence[1]);
        Game.Run(2);
        // The subtitle shows in French even though m_narrativeSubtitles is still false.
        Assert.Equal("Salut.", Subtitle());

        // A pausing screen stops the line's time with the world's.
        ScreenTests.Screens.ShowModalDialogue("Paused");
        Game.Run(90);
        // The cue lasts 0.5 seconds, so still being in progress after 90 frames shows the dialogue
        // stopped its time.
        Assert.True(TMCVOManager.IsCueInProgress(cue2));
        Game.Run(20);
        // Return closes the dialogue, after which the cue is expected to finish within 40 frames.
        Game.Press(KeyCode.Return);
        Game.RunUntil(() => !TMCVOManager.IsCueInProgress(cue2), 40);
    }

    [Fact]
    public void MusicActionsChangeTheMusicAndReadablesOpenThePage()
    {
        TMCNarrativeThread thread = null;
        SECTR_AudioCue calm = null, fight = null;
        CommentaryObject note = null;
        PlayMakerFSM trigger = null;
        ScreenTests.BootInWorld(() =>
        {
            LocalizationTests.Terms("NOTE_1", "Dear diary", "Cher journal");
            calm = Cue("Calm", 30f, "TMCMusic", loops: true);
            fight = Cue("Fight", 30f, "TMCMusic", loops: true);
            // Both music actions are explicit-only, and the commentary given no specific action
            // opens the readable when used.
            thread = Thread("Extras",
                new TMCNarrativeActionMusic { name = "Calm", m_audioCue = calm, m_canOnlyBePlayedExplicitly = true },
                new TMCNarrativeActionMusic { name = "Fight", m_audioCue = fight, m_canOnlyBePlayedExplicitly = true },
                new TMCNarrativeActionReadable { name = "Note", m_LogLocalizedEntry = "NOTE_1" });
            note = Commentary(thread);
            // The trigger names the Calm action directly, so PLAY starts Calm.
            trigger = Trigger(thread, thread.m_actionSequence[0]);
        });
        TMCVOManager vo = Game.Managers.m_VOManager;
        TMCNarrativeThreadManager narrative = Game.Managers.m_narrativeThreadManager;

        trigger.SendEvent("PLAY");
        Game.Run(2);
        Assert.True(vo.IsMusicCueInProgress(calm));
        List<string> done = new List<string>();
        // Music may be played again; the music action lasts until other music replaces it.
        Assert.True(narrative.PlayNarrativeAction(thread, thread.m_actionSequence[0], null, null, a => done.Add(a.name)));
        Game.Run(60);
        Assert.Empty(done);
        narrative.PlayNarrativeAction(thread, thread.m_actionSequence[1]);
        Game.Run(2);
        Assert.True(vo.IsMusicCueInProgress(fight));
        Assert.False(vo.IsMusicCueInProgress(calm));
        Assert.Equal(new[] { "Calm" }, done);

        // The readable opens its page; the note stays usable, marked as read.
        note.OnFrob(WorldManager.s_PlayerBody);
        Game.Run(1);
        Assert.Equal("TMCReadableTextScreen", ScreenTests.Top("main").GetType().Name);
        Assert.Equal("Dear diary", ScreenTests.TextAt("DevLogCanvas", "Backing/Text").text);
        // The readable page pauses time; closing it with Escape brings the time scale back to 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.Same(note.m_usedMat, note.Children[0].GetComponent<MeshRenderer>().material);
        Assert.True(note.CanBeFrobbed(WorldManager.s_PlayerBody));
        Game.Run(20);
        Game.Press(KeyCode.Escape);
        Game.RunUntil(() => ScreenTests.Top("main").GetType().Name == "TMCOutsideHUDScreen", 60);
        Assert.Equal(1f, Time.timeScale);

        // Using the note again reopens the page, because readables stay usable after their first
        // read.
        note.OnFrob(WorldManager.s_PlayerBody);
        Game.Run(1);
        Assert.Equal("TMCReadableTextScreen", ScreenTests.Top("main").GetType().Name);
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Log));
    }

    /// <summary>A line whose completion callback plays it again plays a second time, and its first presentation gives one inventory notice.</summary>
    [Fact]
    public void ALineReplayedByItsCompletionCallbackPlaysAgainWithOneInventoryNotice()
    {
        TMCNarrativeThread thread = null;
        SECTR_AudioCue cue = null;
        ScreenTests.BootInWorld(() =>
        {
            LocalizationTests.Terms("ADDEDTOINVENTORY", "Added", "Ajout");
            cue = Cue("Again", 0.5f, "VO");
            TMCNarrativeActionVO line = Line("Again", cue);
            // Turning off m_onlyPresentOnce allows the replay, and m_displayedLabel supplies the
            // "Again" in the inventory notice.
            GameScenes.SetField(line, "m_onlyPresentOnce", false);
            GameScenes.SetField(line, "m_displayedLabel", "Again");
            thread = Thread("Repeats", line);
        });
        TMCNarrativeThreadManager narrative = Game.Managers.m_narrativeThreadManager;
        // The HUD's info screen is reached through two non-public fields to read the notice it
        // shows.
        object info = GameScenes.GetField(GameScenes.GetField(ScreenTests.Screens, "m_outsideHUDScreen"), "m_infoScreen");
        int ends = 0;

        // The callback replays the line with no callback of its own, so the second play leaves
        // ends at 1.
        narrative.PlayNarrativeAction(thread, thread.m_actionSequence[0], null, null, a => { ends++; narrative.PlayNarrativeAction(thread, a); });
        Game.RunUntil(() => ends == 1, 60);
        Game.Run(2);
        Assert.True(Sounding(cue));
        Game.Run(40);
        // Only the first presentation adds the ADDEDTOINVENTORY notice, so the text holds one
        // "Added: Again" line despite two plays.
        Assert.Equal("Added: Again\n", GameScenes.GetField(info, "m_displayedText"));
        Game.RunUntil(() => !Sounding(cue), 60);
        Game.Run(2);
        Assert.Equal(1, ends);
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Log));
    }
}
