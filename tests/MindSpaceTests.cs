using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Mind space: inspect, the player's inventory and the escape menu, and clicks on its buttons.</summary>
public class MindSpaceTests
{
    /// <summary>Boots the overworld with a ghosted bug 3 ahead (inspectable without being marked); the player can inspect.</summary>
    static BodyComponentNPC BootWithBug(System.Action content = null)
    {
        // A test that failed inside the mind space leaves its static state behind (a new process starts clear).
        MindSpaceUIManager.bDisplayingBehaviors = MindSpaceUIManager.bInspectingPlayerInventory = MindSpaceUIManager.bInOptions = false;
        MindSpaceUIManager.m_InspectedBehaviors = null;
        MC_GUIInput.bLockMindspaceInput = false;
        PlayerInput.InputEnabled = true;
        BodyComponentNPC bug = null;
        PlayerTests.BootWith(() =>
        {
            bug = CreatureScene.Creature("Bug", new Vector3(0f, 0f, 3f), health: 0);
            // GlobalInfo's list of known group IDs holds every ID a saved inventory can name: the bug's too.
            List<GameObject> known = NarrativeTests.PrefabManagers().m_SaveLoadManager.m_knownGroupIDs;
            if (!known.Exists(g => g.name == "BugID"))
            {
                known.Add(bug.GetComponent<BehaviorComCreature>().m_selfIDCreature.gameObject);
            }
            if (content != null)
            {
                content();
            }
        });
        WorldManager.s_playerInventory.m_playerCanInspect = true;
        return bug;
    }

    static List<T> Buttons<T>() where T : MC_GUIButton
    {
        return MindSpaceUIManager.m_mindSpaceInstance.m_mindSpaceBehaviorButtons.OfType<T>().Where(b => b != null && b.IsSelectable()).ToList();
    }

    static MC_GUIInput GUIInput
    {
        get { return MC_GUIInput.m_MCGUInput_Instance; }
    }

    /// <summary>
    /// The player clicks the button: while selecting, by looking at it (the crosshair picks); while
    /// editing, by pointing the mouse at it. Then the camera's fly up or out runs.
    /// </summary>
    static void Click(MC_GUIButton button)
    {
        Transform camera = WorldManager.s_worldCamera.transform;
        if (GUIInput.m_cursorState == CursorState.Editing)
        {
            InputFeed.SetMousePosition(WorldManager.s_worldCamera.WorldToScreenPoint(button.transform.position));
        }
        else
        {
            camera.rotation = Quaternion.LookRotation(button.transform.position - camera.position);
        }
        Game.Run(2);
        PlayerTests.Press(KeyCode.Mouse0, 1);
        Game.Run(30);
    }

    /// <summary>Inspects the bug and waits for Old Pro's first-time intro to hand the controls back.</summary>
    static void Inspect()
    {
        PlayerTests.Press(KeyCode.E, 30);
        Game.RunUntil(() => MindSpaceUIManager.bDisplayingBehaviors && !MC_GUIInput.bLockMindspaceInput);
        Game.Run(30);
    }

    /// <summary>Esc until the player is back in the world (an edited field is left first).</summary>
    static void Leave()
    {
        bool paused;
        for (int i = 0; i < 3 && MindSpaceUIManager.IsInsideMindSpace(out paused); i++)
        {
            PlayerTests.Press(KeyCode.Escape);
            Game.Run(60);
        }
        Assert.False(MindSpaceUIManager.IsInsideMindSpace(out paused));
        Assert.Equal(1f, Time.timeScale);
    }

    static int Count<T>(string field, T key)
    {
        int count;
        return ((System.Collections.Generic.IDictionary<T, int>)GameScenes.GetField(WorldManager.s_playerInventory, field)).TryGetValue(key, out count) ? count : 0;
    }

