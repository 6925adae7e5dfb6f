using System.IO;
using UnityEngine;
using Xunit;

/// <summary>J12 life pool, wells, traps, ally waypoints, death and respawn.</summary>
public class LifePoolTests
{
    static LifePoolManager LifePool
    {
        get { return Game.Managers.m_LifePoolManager; }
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
    public void ATrapTakesTheLifeItCostsAndGivesItBackWhenRecalled()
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
}
