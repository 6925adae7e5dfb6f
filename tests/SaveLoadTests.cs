using System.Collections.Generic;
using System.IO;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

/// <summary>J4 save and load a game.</summary>
public class SaveLoadTests
{
    static GameObject s_door;

    /// <summary>An overworld scene's content: a well with its trigger, and a door with a PlayMaker FSM, as the scene file holds them.</summary>
    static void Overworld()
    {
        // GlobalInfo's save/load whitelist names the player's GroupID, which the player's inventory holds.
        GlobalInfoComponent info = ((GameObject)Resources.Load("GlobalInfo")).GetComponent<GlobalInfoComponent>();
        SaveLoadManager slm = ((GlobalManagers)GameScenes.GetField(info, "m_globalManagers")).m_SaveLoadManager;
        if (!slm.m_knownGroupIDs.Contains(info.m_playerID.gameObject))
        {
            slm.m_knownGroupIDs.Add(info.m_playerID.gameObject);
        }
        GameObject well = GameScenes.Placeholder(new GameObject("Well"));
        well.transform.position = new Vector3(20f, 0f, 0f);
        GameObject blood = GameScenes.Child(well, "WellBlood");
        blood.AddComponent<Animation>().AddClip(new AnimationClip { name = "BloodShrink", length = 1f }, "BloodShrink");
        GameScenes.Child(well, "HoleVis").AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Placeholder"));
        WellObjectScript wellScript = well.AddComponent<WellObjectScript>();
        wellScript.WellBlood = blood;
        GameObject trigger = GameScenes.Child(well, "WellTrigger");
        trigger.AddComponent<BoxCollider>().isTrigger = true;
        trigger.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
        trigger.AddComponent<WellTrigger>();

        s_door = GameScenes.Placeholder(new GameObject("Door"));
        s_door.transform.position = new Vector3(-20f, 0f, 5f);
        s_door.AddComponent<BoxCollider>();
        s_door.AddComponent<TMCSaveLoadGuaranteeComponent>().m_uniqueID = 7;
        PlayMakerFSM fsm = s_door.AddComponent<PlayMakerFSM>();
        FsmState closed = new FsmState(fsm.Fsm) { Name = "Closed" };
        closed.Transitions = new[] { new FsmTransition { FsmEvent = new FsmEvent("OPEN"), ToState = "Open" } };
        fsm.Fsm.States = new[] { closed, new FsmState(fsm.Fsm) { Name = "Open" } };
        fsm.Fsm.Variables.BoolVariables = new[] { new FsmBool { Name = "unlocked" } };
        fsm.Fsm.Variables.IntVariables = new[] { new FsmInt { Name = "knocks", Value = 1 } };
    }

    static string SaveFile(string name)
    {
        return Path.Combine(Application.persistentDataPath, "76561190000000001", name);
    }

    static void Press(KeyCode key)
    {
        InputFeed.KeyDown(key);
        Game.Run(1);
        InputFeed.KeyUp(key);
        Game.Run(1);
    }

    /// <summary>The continue holding pen as its scene file holds it: the player rig and the ContinueLoadScript.</summary>
    static void HoldingPenWithContinueScript()
    {
        EngineHost.RegisterScene("Utility-ContinueHoldingPen", () =>
        {
            GameScenes.BuildScene("Utility-ContinueHoldingPen");
            new GameObject("ContinueLoad").AddComponent<ContinueLoadScript>();
        });
    }

    [Fact]
    public void WellAutosaveIsRestoredByTheMindspaceLoadButton()
    {
        Game.Boot("2-OverWorld", frames: 30, content: Overworld);
        HoldingPenWithContinueScript();
        GlobalManagers gm = Game.Managers;
        WorldManager.s_PlayerBody.SetCurrentHealth(17);
        WorldManager.s_playerInventory.m_playerCanSpray = true;
        s_door.GetComponent<BoxCollider>().enabled = false;
        s_door.GetComponent<MeshRenderer>().enabled = false;
        PlayMakerFSM fsm = s_door.GetComponent<PlayMakerFSM>();
        fsm.SendEvent("OPEN");
        fsm.FsmVariables.BoolVariables[0].Value = true;
        fsm.FsmVariables.IntVariables[0].Value = 5;
        WorldManager.s_PlayerObject.transform.position = new Vector3(20f, 0f, 0f);
        Game.RunUntil(() => File.Exists(SaveFile("2-OverWorld.save")) && !gm.m_SaveLoadManager.IsSaveLoadInProgress(out _));
        Assert.True(File.Exists(SaveFile("PROgress.save")));
        Vector3 savedPosition = WorldManager.s_PlayerObject.transform.position;
        int savedReserve = gm.m_LifePoolManager.GetCollectiveLifeReserve();
        gm.m_LifePoolManager.AddCollectiveLifeReserve(40);
        WorldManager.s_PlayerBody.SetCurrentHealth(3);

        Press(KeyCode.Escape);
        Assert.True(MindSpaceUIManager.bInOptions, string.Join("\n", Game.Log));
        bool e, c; bool valid = SaveLoadManager.DoesValidSaveFileExist(out e, out c);
        Assert.True(!valid, e + " " + c + " save:" + (Object.FindObjectOfType<MC_GUIButton_Save>() != null) + SaveLoadManager.s_loadedPROgressFileVersion + string.Join("\n", Game.Log));
        Assert.NotNull(Object.FindObjectOfType<MC_GUIButton_Load>());
        MC_GUIButton_Load load = Object.FindObjectOfType<MC_GUIButton_Load>();
        load.ButtonClicked(load);
        Game.Run(30);
        Press(KeyCode.Return);
        Game.RunUntil(() => Application.loadedLevelName == "2-OverWorld" && SaveLoadManager.s_hasTriggeredLoadCompletionEvent);

        string log = string.Join("\n", Game.Log);
        Assert.True(Game.Exceptions().Count == 0, log);
        Assert.Equal(17, WorldManager.s_PlayerBody.GetCurrentHealth());
        Assert.True(WorldManager.s_playerInventory.m_playerCanSpray);
        Assert.Equal(savedPosition, WorldManager.s_PlayerObject.transform.position);
        Assert.Equal(savedReserve, gm.m_LifePoolManager.GetCollectiveLifeReserve());
        Assert.False(s_door.GetComponent<BoxCollider>().enabled);
        Assert.False(s_door.GetComponent<MeshRenderer>().enabled);
        fsm = s_door.GetComponent<PlayMakerFSM>();
        Assert.Equal("Open", fsm.ActiveStateName);
        Assert.True(fsm.FsmVariables.BoolVariables[0].Value);
        Assert.Equal(5, fsm.FsmVariables.IntVariables[0].Value);
    }
}
