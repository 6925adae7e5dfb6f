using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Life pool, wells, traps, ally waypoints, death and respawn.</summary>
public class LifePoolTests
{
    static LifePoolManager LifePool
    {
        get { return Game.Managers.m_LifePoolManager; }
    }

    /// <summary>Boots with the waypoint tool given and selected (key 2).</summary>
    static void BootWithWaypointTool(System.Action content)
    {
        PlayerTests.BootWith(content);
        WorldManager.s_playerInventory.m_playerHasWaypointTool = true;
        PlayerTests.Press(KeyCode.Alpha2);
        Assert.Equal(SpraySelection.AllyWaypoint, WorldManager.s_PlayerFunctionsScript.m_EquippedSpray);
    }

    /// <summary>Aims the camera (pitch down, yaw) and clicks fill: a waypoint is placed on release where the aim meets the floor.</summary>
    static void PlaceWaypoint(float pitch, float yaw = 0f)
    {
        WorldManager.s_worldCamera.transform.rotation = Quaternion.Euler(pitch, yaw, 0f);
        PlayerTests.Press(KeyCode.Mouse0);
    }

    static AllyRoute Route()
    {
        return (AllyRoute)GameScenes.GetField(Game.Managers.m_NPCManager, "m_allyRoute");
    }

    static List<AllyWaypoint> Waypoints()
    {
        List<AllyWaypoint> list = new List<AllyWaypoint>();
        for (AllyWaypoint w = Route().GetStartingWaypoint(); w != null; w = w.m_nextWaypoint)
        {
            list.Add(w);
        }
        return list;
    }

    /// <summary>A trigger volume (4 x 2 x 1) at position with PlayerTeleport.</summary>
    static PlayerTeleport TeleportVolume(Vector3 position)
    {
        GameObject volume = GameScenes.Placeholder(new GameObject("TeleportVolume"));
        volume.transform.position = position;
        BoxCollider box = volume.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(4f, 2f, 1f);
        return volume.AddComponent<PlayerTeleport>();
    }

    [Fact]
    public void EnteringAWellActivatesItAddsItsLifeAndAutosaves()
    {
        WellObjectScript well = null;
        PlayerTests.BootWith(() => well = CreatureScene.Well("Well", new Vector3(0f, 0f, 6f)));
        PlayerObjectScript player = WorldManager.s_PlayerObjectScript;
        Assert.False(well.bWellActive);

        InputFeed.KeyDown(KeyCode.W);
        Game.RunUntil(() => well.bWellActive, 120);
        InputFeed.KeyUp(KeyCode.W);
        // The reserve of 1 and the well's 15.
        Assert.Equal(16, LifePool.GetCollectiveLifeReserve());
        Assert.Same(well, player.CurrentWell);
        Game.RunUntil(() => Directory.GetFiles(EngineHost.PersistentDataPath, "PROgress.save", SearchOption.AllDirectories).Length == 1);
        CreatureScene.AssertNoExceptions();
    }

    [Fact]
    public void ATrapTakesTheLifeItCostsIsSavedAndGivesItBackWhenRecalled()
    {
        PlayerTests.BootWith(() => { });
        BodyComponentPlayer player = WorldManager.s_PlayerBody;
        // Looking down at the floor ahead, trap selected.
        WorldManager.s_worldCamera.transform.rotation = Quaternion.Euler(40f, 0f, 0f);
        PlayerTests.Press(KeyCode.Alpha1);

        // Too little life for the least trap (5): refused.
        player.SetCurrentHealth(5);
        PlayerTests.Press(KeyCode.Mouse0, 20);
        Assert.False(LifePool.HasRecallableTraps());
        Assert.Equal(5, player.GetCurrentHealth());

        // Held longer, the trap costs more; the player pays it.
        player.SetCurrentHealth(25);
        PlayerTests.Press(KeyCode.Mouse0, 20);
        Assert.True(LifePool.HasRecallableTraps());
        TrapObject trap = LifePool.GetNearestTrap(player.transform.position);
        Assert.InRange(trap.m_TrapHealth, 6, 24);
        Assert.Equal(25 - trap.m_TrapHealth, player.GetCurrentHealth());
        Assert.Equal(0f, trap.m_TrapLocation.y, 2);

        // A save keeps it, recallable once the load has settled.
        SequenceTests.Save();
        SequenceTests.Reload("2-OverWorld");
        player = WorldManager.s_PlayerBody;
        Assert.True(LifePool.HasRecallableTraps());
        Game.Run(60);

        // Drain with no target recalls it: its life back to the player.
        PlayerTests.Press(KeyCode.Mouse1);
        Assert.False(LifePool.HasRecallableTraps());
        Assert.Equal(25, player.GetCurrentHealth());
        CreatureScene.AssertNoExceptions();
    }

