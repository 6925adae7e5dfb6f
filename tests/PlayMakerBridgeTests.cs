using System.IO;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

/// <summary>J27 PlayMaker bridge: the game's FSM actions and the TMCListenFor*Events listeners.</summary>
public class PlayMakerBridgeTests
{
    /// <summary>A PlayMaker FSM on go as a scene file holds it; it starts in its first state.</summary>
    static PlayMakerFSM Fsm(GameObject go, params FsmState[] states)
    {
        PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
        fsm.Fsm.States = states;
        return fsm;
    }

    /// <summary>A state holding actions, with transitions written "EVENT>State".</summary>
    static FsmState State(string name, FsmStateAction[] actions, params string[] transitions)
    {
        FsmState state = new FsmState(null) { Name = name, Actions = actions };
        state.Transitions = System.Array.ConvertAll(transitions, t => new FsmTransition { FsmEvent = new FsmEvent(t.Split('>')[0]), ToState = t.Split('>')[1] });
        return state;
    }

    static FsmStateAction[] Do(params FsmStateAction[] actions)
    {
        return actions;
    }

    static string LogText()
    {
        return string.Join("\n", Game.Log);
    }

    [Fact]
    public void DamageDealtByAnFsmReachesItsBodyListenerWhichSetsTheGoal()
    {
        PlayMakerFSM fsm = null;
        Game.Boot("0-TitleScreen", frames: 10, content: () => fsm = Fsm(GameObject.Find("Player"),
            State("Start", Do(
                new TMCDealDamage { victim = new FsmOwnerDefault(), damageAmount = 5 },
                new TMCListenForBodyEvents { m_bodyEventType = PlaymakerBodyEventType.Damage, m_bodyEvent = new FsmEvent("HURT") }),
                "HURT>Hurt"),
            State("Hurt", Do(new CALRERAUpdateGoal { Goal = "Find the well" }))));
        Game.Run(3);

        Assert.True(Game.Exceptions().Count == 0, LogText());
        Assert.Equal("Hurt", fsm.ActiveStateName);
        Assert.Equal(WorldManager.s_PlayerBody.GetMaxHealth() - 5, WorldManager.s_PlayerBody.GetCurrentHealth());
        Assert.Equal("Find the well", WorldManager.m_CurrentGoalText);
    }

    static SECTR_AudioCue Cue(float length)
    {
        SECTR_AudioCue cue = new SECTR_AudioCue();
        cue.AudioClips.Add(new AudioClip { length = length });
        return cue;
    }

    [Fact]
    public void AStateRunsTheGamesActionsAndModalHelpLeadsOn()
    {
        PlayMakerFSM fsm = null;
        TMCNarrativeThread thread = new TMCNarrativeThread();
        TMCNarrativeActionVO line = new TMCNarrativeActionVO { m_audioCue = Cue(2f) };
        thread.m_actionSequence.Add(line);
        GameObject shownBySequence = null;
        AudioSource source = null;
        Game.Boot("0-TitleScreen", frames: 10, content: () =>
        {
            shownBySequence = new GameObject("ShownBySequence");
            shownBySequence.SetActive(false);
            ScriptedSequenceTrigger sequence = new GameObject("Sequence").AddComponent<ScriptedSequenceTrigger>();
            GameScenes.FillArt(sequence);
            sequence.ActiveDuringSequence = new[] { shownBySequence };
            sequence.AutoDisable = true;
            source = new GameObject("Speaker").AddComponent<AudioSource>();
            source.clip = new AudioClip { length = 3f };
            fsm = Fsm(new GameObject("Director"),
                State("Act", Do(
                    new CALRERATriggerNarrativeThread { m_narrativeThreadReference = thread },
                    new CALRERATriggerTutorial { m_tutorialToTrigger = TutorialEnum.RecallLife },
                    new CALRERAScriptedSequenceTrigger { ScriptedSequence = sequence },
                    new TMCPlayAudio { source = source },
                    new CALRERAToggleMindspaceInput { DisableMindspaceInput = true },
                    new TMCModalHelp { HelpText = "Press E", HelpText_GamePad = "", m_postModalDialogEvent = new FsmEvent("HELPED") }),
                    "HELPED>Helped"),
                State("Helped", Do(new CALRERAToggleMindspaceInput { DisableMindspaceInput = false })));
        });
        Game.Run(2);

        GlobalManagers gm = Game.Managers;
        string log = LogText();
        Assert.True(Game.Exceptions().Count == 0, log);
        Assert.True(gm.m_narrativeThreadManager.HasActionBeenPlayed(thread, line), log);
        Assert.True(((TMCTutorial)GameScenes.GetField(gm.m_TutorialManager, "m_recallLifeTutorial")).m_hasBeenPresented);
        Assert.True(shownBySequence.activeSelf);
        Assert.True(source.isPlaying);
        Assert.True(MC_GUIInput.bLockMindspaceInput);
        Assert.Equal("Press E", ScreenTests.TextAt("ModalCanvas", "ModalBackground/ModalText").text);
        Assert.Equal("Act", fsm.ActiveStateName);

        GameObject.Find("ModalCanvas(Clone)").transform.Find("ContinueButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Game.Run(2);
        Assert.Equal("Helped", fsm.ActiveStateName);
        Assert.False(MC_GUIInput.bLockMindspaceInput);
        WorldManager.m_CurrentGoalText = string.Empty;
    }
}