    [Fact]
    public void InspectingACreatureShowsItsPropertiesAndAClickSwapsItsActionWithTheInventory()
    {
        BodyComponentNPC bug = BootWithBug();
        BehaviorComCreature behavior = bug.GetComponent<BehaviorComCreature>();
        ActionData melee = behavior.m_actionData;
        ActionData fire = CreatureScene.Data<ActionDataFireSpurt>("FireSpurt");
        WorldManager.s_playerInventory.AddActionToInventory(fire);
        Vector3 start = WorldManager.s_PlayerBody.transform.position;

        Inspect();
        Assert.Same(behavior, MindSpaceUIManager.m_InspectedBehaviors);
        Assert.Equal(1000f, WorldManager.s_PlayerBody.transform.position.y, 1);
        Assert.Equal(0f, Time.timeScale);
        Assert.Same(behavior.m_movementData, Assert.Single(Buttons<MC_GUIButton_Movement>()).m_Data);

        // The creature's action flies up the inventory's tray; a click on Fire Spurt swaps the two.
        Click(Assert.Single(Buttons<MC_GUIButton_Action>()));
        Assert.Equal(CursorState.Editing, GUIInput.m_cursorState);
        Click(Buttons<MC_GUIButton_Action>().Single(b => b.m_Data == fire));
        Assert.Same(fire, behavior.m_actionData);
        Assert.Equal(0, Count("m_actions", fire));
        Assert.Equal(1, Count("m_actions", melee));

        Leave();
        Assert.Equal(start.x, WorldManager.s_PlayerBody.transform.position.x, 2);
        Assert.Equal(start.z, WorldManager.s_PlayerBody.transform.position.z, 2);
        CreatureScene.AssertNoExceptions();
    }

    [Fact]
    public void SwappingAnEnemyIDLeavesTheCreatureAndTheInventoryConsistent()
    {
        GroupIDCreature howler = CreatureScene.Data<GroupIDCreature>("HowlerID");
        GroupIDCreature juggo = CreatureScene.Data<GroupIDCreature>("JuggoID");
        BodyComponentNPC bug = BootWithBug();
        BehaviorComCreature behavior = bug.GetComponent<BehaviorComCreature>();
        behavior.m_enemyIDList.Add(howler);
        BehaviorInventoryPlayer inventory = WorldManager.s_playerInventory;
        inventory.AddGroupIDToInventory(juggo);
        Inspect();

        // The creature's Howler enemy, swapped for the inventory's Juggo.
        MC_GUIButton_ID enemy = Buttons<MC_GUIButton_ID>().Single(b => b.m_Data == howler);
        Click(enemy);
        Click(Buttons<MC_GUIButton_ID>().Single(b => b.m_Data == juggo));
        Assert.Equal(new GroupID[] { juggo }, behavior.m_enemyIDList);
        Assert.Same(juggo, enemy.m_Data);
        Assert.True(inventory.HasGroupIDInInventory(howler));
        Assert.True(inventory.HasGroupIDInInventory(juggo));

        // A click on the edited slot itself hands its ID back and leaves the slot empty.
        Click(enemy);
        Assert.Empty(behavior.m_enemyIDList);
        Assert.Null(enemy.m_Data);
        Assert.True(inventory.HasGroupIDInInventory(juggo));
        Leave();
        CreatureScene.AssertNoExceptions();
    }

    [Fact]
    public void AStatUpgradeSpendsTheItemAndTheNameButtonRenamesTheCreature()
    {
        BodyComponentNPC bug = BootWithBug();
        WorldManager.s_playerInventory.AddCreatureStatToInventory();
        Inspect();

        // The first "+" is max life's.
        Click(Buttons<MC_GUIButton_UpgradeStat>().First());
        Assert.True(bug.GetMaxHealth() > 25);
        Assert.Equal(0, WorldManager.s_playerInventory.GetCreatureStatCount());
        Assert.Empty(Buttons<MC_GUIButton_UpgradeStat>());

        Click(Buttons<MC_GUIButton_Generic>().Single(b => b.m_Text.text == bug.GetDisplayName()));
        TMCModalTextInputScreen input = Game.Managers.m_screenManager.m_editCreatureNameScreen;
        ((UnityEngine.UI.InputField)GameScenes.GetField(input, "m_inputField")).text = "Rex";
        EditorScene.ClickOK(input);
        Assert.Equal("Rex", bug.m_Description);
        Leave();
        CreatureScene.AssertNoExceptions();
    }