    [Fact]
    public void AtZeroHealthThePlayerIsGhostedAtItsWellAndDrainingTheWellRevivesIt()
    {
        WellObjectScript well = null;
        // The player starts inside the well's trigger: it is the current well, with 16 in reserve.
        PlayerTests.BootWith(() => well = CreatureScene.Well("Well", new Vector3(0f, 1f, 2.5f)));
        PlayerObjectScript player = WorldManager.s_PlayerObjectScript;
        BodyComponentPlayer body = WorldManager.s_PlayerBody;
        Assert.Same(well, player.CurrentWell);
        body.transform.position = new Vector3(10f, 1f, 10f);
        Game.Run(5);

        // The 25 lost goes to the well's reserve: 41.
        body.TakeDamage(30, null, DamageType.Melee);
        Game.RunUntil(() => player.isGhosted);
        Assert.Equal(0, body.GetCurrentHealth());
        Assert.Equal(41, LifePool.GetCollectiveLifeReserve());
        Assert.Equal(well.DeathTeleport.transform.position.x, body.transform.position.x, 2);
        Assert.Equal(well.DeathTeleport.transform.position.z, body.transform.position.z, 2);
        // The camera flies out from the well; then the trap spray is equipped.
        Game.RunUntil(() => WorldManager.s_PlayerFunctionsScript.m_EquippedSpray == SpraySelection.Trap);

        // Ghosted, facing the well (behind, at -z): draining it revives.
        WorldManager.s_worldCamera.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Game.Run(3);
        PlayerTests.Press(KeyCode.Mouse1);
        Assert.False(player.isGhosted);
        Assert.Equal(25, body.GetCurrentHealth());
        Assert.Equal(16, LifePool.GetCollectiveLifeReserve());
        CreatureScene.AssertNoExceptions();
    }

    [Fact]
    public void AnAllyWaypointIsPlacedWhereThePlayerAimsAndDrainRecallsIt()
    {
        BootWithWaypointTool(() => { });
        PlaceWaypoint(40f);
        AllyWaypoint waypoint = Route().GetStartingWaypoint();
        Assert.NotNull(waypoint);
        // On the floor where the aim meets it, a quarter off along its normal.
        Transform camera = WorldManager.s_worldCamera.transform;
        Vector3 aimed = camera.position + camera.forward * (-camera.position.y / camera.forward.y);
        Assert.True(Vector3.Distance(aimed + new Vector3(0f, 0.25f, 0f), waypoint.transform.position) < 0.05f, waypoint.transform.position + " vs " + aimed);
        Assert.True(waypoint.gameObject.activeSelf);
        Assert.True(WorldManager.s_playerInventory.m_hasPlacedWaypoint);

        PlayerTests.Press(KeyCode.Mouse1);
        Assert.Null(Route().GetStartingWaypoint());
        // It shrinks out and goes back to the pool.
        Game.RunUntil(() => !waypoint.gameObject.activeSelf, 120);
        CreatureScene.AssertNoExceptions();
    }

