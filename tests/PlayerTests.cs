/*
 * Tests boot the overworld through BootWith, feed keys with Press, and check where the player goes
 * and how life moves between the player, creatures and the life pool's reserve. BootWith places a
 * floor and puts the player at (0, 1, 0) before the test's content runs. Only after the boot does
 * it set the inventory flags that allow spraying and seeing ghosts. Press holds a key for the
 * given frames, releases it and runs two more frames so the release is seen before the next press.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

/// <summary>Player body and actions: keys drive PlayerInput and the brain's input states, which drive the body's states.</summary>
public class PlayerTests
{
    /// <summary>Boots the overworld with a floor and the given content, then grants the progress the actions need.</summary>
    public static void BootWith(System.Action content)
    {
        Game.Boot("2-OverWorld", frames: 20, content: () =>
        {
            CreatureScene.Floor();
            GameObject.Find("Player").transform.position = new Vector3(0f, 1f, 0f);
            content();
        });
        WorldManager.s_playerInventory.m_playerCanSpray = true;
        WorldManager.s_playerInventory.m_playerCanSeeGhosts = true;
    }

    public static void Press(KeyCode key, int frames = 3)
    {
        InputFeed.KeyDown(key);
        Game.Run(frames);
        InputFeed.KeyUp(key);
        Game.Run(2);
    }

    static LifePoolManager LifePool
    {
        get { return Game.Managers.m_LifePoolManager; }
    }

    [Fact]
    public void KeysWalkThePlayerAndFillAGhostedCreature()
    {
        BodyComponentNPC bug = null;
        BootWith(() => bug = CreatureScene.Creature("Bug", new Vector3(0f, 0f, 6f), health: 0));
        BodyComponentPlayer player = WorldManager.s_PlayerBody;

        // Holding W for 20 frames moves the player forward along z to between 1 and 4, with no
        // drift on x to three decimals.
        Press(KeyCode.W, 20);
        Assert.InRange(player.transform.position.z, 1f, 4f);
        Assert.Equal(0f, player.transform.position.x, 3);

        Assert.True(bug.IsGhosted());
        // Key 1 equips the Trap spray, which the left button then uses to fill and the right
        // button to drain.
        Press(KeyCode.Alpha1);
        Assert.Equal(SpraySelection.Trap, WorldManager.s_PlayerFunctionsScript.m_EquippedSpray);
        Press(KeyCode.Mouse0);
        // 25 to fill: the player's 24 spare and the reserve's 1.
        Assert.Equal(25, bug.GetCurrentHealth());
        Assert.Equal(1, player.GetCurrentHealth());
        Assert.Equal(0, LifePool.GetCollectiveLifeReserve());
        CreatureScene.AssertNoExceptions();
    }

    [Fact]
    public void DrainTakesLifeFromTheWellUpToTheMaxAndTheReserve()
    {
        // The player starts inside the well's trigger, which activates it: reserve 1 + 15.
        BootWith(() => CreatureScene.Well("Well", new Vector3(0f, 1f, 2.5f)));
        BodyComponentPlayer player = WorldManager.s_PlayerBody;
        Assert.Equal(16, LifePool.GetCollectiveLifeReserve());
        Press(KeyCode.Alpha1);

        // At full health a drain takes nothing. At 10 it tops the player up to the 25 maximum,
        // taking 15 of the reserve's 16. At 5 only the last 1 is left, giving 6. With the reserve
        // empty nothing changes.
        Press(KeyCode.Mouse1);
        Assert.Equal(16, LifePool.GetCollectiveLifeReserve());
        player.SetCurrentHealth(10);
        Press(KeyCode.Mouse1);
        Assert.Equal(25, player.GetCurrentHealth());
        Assert.Equal(1, LifePool.GetCollectiveLifeReserve());
        player.SetCurrentHealth(5);
        Press(KeyCode.Mouse1);
        Assert.Equal(6, player.GetCurrentHealth());
        Assert.Equal(0, LifePool.GetCollectiveLifeReserve());
        Press(KeyCode.Mouse1);
        Assert.Equal(6, player.GetCurrentHealth());
    }

    [Fact]
    public void FillNeedsTheLifeTheTargetLacks()
    {
        BodyComponentNPC bug = null;
        // The bug starts with 0 health, 3 m in front of the player.
        BootWith(() => bug = CreatureScene.Creature("Bug", new Vector3(0f, 0f, 3f), health: 0));
        BodyComponentPlayer player = WorldManager.s_PlayerBody;
        Press(KeyCode.Alpha1);
        // 4 spare and the reserve's 1 cannot fill 25: nothing moves.
        player.SetCurrentHealth(5);
        Press(KeyCode.Mouse0);
        Assert.Equal(0, bug.GetCurrentHealth());
        Assert.Equal(5, player.GetCurrentHealth());
        Assert.Equal(1, LifePool.GetCollectiveLifeReserve());
        // With 21 in reserve it can: the player keeps 1, the reserve pays the other 21.
        LifePool.AddCollectiveLifeReserve(20);
        Press(KeyCode.Mouse0);
        Assert.Equal(25, bug.GetCurrentHealth());
        Assert.Equal(1, player.GetCurrentHealth());
        Assert.Equal(0, LifePool.GetCollectiveLifeReserve());
    }

    [Fact]
    public void FrobCallsTheTargetsOnFrob()
    {
        PlayMakerFSM fsm = null;
        BootWith(() =>
        {
            // A frobbable lever 2 m ahead, with a collider and a PlayMaker machine that goes from
            // Idle to Pulled on the OnFrob event; reaching Pulled after F shows the frob sent that
            // event.
            GameObject lever = GameScenes.Placeholder(new GameObject("Lever"));
            lever.transform.position = new Vector3(0f, 1f, 2f);
            lever.AddComponent<BoxCollider>();
            lever.AddComponent<InteractableObjectScript>().IsFrobbable = true;
            fsm = lever.AddComponent<PlayMakerFSM>();
            Fsm machine = fsm.Fsm;
            FsmState idle = new FsmState(machine) { Name = "Idle" };
            idle.Transitions = new[] { new FsmTransition { FsmEvent = new FsmEvent("OnFrob"), ToState = "Pulled" } };
            machine.States = new[] { idle, new FsmState(machine) { Name = "Pulled" } };
            machine.StartState = "Idle";
        });
        Assert.Equal("Idle", fsm.ActiveStateName);
        Press(KeyCode.F);
        Assert.Equal("Pulled", fsm.ActiveStateName);
    }

    [Fact]
    public void ACarriedCreatureIsPickedUpAndThrown()
    {
        BodyComponentNPC bug = null;
        BootWith(() =>
        {
            bug = CreatureScene.Creature("Bug", new Vector3(0f, 0f, 2f));
            // The creature is flagged as pickable: the first F picks it up and the second throws
            // it.
            bug.GetComponent<BehaviorComCreature>().m_canBePickedUp = true;
        });
        BodyComponentPlayer player = WorldManager.s_PlayerBody;
        Press(KeyCode.F);
        Assert.Same(bug, player.GetCarriedCreature());

        Press(KeyCode.F);
        Assert.Null(player.GetCarriedCreature());
        Game.Run(30);
        // After 30 frames the bug, which started 2 m ahead, must be past 4 m.
        Assert.True(bug.transform.position.z > 4f, "thrown to " + bug.transform.position);
        CreatureScene.AssertNoExceptions();
    }
}