    [Fact]
    public void TheInventoryKeyShowsThePlayersInventory()
    {
        BootWithBug();
        BehaviorInventoryPlayer inventory = WorldManager.s_playerInventory;
        inventory.m_playerInventoryEnabled = true;
        ActionData fire = CreatureScene.Data<ActionDataFireSpurt>("FireSpurt");
        inventory.AddActionToInventory(fire);

        PlayerTests.Press(KeyCode.I, 60);
        Assert.True(MindSpaceUIManager.bInspectingPlayerInventory);
        Assert.Null(MindSpaceUIManager.m_InspectedBehaviors);
        Assert.Equal(1000f, WorldManager.s_PlayerBody.transform.position.y, 1);
        // The actions entry flies up the inventory's actions, for viewing only.
        Click(Assert.Single(Buttons<MC_GUIButton_Action>()));
        MC_GUIButton_Action shown = Buttons<MC_GUIButton_Action>().Single(b => b.m_Data == fire);
        Assert.Equal(MC_GUIButton.ButtonContext.ViewOnly, shown.m_buttonContext);
        Click(shown);
        Assert.Equal(1, Count("m_actions", fire));
        Leave();
        CreatureScene.AssertNoExceptions();
    }

    [Fact]
    public void WithoutItsInventoryThePlayerGetsTheSelfTrapIntroInstead()
    {
        BootWithBug();
        Assert.False(WorldManager.s_playerInventory.m_playerInventoryEnabled);
        WorldManager.s_PlayerFunctionsScript.EnterInventory();
        Game.Run(60);
        Assert.True(MindSpaceUIManager.bInspectingPlayerInventory);
        Assert.NotNull(GameObject.Find("TrapSelfSequence(Clone)"));
        CreatureScene.AssertNoExceptions();
    }

    /// <summary>Gives one of the GlobalInfo prefab's tutorials its reference title and tray.</summary>
    static void Reference(string field, string title, TutorialCategory tray)
    {
        TMCTutorial tutorial = TutorialTests.Tutorial(field, title + " text");
        GameScenes.SetField(tutorial, "m_tutorialTitle", title);
        tutorial.m_tutorialCategory = tray;
    }

