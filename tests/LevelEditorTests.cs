/*
 * Drives the level editor through scripted key presses and button clicks in xUnit tests, then
 * checks placement counts, the editor state name, the life budget, the layout file on disk and the
 * player's position. Each test boots the editor scene afresh. Tests that depend on overworld
 * progress write the inventory's counters after booting and before editing starts, and the life
 * budget they assert comes from those counters. Saving, clearing and reopening the layout shows
 * that placed content and its spent life survive a round trip through the file.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Level editor: placement modes, the life budget, the layout file.</summary>
public class LevelEditorTests
{
    /// <summary>
    /// Writes the inventory that is current after boot, so call it after EditorScene.Boot. Full
    /// areas give their whole share of 50, and 1 of 2 audio logs gives 100 * 1 / 2 = 50, so the
    /// budget is 100.
    /// </summary>
    static void GiveOverworldProgress()
    {
        BehaviorInventoryPlayer inventory = WorldManager.s_playerInventory;
        inventory.m_numAreasDiscovered = 2;
        inventory.m_numAreasTotal = 2;
        inventory.m_numAudioLogsAcquired = 1;
        inventory.m_numAudioLogsTotal = 2;
    }

    [Fact]
    public void TilesAndContentArePlacedWithinTheLifeBudgetAndTheLayoutFileIsWrittenAndReadBack()
    {
        EditorScene.Boot();
        Assert.False(EditorScene.Game.m_UserContentButton.activeSelf);      // until the welcome line ends
        GiveOverworldProgress();
        EditorScene.StartEditing();
        EditorScene.PlaceAllTiles();
        Assert.Equal(3, EditorScene.Placed("m_PlacedTiles"));
        // Tile placement first passes through the life tally state; this waits, for up to 3000
        // steps, until creature placement begins.
        Game.RunUntil(() => EditorScene.State() == "TMCShippingGameStatePlacingCreatures", 3000);
        LayoutControl layout = EditorScene.Layout;
        // areas 2/2 of 50, audio logs 1/2 of 100
        Assert.Equal(100, layout.GetAvailableLife());
        EditorScene.Answer(true);                           // the editor's explanation
        EditorScene.LookDown();

        EditorScene.Press(KeyCode.Mouse0);                  // a creature, 30
        Assert.Equal(70, layout.GetAvailableLife());
        EditorScene.Press(KeyCode.Alpha3);
        EditorScene.Press(KeyCode.Mouse0);                  // treasure, 20
        EditorScene.Press(KeyCode.Alpha4);
        EditorScene.Press(KeyCode.Mouse0);                  // health, 25
        // The number keys switch placement mode, so the click after Alpha4 places health. The
        // budget runs 100 - 30 - 20 - 25 = 25.
        Assert.Equal("TMCShippingGameStatePlacingHealth", EditorScene.State());
        Assert.Equal(25, layout.GetAvailableLife());
        EditorScene.Press(KeyCode.Mouse0);                  // a second health costs more than is left
        // A placement that is refused spends nothing: the health count stays at 1 and the budget
        // stays at 25.
        Assert.Equal(1, EditorScene.Placed("m_PlacedHealth"));
        Assert.Equal(25, layout.GetAvailableLife());

        EditorScene.Press(KeyCode.S, ctrl: true);
        // The assertion message dumps the game log, so a missing file shows what the save did.
        string file = Path.Combine(Application.persistentDataPath, "76561190000000001", "EscapeFromTMC", "TMC76561190000000001.layout.save");
        Assert.True(File.Exists(file), string.Join("\n", Game.Log));

        // Ctrl+N, once confirmed, clears tiles and spawners and returns the editor to tile
        // placement.
        EditorScene.Press(KeyCode.N, ctrl: true);
        EditorScene.Answer(true);
        Assert.Equal(0, EditorScene.Placed("m_PlacedTiles"));
        Assert.Equal(0, EditorScene.Placed("m_PlacedSpawners"));
        Assert.Equal("TMCShippingGameStatePlacingTiles", EditorScene.State());

        // tile placement has no key for it: the builder canvas's Open button
        ((Button)GameScenes.GetField(layout, "m_openButton")).onClick.Invoke();
        EditorScene.Answer(true);
        Game.RunUntil(() => EditorScene.State() == "TMCShippingGameStatePlacingCreatures", 3000);
        // Reopening restores every placed category and the 25 life left, so the spent budget comes
        // back from the file with the content.
        Assert.Equal(3, EditorScene.Placed("m_PlacedTiles"));
        Assert.Equal(1, EditorScene.Placed("m_PlacedSpawners"));
        Assert.Equal(1, EditorScene.Placed("m_PlacedTreasures"));
        Assert.Equal(1, EditorScene.Placed("m_PlacedHealth"));
        Assert.Equal(25, layout.GetAvailableLife());
        EditorScene.AssertNoExceptions();
    }

    [Fact]
    public void RemovingContentAndLeavingAStoryNoteUnwrittenGiveTheirLifeBack()
    {
        EditorScene.BootAndBuildTiles();
        EditorScene.LookDown();
        LayoutControl layout = EditorScene.Layout;
        EditorScene.Press(KeyCode.Alpha3);
        EditorScene.Press(KeyCode.Mouse0);                  // treasure, 20: the reticle now rests on it
        Assert.Equal(80, layout.GetAvailableLife());
        // The right click removes the treasure under the reticle and refunds its full 20.
        EditorScene.Press(KeyCode.Mouse1);
        Assert.Equal(0, EditorScene.Placed("m_PlacedTreasures"));
        Assert.Equal(100, layout.GetAvailableLife());

        EditorScene.Press(KeyCode.Alpha6);
        EditorScene.Press(KeyCode.Mouse0);                  // a story note, 15, whose text dialog is left empty
        Assert.Equal(85, layout.GetAvailableLife());
        layout.m_placeStoryScreen.OnCancelButtonClicked();
        // This waits until button input is no longer inhibited, so that the Alpha1 press that
        // follows is read.
        Game.RunUntil(() => !TMCInputManager.IsButtonInputInhibited());
        EditorScene.Press(KeyCode.Alpha1);                  // leaving story placement drops the unwritten note
        Assert.Equal(0, EditorScene.Placed("m_PlacedStories"));
        Assert.Equal(100, layout.GetAvailableLife());
        EditorScene.AssertNoExceptions();
    }

    [Fact]
    public void TheLifeTallyGrantsEachCategoryItsShareClampedAndFullProgressUnlocksMaxLife()
    {
        EditorScene.Boot();
        BehaviorInventoryPlayer inventory = WorldManager.s_playerInventory;
        // The worked tally: 9 cracks of 4 is clamped to the full 50, audio logs give 33, and stat
        // upgrades with a zero total add nothing, so 50 + 33 = 83 out of a capacity of 500.
        inventory.m_numCracksOpened = 9;                    // more than the total counts as the total: 50
        inventory.m_numCracksTotal = 4;
        inventory.m_numAudioLogsAcquired = 1;               // 100 * 1 / 3 truncates to 33
        inventory.m_numAudioLogsTotal = 3;
        inventory.m_numStatUpgradesAcquired = 5;            // no total: nothing
        EditorScene.StartEditing();
        EditorScene.PlaceAllTiles();
        Assert.Equal("TMCShippingGameStateLifeTally", EditorScene.State());
        Game.RunUntil(() => EditorScene.State() == "TMCShippingGameStatePlacingCreatures", 3000);
        Assert.Equal(500, EditorScene.Layout.GetLifeCapacity());
        Assert.Equal(83, EditorScene.Layout.GetAvailableLife());
        bool achieved;
        Steamworks.SteamUserStats.GetAchievement("TMC_ACHIEVEMENT_REDUXMAXLIFE", out achieved);
        Assert.False(achieved);

        // A second boot gives a fresh inventory, which is why it is fetched again on the next
        // line.
        EditorScene.Boot();
        inventory = WorldManager.s_playerInventory;
        // This sets every public int field whose name starts with m_num to 2, so each count equals
        // its total. Every share is then full, the available life reaches the 500 capacity, and
        // the max-life achievement is granted.
        foreach (System.Reflection.FieldInfo f in typeof(BehaviorInventoryPlayer).GetFields())
        {
            if (f.Name.StartsWith("m_num") && f.FieldType == typeof(int))
            {
                f.SetValue(inventory, 2);
            }
        }
        EditorScene.StartEditing();
        EditorScene.PlaceAllTiles();
        Game.RunUntil(() => EditorScene.State() == "TMCShippingGameStatePlacingCreatures", 3000);
        Assert.Equal(500, EditorScene.Layout.GetAvailableLife());
        Steamworks.SteamUserStats.GetAchievement("TMC_ACHIEVEMENT_REDUXMAXLIFE", out achieved);
        Assert.True(achieved, string.Join("\n", Game.Log));
        EditorScene.AssertNoExceptions();
    }

    [Fact]
    public void OpeningWithoutAUsableLayoutFileDeletesStaleFilesAndSaysSo()
    {
        EditorScene.Boot();
        EditorScene.StartEditing();
        // This seeds two stale layout files: one holding only an old version entry, and one with a
        // title but no version at all. Opening the layout deletes both and shows the
        // file-not-found text.
        string folder = SaveLoadManager.GetLayoutPath();
        Directory.CreateDirectory(folder);
        string mine = Path.Combine(folder, "TMC76561190000000001.layout.save");
        ES2Writer writer = ES2Writer.Create(mine);
        writer.Write<string>(new TMCSaveFileVersion(2014, 1, 1, 1).ToString(), "kTMCSaveFileVersion");
        writer.Save();
        string unversioned = Path.Combine(folder, "TMC123.layout.save");
        writer = ES2Writer.Create(unversioned);
        writer.Write<string>("title", "m_gameTitle");
        writer.Save();

        ((Button)GameScenes.GetField(EditorScene.Layout, "m_openButton")).onClick.Invoke();
        Game.Run(2);
        Assert.False(File.Exists(mine));
        Assert.False(File.Exists(unversioned));
        Assert.Equal(TMCStrings.LAYOUT_FILENOTFOUND, ScreenTests.TextAt("ModalCanvas", "ModalBackground/ModalText").text);
        EditorScene.AssertNoExceptions();
    }

    [Fact]
    public void HomeReturnsThePlayerToTheStartWhilePlacingTiles()
    {
        EditorScene.Boot();
        EditorScene.StartEditing();
        Vector3 home = WorldManager.s_PlayerObject.transform.position;
        // The player is moved 50 units from the start (a 30, 40 offset). Home then has 240 steps
        // to bring it back to within 1.5.
        WorldManager.s_PlayerObject.transform.position = home + new Vector3(30f, 0f, 40f);
        EditorScene.Press(KeyCode.Home);
        Game.Run(240);
        Assert.True(Vector3.Distance(home, WorldManager.s_PlayerObject.transform.position) < 1.5f, WorldManager.s_PlayerObject.transform.position.ToString());
        EditorScene.AssertNoExceptions();
    }
}
