/*
 * Tests saving and loading through SaveLoadManager, driven from the escape menu and checked on the
 * save files. One test builds overworld content with Overworld, changes health, inventory, object
 * transforms, components, activity and PlayMaker state, moves the player into the well trigger to
 * raise the autosave, then loads through the menu and checks each value came back. Other tests
 * check when the manual save button and the load button are offered, and when
 * DoesValidSaveFileExist accepts a progress file and a load goes ahead. s_door and s_crate hold
 * the objects Overworld makes, so the tests can change and inspect them.
 */
using System.Collections.Generic;
using System.IO;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;
using static SaveAndOptionsScene;

/// <summary>Save and load a game.</summary>
public class SaveLoadTests
{
    /// <summary>
    /// Set by Overworld; tests read them after boot and again after the load.
    /// </summary>
    static GameObject s_door;
    static GameObject s_crate;

    /// <summary>
    /// An overworld scene's content as the scene file holds it: a well with its trigger, a door
    /// with a PlayMaker FSM and a crate, both with fixed save IDs.
    /// </summary>
    static void Overworld()
    {
        GameObject well = GameScenes.Placeholder(new GameObject("Well"));
        // The well stands at x = 20, where the autosave test later puts the player.
        well.transform.position = new Vector3(20f, 0f, 0f);
        GameObject blood = GameScenes.Child(well, "WellBlood");
        // WellBlood gets a 1 s BloodShrink clip so the well script has an animation to play.
        blood.AddComponent<Animation>().AddClip(new AnimationClip { name = "BloodShrink", length = 1f }, "BloodShrink");
        GameScenes.Child(well, "HoleVis").AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Placeholder"));
        WellObjectScript wellScript = well.AddComponent<WellObjectScript>();
        wellScript.WellBlood = blood;
        GameObject trigger = GameScenes.Child(well, "WellTrigger");
        trigger.AddComponent<BoxCollider>().isTrigger = true;
        // A 2 m trigger box around the well catches the player standing at its centre.
        trigger.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
        trigger.AddComponent<WellTrigger>();

        s_door = GameScenes.Placeholder(new GameObject("Door"));
        s_door.transform.position = new Vector3(-20f, 0f, 5f);
        s_door.AddComponent<BoxCollider>();
        // The door and the crate get distinct fixed IDs, 7 and 8, so the save keeps their states
        // apart.
        s_door.AddComponent<TMCSaveLoadGuaranteeComponent>().m_uniqueID = 7;
        s_door.AddComponent<InteractableObjectScript>();
        s_crate = GameScenes.Placeholder(new GameObject("Crate"));
        s_crate.AddComponent<TMCSaveLoadGuaranteeComponent>().m_uniqueID = 8;
        PlayMakerFSM fsm = s_door.AddComponent<PlayMakerFSM>();
        // Closed moves to Open on the OPEN event; unlocked starts false and knocks starts at 1, so
        // every later change differs from the scene file.
        FsmState closed = new FsmState(fsm.Fsm) { Name = "Closed" };
        closed.Transitions = new[] { new FsmTransition { FsmEvent = new FsmEvent("OPEN"), ToState = "Open" } };
        fsm.Fsm.States = new[] { closed, new FsmState(fsm.Fsm) { Name = "Open" } };
        fsm.Fsm.Variables.BoolVariables = new[] { new FsmBool { Name = "unlocked" } };
        fsm.Fsm.Variables.IntVariables = new[] { new FsmInt { Name = "knocks", Value = 1 } };
    }

