/*
 * Boots small scenes of ground melee creatures through AIScene, runs frames with Game.Run or
 * Game.RunUntil, and checks each creature's mental state by type name and the bodies its brain
 * picks as enemy or ally. Each test creates its creatures inside the Boot callback and keeps them
 * in locals for the assertions that follow. Each test ends by asserting that no script threw
 * during the frames it ran.
 */
using UnityEngine;
using Xunit;

/// <summary>AI creature behaviour: NPCManager's thinks, brain stims and the mental states.</summary>
public class AITests
{
    /// <summary>
    /// Joins the captured log lines with newlines into one string, for use as an assertion message.
    /// </summary>
    static string Why()
    {
        return string.Join("\n", Game.Log);
    }

    [Fact]
    public void NPCManagerThinkTakesACreatureFromPatrolIntoCombatWithItsEnemyGroup()
    {
        // Filled in by the Boot callback; they stay null until that callback has run.
        BodyComponentNPC red = null, blue = null, green = null;
        // frames: 1 keeps the boot short, so Red can still be checked in its starting state.
        AIScene.Boot(() =>
        {
            GroupIDCreature redID = AIScene.Group("Red"), blueID = AIScene.Group("Blue");
            // Only Red lists an enemy group (Blue, 4 units away); Blue and Green list none.
            red = AIScene.Creature("Red", AIScene.At(0, 0), redID, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), enemies: new GroupID[] { blueID });
            blue = AIScene.Creature("Blue", AIScene.At(4, 0), blueID, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>());
            green = AIScene.Creature("Green", AIScene.At(-3, 0), AIScene.Group("Green"), AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>());
        }, frames: 1);

        // Red starts on patrol before a think has moved it.
        Assert.Equal("MentalStatePatrol", AIScene.Mind(red));
        // Waits at most 60 frames for a think to carry Red from patrol into combat.
        Game.RunUntil(() => AIScene.Mind(red) == "MentalStateCombat", 60);
        Assert.Same(blue, red.GetBrain().GetEnemyBody());
        // Green stands nearer to Red than Blue does (3 against 4), but neither lists the other's
        // group, so nearness alone gives it no enemy.
        Assert.Equal("MentalStatePatrol", AIScene.Mind(green));
        Assert.Null(green.GetBrain().GetEnemyBody());
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void AlliesOutrankAnEveryoneIsAnEnemyListAndAlliesAreFollowed()
    {
        BodyComponentNPC zealot = null, friend = null, stranger = null, fan = null;
        AIScene.Boot(() =>
        {
            GroupIDCreature zealotID = AIScene.Group("Zealot"), blueID = AIScene.Group("Blue"), fanID = AIScene.Group("Fan");
            // The Everything group ID is the zealot's only enemy entry, so every other group is a
            // candidate unless it is an ally.
            GroupID everything = GameScenes.Prefab<GroupIDEverything>("Everything");
            zealot = AIScene.Creature("Zealot", AIScene.At(0, 0), zealotID, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(),
                enemies: new GroupID[] { everything }, allies: new GroupID[] { blueID, fanID });
            // Friend, at 2 units, is the zealot's nearest creature and belongs to an allied group.
            friend = AIScene.Creature("Friend", AIScene.At(2, 0), blueID, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>());
            stranger = AIScene.Creature("Stranger", AIScene.At(-6, 0), AIScene.Group("Green"), AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>());
            // Fan stands 8 units off and lists the zealot's group as an ally, which gives it a
            // body to follow.
            fan = AIScene.Creature("Fan", AIScene.At(0, 8), fanID, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(),
                allies: new GroupID[] { zealotID });
        }, frames: 1);

        // Waits up to 120 frames until both the zealot's fight and the fan's follow have started.
        Game.RunUntil(() => AIScene.Mind(zealot) == "MentalStateCombat" && AIScene.Mind(fan) == "MentalStateFollow", 120);
        // The nearer Blue is an ally, so the farther stranger is the enemy, though Everything is listed.
        Assert.Same(stranger, zealot.GetBrain().GetEnemyBody());
        // The followed body is the zealot itself.
        Assert.Same(zealot, fan.GetBrain().GetAllyBody());
        // Friend lists no enemy groups, so it picks nobody.
        Assert.Null(friend.GetBrain().GetEnemyBody());
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void NoiseMakesACreatureLookButAHitFromOneNotAfterItStartsNoFight()
    {
        BodyComponentNPC bystander = null, bully = null;
        AIScene.Boot(() =>
        {
            // Health 100 makes the later 5-point hit easy to check: 100 - 5 = 95.
            bystander = AIScene.Creature("Bystander", AIScene.At(0, 0), AIScene.Group("Green"), AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), health: 100);
            bully = AIScene.Creature("Bully", AIScene.At(3, 0), AIScene.Group("Grey"), AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>());
        });
        Assert.Equal("MentalStatePatrol", AIScene.Mind(bystander));

        // A noise (as the player's whistle broadcasts) turns it to look, and it goes back to patrol.
        Game.Managers.m_NPCManager.BroadcastBrainStimToAllNPCs(null, new BrainStimNoise(bully, 0.5f), bully.GetHeadPosition(), 20f, false);
        // Two frames are enough for the stim to switch the bystander into looking.
        Game.Run(2);
        Assert.Equal("MentalStateLookAt", AIScene.Mind(bystander));
        // The look wears off on its own; up to 600 frames are allowed for the return to patrol.
        Game.RunUntil(() => AIScene.Mind(bystander) == "MentalStatePatrol", 600);

        // Neither lists the other's group and the bully is not after it: the hit (BrainStimAttacked)
        // does not make it a personal enemy, so commotion alone starts no fight.
        bystander.TakeDamage(5, bully, DamageType.Melee);
        Assert.Equal(95, bystander.GetCurrentHealth());
        // Sixty frames give the brain time to react to the hit before the checks.
        Game.Run(60);
        Assert.Null(bystander.GetBrain().GetEnemyBody());
        Assert.NotEqual("MentalStateCombat", AIScene.Mind(bystander));
        Assert.Empty(Game.Exceptions());
    }
}