    [Fact]
    public void TheReferenceListOpensATrayOfItsPresentedTutorials()
    {
        // The inventory's reference list offers a tray for the tutorials presented so far.
        BootWithBug(() =>
        {
            LocalizationTests.Terms("TUTORIALTRAY_CONTROLS", "Controls", "Commandes", "TUTORIALTRAY_TRAPPING", "Trapping", "Piégeage");
            Reference("m_mapTraining", "Map", TutorialCategory.Controls);
            Reference("m_summonPets", "Pets", TutorialCategory.Controls);
            Reference("m_trapSelf", "Self trap", TutorialCategory.Trapping);
        });
        WorldManager.s_playerInventory.m_playerInventoryEnabled = true;
        Game.Managers.m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.MapTraining);
        Game.Managers.m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.SummonPets);
        Game.Run(2);

        PlayerTests.Press(KeyCode.I, 60);
        Assert.DoesNotContain(Buttons<MC_GUIButton_Generic>(), b => b.name == "Trapping");
        Click(Buttons<MC_GUIButton_Generic>().Single(b => b.name == "Controls"));
        Assert.Equal(new[] { "Map", "Pets" }, Buttons<MC_GUIButton_Generic>().Select(b => b.name).Where(n => n == "Map" || n == "Pets").OrderBy(n => n));
        Leave();
        CreatureScene.AssertNoExceptions();
    }

    /// <summary>The escape menu's button of the type, if shown.</summary>
    static MC_GUIButton Menu<T>() where T : MC_GUIButton
    {
        return Buttons<T>().SingleOrDefault();
    }

    /// <summary>Answers the modal query with its Continue or Cancel button.</summary>
    static void Answer(string button)
    {
        GameObject.Find("ModalCanvas(Clone)").transform.Find(button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Game.Run(5);
    }

    static int Saves()
    {
        return Directory.GetFiles(EngineHost.PersistentDataPath, "PROgress.save", SearchOption.AllDirectories).Length;
    }

    [Fact]
    public void TheEscapeMenuSavesOpensTheOptionsReturnsAndLoads()
    {
        BootWithBug();
        // Saved 5 to the side; a fresh overworld puts the player at 0.
        WorldManager.s_PlayerBody.transform.position = new Vector3(5f, 1f, 0f);
        Game.Run(5);
        PlayerTests.Press(KeyCode.Escape, 30);
        Assert.True(MindSpaceUIManager.bInOptions);
        Assert.NotNull(Menu<MC_GUIButton_Save>());
        Assert.NotNull(Menu<MC_GUIButton_TitleScreen>());
        Assert.NotNull(Menu<MC_GUIButton_Quit>());
        // No save yet: nothing to load.
        Assert.Null(Menu<MC_GUIButton_Load>());

        Click(Menu<MC_GUIButton_Save>());
        Assert.False(MindSpaceUIManager.bInOptions);
        Game.RunUntil(() => Saves() == 1);
        WorldManager.s_PlayerBody.transform.position = new Vector3(-5f, 1f, 0f);

        Game.Run(30);
        PlayerTests.Press(KeyCode.Escape, 30);
        Click(Menu<MC_GUIButton_Generic>());
        Assert.True(SaveAndOptionsScene.Shown("OptionsCanvas(Clone)"));
        SaveAndOptionsScene.Click(GameObject.Find("OptionsCanvas(Clone)").transform, "OKButton");
        Game.Run(30);
        Assert.True(MindSpaceUIManager.bInOptions);
        Click(Menu<MC_GUIButton_ReturnToGame>());
        Assert.False(MindSpaceUIManager.bInOptions);

        Game.Run(30);
        PlayerTests.Press(KeyCode.Escape, 30);
        Click(Menu<MC_GUIButton_Load>());
        Answer("ContinueButton");
        Assert.False(MindSpaceUIManager.bInOptions);
        // Through the holding pen, the saved overworld comes back with the player where it was saved.
        Game.RunUntil(() => Application.loadedLevelName == "2-OverWorld" && WorldManager.s_PlayerBody != null
            && Mathf.Abs(WorldManager.s_PlayerBody.transform.position.x - 5f) < 0.5f, 1200);
        CreatureScene.AssertNoExceptions();
    }

    [Fact]
    public void TitleAndQuitAskToSaveFirst()
    {
        BootWithBug();
        PlayerTests.Press(KeyCode.Escape, 30);
        Click(Menu<MC_GUIButton_Quit>());
        // "Save before exit?" answered yes: saved, then the game quits.
        Answer("ContinueButton");
        Game.RunUntil(() => EngineHost.QuitRequested);
        Assert.Equal(1, Saves());

        BootWithBug();
        PlayerTests.Press(KeyCode.Escape, 30);
        Click(Menu<MC_GUIButton_TitleScreen>());
        // Declined, then "exit without saving?" confirmed: the title loads, nothing saved.
        Answer("CancelButton");
        Answer("ContinueButton");
        Game.RunUntil(() => Application.loadedLevelName == "0-TitleScreen");
        Assert.Equal(0, Saves());
        CreatureScene.AssertNoExceptions();
    }
}