    [Fact]
    public void WellAutosaveIsRestoredByTheMindspaceLoadButton()
    {
        Boot("2-OverWorld", Overworld);
        GlobalManagers gm = Game.Managers;
        // Each change below moves a value away from the scene file's, so the checks after the load
        // can tell restored state from rebuilt content.
        WorldManager.s_PlayerBody.SetCurrentHealth(17);
        WorldManager.s_playerInventory.m_playerCanSpray = true;
        s_door.GetComponent<BoxCollider>().enabled = false;
        s_door.GetComponent<MeshRenderer>().enabled = false;
        s_door.transform.position = new Vector3(-20f, 3f, 5f);
        s_crate.SetActive(false);
        PlayMakerFSM fsm = s_door.GetComponent<PlayMakerFSM>();
        fsm.SendEvent("OPEN");
        fsm.FsmVariables.BoolVariables[0].Value = true;
        fsm.FsmVariables.IntVariables[0].Value = 5;
        // Standing on the well's trigger raises the autosave.
        WorldManager.s_PlayerObject.transform.position = new Vector3(20f, 0f, 0f);
        // Waits until the scene file exists and no save or load is still running.
        Game.RunUntil(() => File.Exists(SaveFile("2-OverWorld.save")) && !gm.m_SaveLoadManager.IsSaveLoadInProgress(out _));
        Assert.True(File.Exists(SaveFile("PROgress.save")));
        Vector3 savedPosition = WorldManager.s_PlayerObject.transform.position;
        int savedReserve = gm.m_LifePoolManager.GetCollectiveLifeReserve();

        Game.Press(KeyCode.Escape);
        // Esc opens the mind space menu; the log joins the message in case it does not.
        Assert.True(MindSpaceUIManager.bInOptions, string.Join("\n", Game.Log));
        MC_GUIButton_Load load = MenuButton<MC_GUIButton_Load>();
        load.ButtonClicked(load);
        // Return confirms the load once 30 frames have let the confirmation come up.
        Game.Run(30);
        Game.Press(KeyCode.Return);
        // The confirmed load goes through the holding pen and starts the saved scene afresh, restored from the files.
        Game.RunUntil(() => Application.loadedLevelName == "2-OverWorld" && SaveLoadManager.s_hasTriggeredLoadCompletionEvent);

        string log = string.Join("\n", Game.Log);
        Assert.True(Game.Exceptions().Count == 0, log);
        Assert.Equal(17, WorldManager.s_PlayerBody.GetCurrentHealth());
        Assert.True(WorldManager.s_playerInventory.m_playerCanSpray);
        Assert.Equal(savedPosition, WorldManager.s_PlayerObject.transform.position);
        Assert.Equal(savedReserve, Game.Managers.m_LifePoolManager.GetCollectiveLifeReserve());
        Assert.Equal(new Vector3(-20f, 3f, 5f), s_door.transform.position);
        Assert.False(s_crate.activeSelf);
        Assert.False(s_door.GetComponent<BoxCollider>().enabled);
        Assert.False(s_door.GetComponent<MeshRenderer>().enabled);
        // The FSM is fetched again so its state is read after the load.
        fsm = s_door.GetComponent<PlayMakerFSM>();
        Assert.Equal("Open", fsm.ActiveStateName);
        Assert.True(fsm.FsmVariables.BoolVariables[0].Value);
        Assert.Equal(5, fsm.FsmVariables.IntVariables[0].Value);
    }

    /// <summary>The escape menu's buttons of the given kind (the menu spawns them in the mind space).</summary>
    static T MenuButton<T>() where T : MC_GUIButton
    {
        // FindObjectOfType returns null when no such button exists, which is how the tests check
        // that a button is not offered.
        return Object.FindObjectOfType<T>();
    }

    static void ReturnToGame()
    {
        MC_GUIButton_ReturnToGame back = MenuButton<MC_GUIButton_ReturnToGame>();
        back.ButtonClicked(back);
        // The 30 frames let the menu finish closing.
        Game.Run(30);
    }