    [Fact]
    public void TheRouteKeepsTheNewestThreeAndDropsWaypointsLeftFarBehind()
    {
        BootWithWaypointTool(() => { });
        // Aimed at the sky: nothing to place on.
        PlaceWaypoint(-40f);
        Assert.Empty(Waypoints());
        Assert.False(WorldManager.s_playerInventory.m_hasPlacedWaypoint);

        PlaceWaypoint(40f, -30f);
        AllyWaypoint oldest = Route().GetStartingWaypoint();
        PlaceWaypoint(40f, -10f);
        PlaceWaypoint(40f, 10f);
        PlaceWaypoint(40f, 30f);
        List<AllyWaypoint> route = Waypoints();
        Assert.Equal(3, route.Count);
        Assert.DoesNotContain(oldest, route);
        // In placement order, left to right, each linked both ways.
        Assert.True(route[0].transform.position.x < route[1].transform.position.x && route[1].transform.position.x < route[2].transform.position.x);
        Assert.Null(route[0].m_previousWaypoint);
        Assert.Same(route[0], route[1].m_previousWaypoint);
        Assert.Same(route[1], route[2].m_previousWaypoint);
        Game.RunUntil(() => !oldest.gameObject.activeSelf, 120);

        // More than 60 from the player, they expire.
        WorldManager.s_PlayerObject.transform.position = new Vector3(0f, 1f, -70f);
        Game.RunUntil(() => Waypoints().Count == 0, 30);
        Game.RunUntil(() => !route[0].gameObject.activeSelf && !route[2].gameObject.activeSelf, 120);
        CreatureScene.AssertNoExceptions();
    }

    [Fact]
    public void WalkingIntoATeleportVolumeMovesThePlayerToItsDestination()
    {
        GameObject destination = null;
        PlayerTests.BootWith(() =>
        {
            destination = GameScenes.Placeholder(new GameObject("Destination"));
            destination.transform.position = new Vector3(30f, 1f, -20f);
            TeleportVolume(new Vector3(0f, 1f, 4f)).TeleportDestination = destination;
        });
        Assert.False(destination.renderer.enabled);
        Transform player = WorldManager.s_PlayerObject.transform;

        InputFeed.KeyDown(KeyCode.W);
        Game.RunUntil(() => player.position.x > 20f, 120);
        InputFeed.KeyUp(KeyCode.W);
        // There, give or take the frame's step.
        Assert.True(Vector3.Distance(new Vector3(30f, 1f, -20f), player.position) < 0.3f, player.position.ToString());
        CreatureScene.AssertNoExceptions();
    }

    [Fact]
    public void WellTeleportVolumesSendThePlayerAndDroppedThingsBackToTheCurrentWell()
    {
        WellObjectScript well = null;
        PlayerTeleport wellVolume = null, bypassVolume = null;
        BootWithWaypointTool(() =>
        {
            // The player starts inside the well's trigger: it is the current well.
            well = CreatureScene.Well("Well", new Vector3(0f, 1f, 2.5f));
            GameScenes.Child(well.gameObject, "WellDestination").transform.localPosition = new Vector3(-3f, 0f, 0f);
            wellVolume = TeleportVolume(new Vector3(20f, 1f, 20f));
            wellVolume.WellTeleport = true;
            bypassVolume = TeleportVolume(new Vector3(-20f, 1f, 20f));
            bypassVolume.WellTeleport = true;
            bypassVolume.m_bypassDeathSystem = true;
        });
        Transform player = WorldManager.s_PlayerObject.transform;
        Vector3 deathPoint = well.DeathTeleport.transform.position;
        Assert.Same(well, WorldManager.s_PlayerObjectScript.CurrentWell);

        // Through the death system: back at the well, the placed waypoints recalled.
        PlaceWaypoint(40f);
        Assert.NotNull(Route().GetStartingWaypoint());
        player.position = wellVolume.transform.position;
        Game.Run(3);
        Assert.Equal(deathPoint.x, player.position.x, 1);
        Assert.Equal(deathPoint.z, player.position.z, 1);
        Assert.Null(Route().GetStartingWaypoint());

        // Bypassing it: straight to the same point.
        player.position = bypassVolume.transform.position;
        Game.Run(3);
        Assert.Equal(deathPoint.x, player.position.x, 1);
        Assert.Equal(deathPoint.z, player.position.z, 1);

        // A dropped interactable thing goes to the well's WellDestination.
        GameObject crate = GameScenes.Placeholder(new GameObject("Crate"));
        crate.tag = "Interactable";
        crate.AddComponent<BoxCollider>();
        crate.AddComponent<Rigidbody>();
        crate.transform.position = wellVolume.transform.position;
        Game.Run(3);
        Assert.Equal(new Vector3(-3f, 1f, 2.5f), crate.transform.position);
        CreatureScene.AssertNoExceptions();
    }
}
