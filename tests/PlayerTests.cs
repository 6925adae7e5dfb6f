using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void Explore()
    {
        BodyComponentNPC creature = null;
        Game.Boot("2-OverWorld", frames: 30, content: () =>
        {
            CreatureScene.Floor();
            creature = CreatureScene.Creature("Bug", new Vector3(0f, 0f, 3f), health: 0);
        });
        Vector3 start = WorldManager.s_PlayerBody.transform.position;
        int ph = WorldManager.s_PlayerBody.GetCurrentHealth();
        WorldManager.s_playerInventory.m_playerCanSpray = true;
        WorldManager.s_playerInventory.m_playerCanSeeGhosts = true;
        InputFeed.KeyDown(KeyCode.Alpha1);
        Game.Run(2);
        InputFeed.MouseButton(0, true);
        Game.Run(10);
        Vector3 end = WorldManager.s_PlayerBody.transform.position;
        Assert.True(false, start + " -> " + end + " cam " + WorldManager.s_worldCamera.transform.position + WorldManager.s_worldCamera.transform.forward + " health " + ph + "->" + WorldManager.s_PlayerBody.GetCurrentHealth() + " creature " + creature.GetCurrentHealth() + " ghosted " + creature.IsGhosted() + " spray " + WorldManager.s_PlayerFunctionsScript.m_EquippedSpray + " state " + WorldManager.s_PlayerBrain.m_playerInputFSM.GetCurrentPlayerInputState() + " target " + WorldManager.s_PlayerBrain?.GetFillDrainTarget() + "\n" + string.Join("\n", Game.Log));
    }
}
