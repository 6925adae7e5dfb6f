using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Map and well teleport: the map key opens the map, a click on a well's icon moves the player there, MapUnlock unlocks its area.</summary>
public class MapTests
{
    /// <summary>
    /// The scene's map camera as a scene holds it: an orthographic camera high above the level looking
    /// down, with PlayerMap, the map material, the icon prefabs (a well icon with a collider the map's
    /// ray meets) and the gamepad help canvas with its named texts.
    /// </summary>
    public static PlayerMap MapCamera()
    {
        GameObject go = new GameObject("MapCamera");
        go.transform.position = new Vector3(0f, 100f, 0f);
        go.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        Camera camera = go.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 100f;
        camera.enabled = false;
        PlayerMap map = go.AddComponent<PlayerMap>();
        map.MapMat = new Material(Shader.Find("Placeholder"));
        map.VisiblePlayer = EngineHost.MakeAsset(GameScenes.Placeholder(new GameObject("PlayerIcon")));
        GameObject wellIcon = GameScenes.Placeholder(new GameObject("WellIcon"));
        wellIcon.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 4f);
        map.VisibleWell = EngineHost.MakeAsset(wellIcon);
        Canvas canvas = new GameObject("MapHelpCanvas").AddComponent<Canvas>();
        foreach (string name in new[] { "PanText", "SelectText", "TeleportText", "ZoomText", "SummonText" })
        {
            GameScenes.Child(canvas.gameObject, name).AddComponent<Text>();
        }
        map.m_gamePadCanvasPrefab = EngineHost.MakeAsset(canvas);
        map.m_keyBoardCanvasPrefab = map.m_gamePadCanvasPrefab;
        return map;
    }

    /// <summary>A MapUnlock trigger box (4 wide) at position for the area.</summary>
    static MapUnlock Unlock(MapArea area, Vector3 position)
    {
        GameObject go = new GameObject("MapUnlock" + area);
        go.transform.position = position;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(4f, 4f, 4f);
        MapUnlock unlock = go.AddComponent<MapUnlock>();
        unlock.m_AreaToUnlock = area;
        return unlock;
    }

    static Material MapMaterial(PlayerMap map)
    {
        return GameObject.Find("VisibleMap").renderer.material;
    }

    [Fact]
    public void TheMapKeyOpensTheMapAndAClickOnAWellMovesThePlayerThere()
    {
        PlayerMap map = null;
        WellObjectScript far = null;
        // The player starts inside the far well's trigger, which activates it, then walks home.
        PlayerTests.BootWith(() =>
        {
            map = MapCamera();
            far = CreatureScene.Well("FarWell", new Vector3(30f, 1f, 30f));
            GameObject.Find("Player").transform.position = new Vector3(30f, 1f, 28f);
        });
        BodyComponentPlayer player = WorldManager.s_PlayerBody;
        Assert.True(far.bWellActive);
        player.transform.position = new Vector3(0f, 1f, 0f);
        Game.Run(5);

        PlayerTests.Press(KeyCode.M);
        Assert.True(MapManager.m_DisplayingMap);
        Assert.True(map.camera.enabled);
        Assert.False(WorldManager.s_worldCamera.enabled);
        Assert.True(Game.Managers.IsSimPaused());
        GameObject icon = GameObject.Find("WellIcon(Clone)");
        Assert.Equal(new Vector3(30f, 0f, 30f), icon.transform.position);

        // The map glides to the player, then the mouse points at the well's icon and clicks.
        Game.Run(90);
        InputFeed.SetMousePosition(map.camera.WorldToScreenPoint(icon.transform.position));
        Game.Run(2);
        Assert.Same(far, map.CurrentSelectedWell);
        PlayerTests.Press(KeyCode.Mouse0);
        Assert.Equal(far.DeathTeleport.transform.position.x, player.transform.position.x, 2);
        Assert.Equal(far.DeathTeleport.transform.position.z, player.transform.position.z, 2);
        Assert.False(MapManager.m_DisplayingMap);
        Assert.True(WorldManager.s_worldCamera.enabled);
        CreatureScene.AssertNoExceptions();
    }

    [Fact]
    public void AnAreaStaysDarkUntilItsMapUnlockIsEnteredAndOnlyActiveVisibleWellsAreShown()
    {
        PlayerMap map = null;
        WellObjectScript hidden = null, unvisited = null;
        PlayerTests.BootWith(() =>
        {
            map = MapCamera();
            Unlock(MapArea.HowlerForest, new Vector3(0f, 1f, 20f));
            // The player starts inside the hidden well's trigger: active, but kept off the map.
            hidden = CreatureScene.Well("HiddenWell", new Vector3(0f, 1f, 2.5f), visibleOnMap: false);
            unvisited = CreatureScene.Well("UnvisitedWell", new Vector3(-30f, 1f, -30f));
        });
        BodyComponentPlayer player = WorldManager.s_PlayerBody;
        Assert.True(hidden.bWellActive);
        Assert.False(unvisited.bWellActive);

        PlayerTests.Press(KeyCode.M);
        Assert.True(MapManager.m_DisplayingMap);
        Assert.Equal(0f, MapMaterial(map).GetFloat("_Area2"));
        Assert.Null(GameObject.Find("WellIcon(Clone)"));
        // A click on no icon selects nothing to jump to: the map stays open and the player stays.
        Game.Run(90);
        InputFeed.SetMousePosition(new Vector3(10f, 10f, 0f));
        PlayerTests.Press(KeyCode.Mouse0);
        Assert.True(MapManager.m_DisplayingMap);
        Assert.Equal(0f, player.transform.position.z, 1);
        PlayerTests.Press(KeyCode.M, 1);
        Assert.False(MapManager.m_DisplayingMap);

        // Walking into the MapUnlock trigger unlocks its area; the next map shows it, and no other.
        player.transform.position = new Vector3(0f, 1f, 20f);
        Game.Run(20);
        PlayerTests.Press(KeyCode.M);
        Assert.Equal(new[] { MapArea.HowlerForest }, map.m_VisibleMapAreas);
        Assert.Equal(1f, MapMaterial(map).GetFloat("_Area2"));
        Assert.Equal(0f, MapMaterial(map).GetFloat("_Area1"));
        CreatureScene.AssertNoExceptions();
    }
}
