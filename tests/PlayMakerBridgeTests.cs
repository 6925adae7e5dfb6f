/*
 * Builds PlayMaker state machines in code on scene objects inside each boot's content callback,
 * fills their states with the game's FSM actions and listeners, then runs frames and checks which
 * state each machine reached, together with the game state those actions changed. Fsm, State and
 * Do only assemble machines. Transitions happen when damage, inventory changes, a save being
 * restored, modal dialogs or the check actions send the events named in those transitions. Several
 * tests seed an FsmBool with the opposite of the expected result, so that each assertion proves
 * the action wrote the value.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

/// <summary>PlayMaker bridge: the game's FSM actions and the TMCListenFor*Events listeners.</summary>
public class PlayMakerBridgeTests
{
    /// <summary>A PlayMaker FSM on go as a scene file holds it; it starts in its first state.</summary>
    static PlayMakerFSM Fsm(GameObject go, params FsmState[] states)
    {
        // Only States is assigned and StartState is left unset, unlike Listener in PropTests,
        // which names its start state.
        PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
        fsm.Fsm.States = states;
        return fsm;
    }

    /// <summary>A state holding actions, with transitions written "EVENT>State".</summary>
    static FsmState State(string name, FsmStateAction[] actions, params string[] transitions)
    {
        FsmState state = new FsmState(null) { Name = name, Actions = actions };
        // Each transition string is split at '>': "HURT>Hurt" gives the event HURT and the target
        // state Hurt. A string without '>' throws at index [1].
        state.Transitions = System.Array.ConvertAll(transitions, t => new FsmTransition { FsmEvent = new FsmEvent(t.Split('>')[0]), ToState = t.Split('>')[1] });
        return state;
    }

    /// <summary>
    /// Lets a state's actions read as Do(a, b). Do() gives an empty array for a state that only
    /// holds the machine once it is reached.
    /// </summary>
    static FsmStateAction[] Do(params FsmStateAction[] actions)
    {
        return actions;
    }

    /// <summary>
    /// Used as the message of each no-exceptions assertion, so a failure prints the whole game log.
    /// </summary>
    static string LogText()
    {
        return string.Join("\n", Game.Log);
    }

    [Fact]
    public void DamageDealtByAnFsmReachesItsBodyListenerWhichSetsTheGoal()
    {
        PlayMakerFSM fsm = null;
        // The victim is an empty FsmOwnerDefault, so the damage goes to the FSM's owner, the
        // Player. The body listener in the same state then turns that damage into HURT.
        Game.Boot("0-TitleScreen", frames: 10, content: () => fsm = Fsm(GameObject.Find("Player"),
            State("Start", Do(
                new TMCDealDamage { victim = new FsmOwnerDefault(), damageAmount = 5 },
                new TMCListenForBodyEvents { m_bodyEventType = PlaymakerBodyEventType.Damage, m_bodyEvent = new FsmEvent("HURT") }),
                "HURT>Hurt"),
            State("Hurt", Do(new CALRERAUpdateGoal { Goal = "Find the well" }))));
        Game.Run(3);

        Assert.True(Game.Exceptions().Count == 0, LogText());
        Assert.Equal("Hurt", fsm.ActiveStateName);
        // Health ends exactly 5 below the maximum, so the damage was dealt once.
        Assert.Equal(WorldManager.s_PlayerBody.GetMaxHealth() - 5, WorldManager.s_PlayerBody.GetCurrentHealth());
        Assert.Equal("Find the well", WorldManager.m_CurrentGoalText);
        // The goal text is static and outlives this test, so it is cleared for the tests that run
        // after it.
        WorldManager.m_CurrentGoalText = string.Empty;
    }

    static SECTR_AudioCue Cue(float length)
    {
        // An audio cue holding one clip of the given length. The narrative line gets 2 seconds,
        // and the cue played after the modal gets 5.
        SECTR_AudioCue cue = new SECTR_AudioCue();
        cue.AudioClips.Add(new AudioClip { length = length });
        return cue;
    }

    [Fact]
    public void AStateRunsTheGamesActionsAndModalHelpLeadsOn()
    {
        PlayMakerFSM fsm = null;
        TMCNarrativeThread thread = null;
        TMCNarrativeActionVO line = new TMCNarrativeActionVO { m_audioCue = Cue(2f) };
        GameObject shownBySequence = null;
        AudioSource source = null;
        Game.Boot("0-TitleScreen", frames: 10, content: () =>
        {
            thread = NarrativeTests.Thread("Thread", line);
            shownBySequence = new GameObject("ShownBySequence");
            // The object starts inactive, so activeSelf later being true can only come from the
            // sequence's ActiveDuringSequence list.
            shownBySequence.SetActive(false);
            ScriptedSequenceTrigger sequence = new GameObject("Sequence").AddComponent<ScriptedSequenceTrigger>();
            GameScenes.FillArt(sequence);
            // A linear ease curve from 0 to 1 for the sequence.
            sequence.EaseInandOut = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
            sequence.ActiveDuringSequence = new[] { shownBySequence };
            sequence.AutoDisable = true;
            source = new GameObject("Speaker").AddComponent<AudioSource>();
            // A 3-second clip gives the source a set length, so the test can wait for it to start
            // and then stop.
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
                State("Helped", Do(new CALRERAToggleMindspaceInput { DisableMindspaceInput = false }, new TMCPlayAudioCue { AudioCue = Cue(5f) })));
        });
        Game.Run(2);

        GlobalManagers gm = Game.Managers;
        string log = LogText();
        Assert.True(Game.Exceptions().Count == 0, log);
        Assert.True(gm.m_narrativeThreadManager.HasActionBeenPlayed(thread, line), log);
        // The tutorial is held in a non-public field, so it is read by reflection.
        Assert.True(((TMCTutorial)GameScenes.GetField(gm.m_TutorialManager, "m_recallLifeTutorial")).m_hasBeenPresented);
        Assert.True(shownBySequence.activeSelf);
        Assert.True(MC_GUIInput.bLockMindspaceInput);
        Assert.Equal("Press E", ScreenTests.TextAt("ModalCanvas", "ModalBackground/ModalText").text);
        // The modal help action holds the machine in Act until the dialog is dismissed.
        Assert.Equal("Act", fsm.ActiveStateName);

        // Invokes the Continue button's onClick directly instead of sending input. This is what
        // sends HELPED.
        GameObject.Find("ModalCanvas(Clone)").transform.Find("ContinueButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Game.Run(2);
        Assert.Equal("Helped", fsm.ActiveStateName);
        Assert.False(MC_GUIInput.bLockMindspaceInput);
        // The source is queued on the VO channel behind the narrative line.
        Game.RunUntil(() => source.isPlaying);
        // The cue follows it there.
        Game.RunUntil(() => !source.isPlaying);
        // When the 3-second source stops, VO is still in progress because the 5-second cue queued
        // behind it is still playing.
        Assert.True(gm.m_VOManager.IsAnyVOInProgress(false));
    }

    [Fact]
    public void ListenersPassOnlyTheirEventsFromTheActiveState()
    {
        PlayMakerFSM body = null, inventory = null;
        // Starts true, so the later false result can only have been written by the ability check.
        FsmBool hasMap = new FsmBool { Value = true };
        Game.Boot("0-TitleScreen", frames: 10, content: () =>
        {
            body = Fsm(GameObject.Find("Player"),
                State("Idle", Do(
                    new TMCListenForBodyEvents { m_bodyEventType = PlaymakerBodyEventType.Revive, m_bodyEvent = new FsmEvent("REVIVED") },
                    new TMCListenForBodyEvents { m_bodyEventType = PlaymakerBodyEventType.Damage, m_bodyEvent = new FsmEvent("HURT"), m_TriggerDelay = 1f }),
                    "REVIVED>Revived", "HURT>Hurt"),
                State("Hurt", Do(new TMCCheckPlayerAbilities { abilityToCheck = PlayerAbilitiesEnum.PlayerHasMap, BoolToSet = hasMap,
                    m_inventoryContainsEvent = new FsmEvent("MAP"), m_inventoryLackingEvent = new FsmEvent("NOMAP") }), "MAP>Revived", "NOMAP>NoMap"),
                State("Revived", Do()),
                State("NoMap", Do()));
            inventory = Fsm(GameObject.Find("Player_Listener"),
                State("Watch", Do(
                    new TMCListenForInventoryEvents { m_InventoryType = PlaymakerInventoryType.Movement, m_inventoryPrefab = new FsmGameObject(), m_inventoryRemoveEvent = new FsmEvent("LOST") },
                    new TMCListenForInventoryEvents { m_InventoryType = PlaymakerInventoryType.EnemyID, m_inventoryPrefab = new FsmGameObject(), m_inventoryAddEvent = new FsmEvent("JOINED") }),
                    "LOST>Lost", "JOINED>Joined"),
                State("Lost", Do()),
                State("Joined", Do()));
        });
        // Taking away map access before the damage means the check in Hurt finds no map and sends
        // NOMAP.
        MapManager.s_CanAccessMap = false;

        // A damage event waits out the listener's one-second delay in real time; the revive listener ignores it.
        WorldManager.s_PlayerBody.TakeDamage(3, null, DamageType.Scripted);
        Game.Run(30);
        // Thirty frames in, the delayed HURT has not been passed on yet.
        Assert.Equal("Idle", body.ActiveStateName);
        Game.Run(40);
        // The ability check sends the lacking event for a player without the map.
        Assert.Equal("NoMap", body.ActiveStateName);
        // The check wrote false over the seeded true.
        Assert.False(hasMap.Value);
        // A state without listeners passes nothing on.
        Assert.False(WorldManager.s_PlayerBody.TriggerPlaymakerBodyEvent(PlaymakerBodyEventType.Revive));

        // The player's new group is an ally ID, which an enemy-ID listener of the player also takes;
        // the movement listener, waiting for a removal, lets it pass.
        WorldManager.s_playerInventory.AddGroupIDToInventory(GameScenes.Prefab<GroupID>("Friends"), true);
        Game.Run(2);
        Assert.True(Game.Exceptions().Count == 0, LogText());
        // The movement listener's state has no add event, so JOINED from the enemy-ID listener is
        // the only transition taken.
        Assert.Equal("Joined", inventory.ActiveStateName);
    }

    [Fact]
    public void ACreatureBehaviourCheckSendsTheEventForWhatTheCreatureHolds()
    {
        PlayMakerFSM fsm = null;
        // armed is seeded false and flies true, the opposite of what the checks should write.
        FsmBool armed = new FsmBool(), flies = new FsmBool { Value = true };
        Game.Boot("2-OverWorld", frames: 10, content: () =>
        {
            CreatureScene.Floor();
            GameObject bug = CreatureScene.Creature("Bug", new Vector3(5f, 0f, 5f)).gameObject;
            fsm = Fsm(new GameObject("Director"),
                // An empty prefab asks for any action: the bug holds its melee.
                State("Check", Do(new TMCCheckCreatureBehaviors { Creature = bug, m_InventoryType = PlaymakerInventoryType.Action, m_inventoryPrefab = new FsmGameObject(),
                    BoolToSet = armed, m_inventoryContainsEvent = new FsmEvent("HAS"), m_inventoryLackingEvent = new FsmEvent("LACKS") }), "HAS>Armed", "LACKS>Unarmed"),
                // A named movement is matched itself: the bug walks, it does not fly.
                State("Armed", Do(new TMCCheckCreatureBehaviors { Creature = bug, m_InventoryType = PlaymakerInventoryType.Movement,
                    m_inventoryPrefab = new FsmGameObject { Value = CreatureScene.Data<MovementDataGround>("Flyer").gameObject },
                    BoolToSet = flies, m_inventoryContainsEvent = new FsmEvent("HAS"), m_inventoryLackingEvent = new FsmEvent("LACKS") }), "HAS>Flies", "LACKS>Walks"),
                State("Unarmed", Do()), State("Flies", Do()), State("Walks", Do()));
        });
        Game.Run(3);

        Assert.True(Game.Exceptions().Count == 0, LogText());
        // Check passes to Armed and then Walks within three frames, so each check sends its event
        // on the frame its state is entered.
        Assert.Equal("Walks", fsm.ActiveStateName);
        Assert.True(armed.Value);
        Assert.False(flies.Value);
    }

    [Fact]
    public void ARestoredSceneTellsItsGameEventListeners()
    {
        PlayMakerFSM fsm = null;
        Game.Boot("2-OverWorld", frames: 10, content: () =>
        {
            GameObject go = new GameObject("Restorable");
            // The save/load guarantee component with its unique ID is what lets this object take
            // part in saving and restoring.
            go.AddComponent<TMCSaveLoadGuaranteeComponent>().m_uniqueID = 12;
            fsm = Fsm(go,
                State("Waiting", Do(new TMCListenForGameEvents { m_gameEventType = PlaymakerGameEventType.RestoredFromSaveFile, m_eventToTrigger = new FsmEvent("RESTORED") }),
                    "RESTORED>Restored"),
                State("Restored", Do()));
        });
        // Waits for the first load-completion event, so the save below runs on a fully loaded
        // scene.
        Game.RunUntil(() => SaveLoadManager.s_hasTriggeredLoadCompletionEvent);
        GlobalManagers gm = Game.Managers;
        bool saved = false;
        gm.m_SaveLoadManager.InitiateSave(true, false, () => saved = true);
        Game.RunUntil(() => saved);
        // Saving alone does not raise RestoredFromSaveFile.
        Assert.Equal("Waiting", fsm.ActiveStateName);

        // The load is started and then polled until it is no longer in progress. The extra frames
        // afterwards let the listener's event reach the machine.
        gm.m_SaveLoadManager.InitiateLoad(true);
        Game.Run(2);
        Game.RunUntil(() => !gm.m_SaveLoadManager.IsSaveLoadInProgress(out _));
        Game.Run(2);
        Assert.True(Game.Exceptions().Count == 0, LogText());
        Assert.Equal("Restored", fsm.ActiveStateName);
    }

    [Fact]
    public void ASingleShotActionFiresOnExitAndATriggerOnceActionOnlyOnce()
    {
        PlayMakerFSM fsm = null;
        Game.Boot("0-TitleScreen", frames: 10, content: () => fsm = Fsm(new GameObject("Director"),
            State("Wait", Do(), "GO>Goal"),
            State("Goal", Do(new CALRERAUpdateGoal { Goal = "Reach the top", m_TriggerOnce = true }), "BACK>Wait")));

        // Left before any update, the state still runs its queued action.
        fsm.SendEvent("GO");
        fsm.SendEvent("BACK");
        Assert.Equal("Reach the top", WorldManager.m_CurrentGoalText);

        // After the goal is cleared and Goal is entered again, m_TriggerOnce keeps the action from
        // setting the goal a second time.
        WorldManager.m_CurrentGoalText = string.Empty;
        fsm.SendEvent("GO");
        Game.Run(2);
        Assert.Equal("Goal", fsm.ActiveStateName);
        Assert.Equal(string.Empty, WorldManager.m_CurrentGoalText);
    }

    /// <summary>A state's action that notes the bool as its state is entered, as a bool test does.</summary>
    class NoteBool : FsmStateAction
    {
        public FsmBool Bool;
        public bool Seen;
        public override void OnEnter() { Seen = Bool.Value; }
    }

    [Fact]
    public void TheStateACheckLeadsToReadsThatChecksResult()
    {
        PlayMakerFSM fsm = null;
        // Both bools start false, so a Seen value of true can only come from a check that ran in
        // an earlier state.
        FsmBool armed = new FsmBool(), hasMap = new FsmBool();
        NoteBool armedSeen = new NoteBool { Bool = armed }, mapSeen = new NoteBool { Bool = hasMap };
        Game.Boot("2-OverWorld", frames: 10, content: () =>
        {
            CreatureScene.Floor();
            GameObject bug = CreatureScene.Creature("Bug", new Vector3(5f, 0f, 5f)).gameObject;
            fsm = Fsm(new GameObject("Director"),
                State("Check", Do(new TMCCheckCreatureBehaviors { Creature = bug, m_InventoryType = PlaymakerInventoryType.Action, m_inventoryPrefab = new FsmGameObject(),
                    BoolToSet = armed, m_inventoryContainsEvent = new FsmEvent("HAS"), m_inventoryLackingEvent = new FsmEvent("LACKS") }), "HAS>Armed"),
                // The OverWorld gives the player the map.
                State("Armed", Do(armedSeen, new TMCCheckPlayerAbilities { abilityToCheck = PlayerAbilitiesEnum.PlayerHasMap, BoolToSet = hasMap,
                    m_inventoryContainsEvent = new FsmEvent("MAP"), m_inventoryLackingEvent = new FsmEvent("NOMAP") }), "MAP>Map"),
                State("Map", Do(mapSeen)));
        });
        Game.Run(3);

        Assert.True(Game.Exceptions().Count == 0, LogText());
        Assert.Equal("Map", fsm.ActiveStateName);
        Assert.True(armedSeen.Seen);
        Assert.True(mapSeen.Seen);
    }
}
