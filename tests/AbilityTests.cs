using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>J15 abilities, specials, projectiles and damage.</summary>
public class AbilityTests
{
    static string Why()
    {
        return string.Join("\n", Game.Log);
    }

    [Fact]
    public void MeleeCreatureInCombatHitsItsEnemyAndTheVictimFightsBack()
    {
        BodyComponentNPC red = null, blue = null;
        AIScene.Boot(() =>
        {
            GroupIDCreature redID = AIScene.Group("Red"), blueID = AIScene.Group("Blue");
            ActionDataMelee claws = AIScene.Data<ActionDataMelee>();
            claws.m_MeleeDamageAmount = 10;
            red = AIScene.Creature("Red", AIScene.At(0, 0), redID, AIScene.Data<MovementDataGround>(), claws, enemies: new GroupID[] { blueID });
            blue = AIScene.Creature("Blue", AIScene.At(5, 0), blueID, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), health: 100);
        });

        bool swung = false;
        for (int i = 0; i < 900 && blue.GetCurrentHealth() == 100; i++)
        {
            Game.Run(1);
            swung |= red.IsPerformingMeleeAction();
        }
        Assert.True(swung, AIScene.Describe(red, blue));
        Assert.Equal(90, blue.GetCurrentHealth());
        Assert.True(Vector3.Distance(red.transform.position, blue.transform.position) < 3.5f);
        Game.RunUntil(() => AIScene.Mind(blue) == "MentalStateCombat", 300);
        Assert.Same(red, blue.GetBrain().GetEnemyBody());
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void DamageVolumeHurtsByTypeMultiplierAndSparesTheFireProof()
    {
        BodyComponentNPC plain = null, fireProof = null, halfFire = null, immortal = null;
        AIScene.Boot(() =>
        {
            GroupIDCreature id = AIScene.Group("Grey");
            GameObject fire = new GameObject("Fire");
            fire.transform.position = AIScene.At(0, 0) + new Vector3(0f, 1f, 0f);
            BoxCollider box = fire.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(12f, 2f, 2f);
            DamageVolume volume = fire.AddComponent<DamageVolume>();
            volume.localDamageType = DamageType.Fire;
            GameScenes.SetField(volume, "DamageAmount", 7);
            plain = AIScene.Creature("Plain", AIScene.At(-4.5f, 0), id, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), health: 100);
            fireProof = AIScene.Creature("FireProof", AIScene.At(-1.5f, 0), id, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), health: 100,
                specials: new SpecialData[] { AIScene.Data<SpecialDataFireProof>() });
            halfFire = AIScene.Creature("HalfFire", AIScene.At(1.5f, 0), id, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), health: 100,
                configure: b => GameScenes.SetField(b, "m_damageMultipliers", new List<DamageMultiplier> { new DamageMultiplier { m_damageType = DamageType.Fire, m_multiplier = 0.5f } }));
            immortal = AIScene.Creature("Immortal", AIScene.At(4.5f, 0), id, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), health: 100,
                configure: b => b.m_immortal = true);
        }, frames: 1);

        Game.RunUntil(() => plain.GetCurrentHealth() < 100, 10);
        Assert.Equal(93, plain.GetCurrentHealth());
        Assert.Equal(96, halfFire.GetCurrentHealth());
        Assert.Equal(100, fireProof.GetCurrentHealth());
        Assert.Equal(100, immortal.GetCurrentHealth());
        // Then every quarter second while inside: 7 (plain) and RoundToInt(3.5) = 4 (half).
        Game.Run(15);
        Assert.Equal(86, plain.GetCurrentHealth());
        Assert.Equal(92, halfFire.GetCurrentHealth());
        Assert.Equal(100, fireProof.GetCurrentHealth());
        Assert.Empty(Game.Exceptions());
    }
}
