using UnityEngine;
using Xunit;

/// <summary>J14 AI creature behaviour: NPCManager's thinks, brain stims and the mental states.</summary>
public class AITests
{
    static string Why()
    {
        return string.Join("\n", Game.Log);
    }

    [Fact]
    public void NPCManagerThinkTakesACreatureFromPatrolIntoCombatWithItsEnemyGroup()
    {
        BodyComponentNPC red = null, blue = null, green = null;
        AIScene.Boot(() =>
        {
            GroupIDCreature redID = AIScene.Group("Red"), blueID = AIScene.Group("Blue");
            red = AIScene.Creature("Red", AIScene.At(0, 0), redID, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), enemies: new GroupID[] { blueID });
            blue = AIScene.Creature("Blue", AIScene.At(4, 0), blueID, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>());
            green = AIScene.Creature("Green", AIScene.At(-3, 0), AIScene.Group("Green"), AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>());
        }, frames: 1);

        Assert.Equal("MentalStatePatrol", AIScene.Mind(red));
        Game.RunUntil(() => AIScene.Mind(red) == "MentalStateCombat", 60);
        Assert.Same(blue, red.GetBrain().GetEnemyBody());
        Assert.Equal("MentalStatePatrol", AIScene.Mind(green));
        Assert.Null(green.GetBrain().GetEnemyBody());
        Assert.Empty(Game.Exceptions());
    }
}