    [Fact]
    public void MindspaceSaveButtonSavesOnlyInTheOverworldWithoutInhibitors()
    {
        Boot("2-OverWorld");
        // Only x and z of this position are compared with the saved transform below.
        WorldManager.s_PlayerObject.transform.position = new Vector3(4f, 0f, 9f);
        Game.Press(KeyCode.Escape);
        MC_GUIButton_Save save = MenuButton<MC_GUIButton_Save>();
        // No file yet, so there is nothing to load.
        Assert.Null(MenuButton<MC_GUIButton_Load>());
        save.ButtonClicked(save);
        // Clicking save closes the menu at once.
        Assert.False(MindSpaceUIManager.bInOptions);
        Game.RunUntil(() => !Game.Managers.m_SaveLoadManager.IsSaveLoadInProgress(out _));
        ES2Reader progress = ES2Reader.Create(SaveFile("PROgress.save"));
        Assert.Equal("2-OverWorld", progress.Read<string>("loadedLevelName"));
        ES2Reader scene = ES2Reader.Create(SaveFile("2-OverWorld.save"));
        Vector3 saved = scene.Read<Transform>("PlayerSceneSpecific.Body.transform").position;
        Assert.Equal(new Vector2(4f, 9f), new Vector2(saved.x, saved.z));

        // A save inhibitor takes the manual save away.
        Game.Managers.m_SaveLoadManager.AddSaveInhibitor(WorldManager.s_PlayerBody);
        Game.Run(30);
        Game.Press(KeyCode.Escape);
        Assert.True(MindSpaceUIManager.bInOptions);
        Assert.Null(MenuButton<MC_GUIButton_Save>());
        Assert.Null(MenuButton<MC_GUIButton_Load>());
        ReturnToGame();

        // Outside the overworld the escape menu offers neither save nor load.
        Boot("3-DemoScene");
        Game.Press(KeyCode.Escape);
        Assert.True(MindSpaceUIManager.bInOptions);
        Assert.Null(MenuButton<MC_GUIButton_Save>());
        ReturnToGame();
        Assert.False(MindSpaceUIManager.bInOptions);
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Log));
    }

    [Fact]
    public void ContinueNeedsASceneFromTwoToFiveAndASupportedVersion()
    {
        bool exists, canContinue;
        // For each scene, no valid file exists before the save and one exists after it; only the
        // demo scene's may continue.
        foreach (string level in new[] { "1-IntroScene", "3-DemoScene" })
        {
            Boot(level);
            Assert.False(SaveLoadManager.DoesValidSaveFileExist(out exists, out canContinue));
            Assert.False(exists);
            Game.Managers.m_SaveLoadManager.InitiateSave(false);
            Game.RunUntil(() => !Game.Managers.m_SaveLoadManager.IsSaveLoadInProgress(out _));
            Assert.True(SaveLoadManager.DoesValidSaveFileExist(out exists, out canContinue));
            Assert.Equal(level != "1-IntroScene", canContinue);
        }

        // Files from a newer build, from before the oldest supported version, or with no version at all are refused.
        List<TMCPostLoadEvent> events = new List<TMCPostLoadEvent>();
        // Every post-load event is collected so each refused load can be checked for its one
        // event.
        Game.Managers.m_eventsManager.RegisterDelegatePostLoadEvents(e => events.Add(e));
        // Health is set to 9 so that a load which went ahead would show up as changed health.
        WorldManager.s_PlayerBody.SetCurrentHealth(9);
        foreach (string version in new[] { "2015.4.27.3864", "2015.4.27.3862", null })
        {
            // Each pass overwrites the progress file with the demo scene name and, except in the
            // null case, a version entry.
            ES2Writer writer = ES2Writer.Create(SaveFile("PROgress.save"));
            writer.Write("3-DemoScene", "loadedLevelName");
            if (version != null)
            {
                writer.Write(version, "kTMCSaveFileVersion");
            }
            writer.Save();
            Assert.False(SaveLoadManager.DoesValidSaveFileExist(out exists, out canContinue), version);
            // The file exists but is not valid, and the load raises only PROgressFileMissing.
            Assert.True(exists);
            events.Clear();
            Game.Managers.m_SaveLoadManager.InitiateLoad(false);
            Game.RunUntil(() => !Game.Managers.m_SaveLoadManager.IsSaveLoadInProgress(out _));
            Assert.Equal(new[] { TMCPostLoadEvent.PROgressFileMissing }, events);
        }
        // Health is still 9, so no refused load applied any saved state.
        Assert.Equal(9, WorldManager.s_PlayerBody.GetCurrentHealth());
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Log));
    }
}
