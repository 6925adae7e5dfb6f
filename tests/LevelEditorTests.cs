using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J18 level editor: placement modes, the life budget, the layout file.</summary>
public class LevelEditorTests
{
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
        GiveOverworldProgress();
        EditorScene.StartEditing();
        EditorScene.PlaceAllTiles();
        Assert.Equal(3, EditorScene.Placed("m_PlacedTiles"));
        Game.RunUntil(() => EditorScene.State() == "TMCShippingGameStatePlacingCreatures", 3000);
        LayoutControl layout = EditorScene.Layout;
        // areas 2/2 of 50, audio logs 1/2 of 100
        Assert.Equal(100, layout.GetAvailableLife());
        EditorScene.Answer(true);                           // the editor's explanation

        EditorScene.Press(KeyCode.Mouse0);                  // a creature, 30
        RaycastHit hit;
        Assert.True(false, "canvas " + layout.m_PlacementCanvas.activeSelf + " cast " + layout.TerrainCastForPlacement(out hit) + " fwd " + WorldManager.s_worldCamera.transform.forward + " pos " + WorldManager.s_worldCamera.transform.position + " mouse " + GameScenes.GetField(layout, "m_mouseCursorShown") + " inhib " + TMCInputManager.IsButtonInputInhibited() + " exc " + string.Join("\n", Game.Exceptions()));
        Assert.Equal(70, layout.GetAvailableLife());
        EditorScene.Press(KeyCode.Alpha3);
        EditorScene.Press(KeyCode.Mouse0);                  // treasure, 20
        EditorScene.Press(KeyCode.Alpha4);
        EditorScene.Press(KeyCode.Mouse0);                  // health, 25
        Assert.Equal("TMCShippingGameStatePlacingHealth", EditorScene.State());
        Assert.Equal(25, layout.GetAvailableLife());
        EditorScene.Press(KeyCode.Mouse0);                  // a second health costs more than is left
        Assert.Equal(1, EditorScene.Placed("m_PlacedHealth"));
        Assert.Equal(25, layout.GetAvailableLife());

        EditorScene.Press(KeyCode.S, ctrl: true);
        string file = Path.Combine(Application.persistentDataPath, "76561190000000001", "EscapeFromTMC", "TMC76561190000000001.layout.save");
        Assert.True(File.Exists(file), string.Join("\n", Game.Log));

        EditorScene.Press(KeyCode.N, ctrl: true);
        EditorScene.Answer(true);
        Assert.Equal(0, EditorScene.Placed("m_PlacedTiles"));
        Assert.Equal(0, EditorScene.Placed("m_PlacedSpawners"));
        Assert.Equal("TMCShippingGameStatePlacingTiles", EditorScene.State());

        EditorScene.Press(KeyCode.O, ctrl: true);
        EditorScene.Answer(true);
        Game.RunUntil(() => EditorScene.State() == "TMCShippingGameStatePlacingCreatures", 3000);
        Assert.Equal(3, EditorScene.Placed("m_PlacedTiles"));
        Assert.Equal(1, EditorScene.Placed("m_PlacedSpawners"));
        Assert.Equal(1, EditorScene.Placed("m_PlacedTreasures"));
        Assert.Equal(1, EditorScene.Placed("m_PlacedHealth"));
        Assert.Equal(25, layout.GetAvailableLife());
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Log));
    }
}
