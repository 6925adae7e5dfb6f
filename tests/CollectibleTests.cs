/*
 * Builds overworld collectibles as blank placeholders (story tapes, life upgrades, fillable static
 * bodies and tampered devices) and boots the player scene with them through PlayerTests.BootWith.
 * It then checks the twelve tallies that WorldManager reports, which Counts packs in a fixed
 * order. Tests collect either by aiming the camera with LookAt and pressing keys, or by calling
 * OnFrob directly. One test follows the tallies through the save on the way to the editor scene,
 * where they turn into available life.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Collectibles and tallies: what the player collects in the overworld is counted by WorldManager.GetNum*.</summary>
public class CollectibleTests
{
    static WorldManager World
    {
        get { return Game.Managers.m_WorldManager; }
    }

    /// <summary>A story tape of a thread with one voice-over line, counted as commentary.</summary>
    static CommentaryObject Tape(string name, Vector3 position)
    {
        SECTR_AudioCue cue = NarrativeTests.Cue(name, 1f, "VO");
        CommentaryObject tape = NarrativeTests.Commentary(NarrativeTests.Thread(name, NarrativeTests.Line(name, cue)));
        tape.transform.position = position;
        return tape;
    }

    /// <summary>A life upgrade, a blank pickup with its collider.</summary>
    static MaxBloodPickup LifeUpgrade(Vector3 position)
    {
        GameObject go = GameScenes.Placeholder(new GameObject("LifeUpgrade"));
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        return go.AddComponent<MaxBloodPickup>();
    }

    /// <summary>A fillable static body (a blank 1-unit block) with the given health of its 10.</summary>
    static BodyComponentStatic StaticBody(string name, Vector3 position, int health = 0)
    {
        // Built like a scene block: a collider, a static body with a maximum of 10, and art filled
        // with placeholders.
        GameObject go = GameScenes.Placeholder(new GameObject(name));
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        BodyComponentStatic body = go.AddComponent<BodyComponentStatic>();
        body.m_HealthMax = 10;
        // The default health of 0 leaves the block empty, so it can be filled; 10 makes it already
        // full.
        GameScenes.SetField(body, "m_HealthCurrent", health);
        GameScenes.FillArt(body);
        return body;
    }

    /// <summary>A tampered body holding a stat upgrade: a blank device with its body centre.</summary>
    static BehaviorComTampered Tampered(string name, Vector3 position)
    {
        GameObject go = GameScenes.Placeholder(new GameObject(name));
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        BodyComponentTampered body = go.AddComponent<BodyComponentTampered>();
        // The tampered body needs its BodyCenter child transform.
        body.m_BodyCenter = GameScenes.Child(go, "BodyCenter").transform;
        BehaviorComTampered behavior = go.AddComponent<BehaviorComTampered>();
        GameScenes.FillArt(body);
        GameScenes.FillArt(behavior);
        return behavior;
    }

    static void LookAt(Component target)
    {
        // Turns the world camera toward the target and runs 3 frames, so the next key press acts
        // on that target.
        Transform camera = WorldManager.s_worldCamera.transform;
        camera.rotation = Quaternion.LookRotation(target.transform.position - camera.position);
        Game.Run(3);
    }

    /// <summary>
    /// Order: commentaries, commentary total, dev notes, dev note total, life upgrades, upgrade
    /// total, filled bodies, fillable bodies, stat upgrades, stat total, audio logs, log total;
    /// tests slice this array with Take and Skip.
    /// </summary>
    static int[] Counts()
    {
        int commentaries, commentaryTotal, devNotes, devNoteTotal, upgrades, upgradeTotal, filled, fillable, stats, statTotal, logs, logTotal;
        World.GetNumCommentaries(out commentaries, out commentaryTotal, out devNotes, out devNoteTotal);
        World.GetNumLifeUpgrades(out upgrades, out upgradeTotal);
        World.GetNumStaticMasterBodiesFilled(out filled, out fillable);
        World.GetNumStatUpgradesAndAudioLogs(out stats, out statTotal, out logs, out logTotal);
        return new[] { commentaries, commentaryTotal, devNotes, devNoteTotal, upgrades, upgradeTotal, filled, fillable, stats, statTotal, logs, logTotal };
    }

    [Fact]
    public void CollectingInTheOverworldChangesTheCounts()
    {
        CommentaryObject tape = null;
        MaxBloodPickup upgrade = null;
        BodyComponentStatic block = null;
        BehaviorComTampered device = null;
        PlayerTests.BootWith(() =>
        {
            device = Tampered("Device", new Vector3(3f, 0.5f, -2f));
            tape = Tape("Tape", new Vector3(-2f, 1f, 2f));
            upgrade = LifeUpgrade(new Vector3(2f, 1f, 2f));
            block = StaticBody("Block", new Vector3(0f, 0.5f, -3f));
        });
        // One of each is present at the start (tape, upgrade, fillable block, stat device), and
        // nothing has been collected yet.
        Assert.Equal(new[] { 0, 1, 0, 0, 0, 1, 0, 1, 0, 1, 0, 0 }, Counts());

        LookAt(tape);
        PlayerTests.Press(KeyCode.F);
        Assert.True(tape.HasBeenUsed());
        LookAt(upgrade);
        PlayerTests.Press(KeyCode.F);
        Assert.False(upgrade.gameObject.activeSelf);
        Assert.Equal(40, WorldManager.s_PlayerBody.GetMaxHealth());
        LookAt(block);
        // Slot 1 followed by a click fills the aimed block, which counts once it stops being
        // ghosted at 10 of 10.
        PlayerTests.Press(KeyCode.Alpha1);
        PlayerTests.Press(KeyCode.Mouse0);
        Game.RunUntil(() => !block.IsGhosted(), 60);
        Assert.Equal(10, block.GetCurrentHealth());

        // Trapped, the device can be inspected; its upgrade is taken in the mind space.
        WorldManager.s_playerInventory.m_playerCanInspect = true;
        LookAt(device);
        // The Mouse0 press with a count of 20 traps the device, as the next assertion checks.
        PlayerTests.Press(KeyCode.Mouse0, 20);
        Game.Run(5);
        Assert.True(device.GetComponent<BodyComponentTampered>().IsTrapped(), string.Join("\n", Game.Log));
        PlayerTests.Press(KeyCode.E);
        Game.RunUntil(() => Object.FindObjectOfType<MC_GUIButton_Generic>() != null, 120);
        MC_GUIButton_Generic statButton = Object.FindObjectOfType<MC_GUIButton_Generic>();
        // Thirty frames pass before the button is clicked.
        Game.Run(30);
        statButton.ButtonClicked(statButton);
        Assert.True(device.HasStatUpgradeBeenExtracted());
        MC_GUIButton_ExitMindSpace exit = Object.FindObjectOfType<MC_GUIButton_ExitMindSpace>();
        exit.ButtonClicked(exit);
        bool paused;
        // The counts are read only once the mind space is left and input is enabled again.
        Game.RunUntil(() => !MindSpaceUIManager.IsInsideMindSpace(out paused) && PlayerInput.InputEnabled, 120);
        // Against the start, the tape, the upgrade, the block and the stat each add 1 to their
        // collected count.
        Assert.Equal(new[] { 1, 1, 0, 0, 1, 1, 1, 1, 1, 1, 0, 0 }, Counts());
        CreatureScene.AssertNoExceptions();
    }

    [Fact]
    public void TheCountsAreSavedOnTheWayToTheEditorWhoseLifeTallySpendsThem()
    {
        CommentaryObject tape = null;
        MaxBloodPickup upgrade = null;
        PlayerTests.BootWith(() =>
        {
            tape = Tape("Tape", new Vector3(-2f, 1f, 2f));
            // An unused second tape raises the commentary total to 2.
            Tape("OtherTape", new Vector3(-4f, 1f, 2f));
            upgrade = LifeUpgrade(new Vector3(2f, 1f, 2f));
            StaticBody("Block", new Vector3(0f, 0.5f, -3f));
        });
        // Registers a loader for the editor scene, so the title flow can reach it.
        EngineHost.RegisterScene(EditorScene.kScene, () => { GameScenes.BuildScene(EditorScene.kScene); EditorScene.Build(); });
        tape.OnFrob(WorldManager.s_PlayerBody);
        upgrade.OnFrob(WorldManager.s_PlayerBody);
        // The finished-game flag is what sends the title flow on to the editor.
        WorldManager.s_playerInventory.m_playerHasFinishedGame = true;

        // Esc, Title, and yes to saving first: a finished game goes on to the editor.
        Game.Press(KeyCode.Escape);
        Game.Run(30);
        Assert.True(MindSpaceUIManager.bInOptions, string.Join("\n", Game.Log));
        MC_GUIButton_TitleScreen title = Object.FindObjectOfType<MC_GUIButton_TitleScreen>();
        title.ButtonClicked(title);
        Game.Run(30);
        // Return answers yes to saving first.
        Game.Press(KeyCode.Return);
        // Waits up to 600 frames for the editor scene to load and report that loading is complete.
        Game.RunUntil(() => Application.loadedLevelName == EditorScene.kScene && SaveLoadManager.s_hasTriggeredLoadCompletionEvent, 600);
        Game.Run(10);
        BehaviorInventoryPlayer inventory = WorldManager.s_playerInventory;
        // The inventory carries the tallies across the load: commentary 1 of 2, life upgrades 1 of
        // 1, static bodies 0 of 1.
        Assert.Equal(new[] { 1, 2, 1, 1, 0, 1 }, new[] { inventory.m_numCommentaryInOverworldAcquired, inventory.m_numCommentaryInOverworldTotal,
            inventory.m_numLifeUpgradesAcquired, inventory.m_numLifeUpgradesTotal, inventory.m_numStaticBodiesFilled, inventory.m_numStaticBodiesTotal });

        // The finished player arrives at the desktop, whose first button opens the editor.
        Game.RunUntil(() => ((GameObject)GameScenes.GetField(EditorScene.Game, "m_desktopCanvas")).activeSelf, 1200);
        // The first desktop button opens the editor.
        EditorScene.Game.m_desktopButtonArray[0].onClick.Invoke();
        Game.RunUntil(() => EditorScene.State() == "TMCShippingGameStatePlacingTiles", 1200);
        Game.Run(60);
        // Tile placement has to finish before the editor moves on to placing creatures, where the
        // life value is read.
        EditorScene.PlaceAllTiles();
        Game.RunUntil(() => EditorScene.State() == "TMCShippingGameStatePlacingCreatures", 3000);
        // Commentary 50 * 1 / 2 and life upgrades 50 * 1 / 1; nothing for the unfilled body.
        Assert.Equal(75, EditorScene.Layout.GetAvailableLife());
        EditorScene.AssertNoExceptions();
    }

    [Fact]
    public void TapesReadablesAndUpgradesCountOnceEachInTheirOwnTally()
    {
        CommentaryObject tape = null, note = null, blank = null;
        MaxBloodPickup upgrade = null, other = null;
        PlayerTests.BootWith(() =>
        {
            tape = Tape("Tape", new Vector3(-2f, 1f, 2f));
            // A readable action in the thread makes this commentary a dev note.
            note = NarrativeTests.Commentary(NarrativeTests.Thread("Notes", new TMCNarrativeActionReadable { name = "Note", m_LogLocalizedEntry = "NOTE_1" }));
            // A commentary without a thread.
            blank = NarrativeTests.Commentary(null);
            upgrade = LifeUpgrade(new Vector3(2f, 1f, 2f));
            other = LifeUpgrade(new Vector3(4f, 1f, 2f));
        });
        BodyComponentPlayer player = WorldManager.s_PlayerBody;
        // A readable's thread counts as a dev note; a tape without a thread counts nowhere.
        Assert.Equal(new[] { 0, 1, 0, 1, 0, 2 }, Counts().Take(6));

        tape.OnFrob(player);
        // A used tape cannot be frobbed again.
        Assert.False(tape.CanBeFrobbed(player));
        // It becomes used, but it adds to no tally.
        blank.OnFrob(player);
        Assert.True(blank.HasBeenUsed());

        upgrade.OnFrob(player);
        // The second frob of the same upgrade adds nothing: max health is 40, the same as after
        // one upgrade.
        upgrade.OnFrob(player);
        Assert.Equal(40, player.GetMaxHealth());
        // The dead cannot take one.
        player.TakeDamage(50, null, DamageType.Melee);
        Game.RunUntil(() => WorldManager.s_PlayerObjectScript.isGhosted);
        Game.Run(2);
        other.OnFrob(player);
        // The dead player's frob leaves the second upgrade in place.
        Assert.True(other.gameObject.activeSelf);

        // The readable (its page opens) stays usable; used again, it still counts once.
        note.OnFrob(player);
        Assert.True(note.CanBeFrobbed(player));
        note.OnFrob(player);
        // Tape 1 of 1, note 1 of 1, and upgrades 1 of 2.
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 2 }, Counts().Take(6));
    }

    [Fact]
    public void OnlyShownFillableMasterBodiesAndShownDevicesCountTowardTheTotals()
    {
        BehaviorComTampered hidden = null;
        BodyComponentStatic unlit = null;
        PlayerTests.BootWith(() =>
        {
            StaticBody("Empty", new Vector3(10f, 0.5f, 0f));
            StaticBody("Full", new Vector3(12f, 0.5f, 0f), health: 10);
            // A frobbable body is left out of the fillable total.
            StaticBody("Lever", new Vector3(14f, 0.5f, 0f)).m_Frobbable = true;
            // A body that cannot be filled is left out as well.
            StaticBody("Puzzle", new Vector3(16f, 0.5f, 0f)).m_canBeFilled = false;
            unlit = StaticBody("Unlit", new Vector3(18f, 0.5f, 0f));
            // A body with a static part: the part follows it and is not counted itself.
            BodyComponentStatic gate = StaticBody("Gate", new Vector3(20f, 0.5f, 0f));
            // Parenting makes GatePart a part of Gate, so it is not counted on its own.
            StaticBody("GatePart", new Vector3(20f, 1.5f, 0f)).transform.parent = gate.transform;

            Tampered("Device", new Vector3(-10f, 0.5f, 0f));
            BehaviorComTampered logOnly = Tampered("LogDevice", new Vector3(-12f, 0.5f, 0f));
            // With no stat to extract and a thread to play, this device counts as an audio log and
            // not as a stat upgrade.
            GameScenes.SetField(logOnly, "m_hasStatToExtract", false);
            GameScenes.SetField(logOnly, "m_narrativeThreadReference", NarrativeTests.Thread("Logs", NarrativeTests.Line("Log", NarrativeTests.Cue("Log", 1f, "VO"))));
            hidden = Tampered("HiddenDevice", new Vector3(-14f, 0.5f, 0f));
        });
        // Filled: Full, of Empty, Full, Unlit and Gate.
        Assert.Equal(new[] { 1, 4 }, Counts().Skip(6).Take(2));
        // Stats 0 of 2 (Device and HiddenDevice) and logs 0 of 1 (LogDevice).
        Assert.Equal(new[] { 0, 2, 0, 1 }, Counts().Skip(8));
        // Hidden after start, a body or a device whose upgrade is still in it is left out.
        unlit.gameObject.SetActive(false);
        hidden.gameObject.SetActive(false);
        // Unlit drops from the fillable total (4 to 3) and HiddenDevice from the stat total (2 to
        // 1); the log tally stays at 0 of 1.
        Assert.Equal(new[] { 1, 3, 0, 1, 0, 1 }, Counts().Skip(6));
    }
}
