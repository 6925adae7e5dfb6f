/*
 * Tests of melee combat, damage volumes, zap walls and the field disruptor special, and of a
 * creature body's controller setup. Each test boots the level through AIScene.Boot, building its
 * creatures and volumes in the content callback so they exist before the first frame. It then
 * steps frames with Game.Run or Game.RunUntil and checks health, mental state or components. Every
 * test ends by asserting that no script threw.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Abilities, specials, projectiles and damage.</summary>
public class AbilityTests
{
    /// <summary>
    /// Joins the game log into one text for a failure message.
    /// </summary>
    static string Why()
    {
        return string.Join("\n", Game.Log);
    }

    [Fact]
    public void MeleeCreatureInCombatHitsItsEnemyAndTheVictimFightsBack()
    {
        // Set inside the boot callback, so they stay null until Boot has run that content.
        BodyComponentNPC red = null, blue = null;
        AIScene.Boot(() =>
        {
            GroupIDCreature redID = AIScene.Group("Red"), blueID = AIScene.Group("Blue");
            ActionDataMelee claws = AIScene.Data<ActionDataMelee>();
            // Red's claws take 10 per hit, so a single hit takes blue from 100 to exactly 90.
            claws.m_MeleeDamageAmount = 10;
            ActionDataMelee nip = AIScene.Data<ActionDataMelee>();
            nip.m_MeleeDamageAmount = 1;
            // Only red lists an enemy; blue starts with none, so the test relies on blue turning
            // on red after being hit.
            red = AIScene.Creature("Red", AIScene.At(0, 0), redID, AIScene.Data<MovementDataGround>(), claws, enemies: new GroupID[] { blueID }, health: 100);
            blue = AIScene.Creature("Blue", AIScene.At(5, 0), blueID, AIScene.Data<MovementDataGround>(), nip, health: 100);
        });

        bool swung = false;
        // Stops at the first frame blue's health changes, or after 900 frames; swung records
        // whether red was mid-melee on any of those frames.
        for (int i = 0; i < 900 && blue.GetCurrentHealth() == 100; i++)
        {
            Game.Run(1);
            swung |= red.IsPerformingMeleeAction();
        }
        Assert.True(swung, AIScene.Describe(red, blue));
        // Exactly one 10-point hit landed before the loop stopped.
        Assert.True(90 == blue.GetCurrentHealth(), AIScene.Describe(red, blue));
        // Red began 5 m away, so it must have closed in to strike.
        Assert.True(Vector3.Distance(red.transform.position, blue.transform.position) < 3.5f);
        // Waits up to 300 frames for blue's brain to enter combat.
        Game.RunUntil(() => AIScene.Mind(blue) == "MentalStateCombat", 300);
        Assert.Same(red, blue.GetBrain().GetEnemyBody());
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void DamageVolumeHurtsByTypeMultiplierAndSparesTheFireProof()
    {
        // The four stand at x = -4.5, -1.5, 1.5 and 4.5, all inside the fire box, which is 12 wide
        // and spans -6 to 6 around the centre.
        BodyComponentNPC plain = null, fireProof = null, halfFire = null, immortal = null;
        GameObject fire = null;
        AIScene.Boot(() =>
        {
            GroupIDCreature id = AIScene.Group("Grey");
            fire = new GameObject("Fire");
            // Built inactive so the volume only starts hurting when the test switches it on after
            // boot, with every creature already inside.
            fire.SetActive(false);
            fire.transform.position = AIScene.At(0, 0) + new Vector3(0f, 1f, 0f);
            BoxCollider box = fire.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(12f, 2f, 2f);
            DamageVolume volume = fire.AddComponent<DamageVolume>();
            volume.localDamageType = DamageType.Fire;
            // DamageAmount is a private serialized field, so it is set by name.
            GameScenes.SetField(volume, "DamageAmount", 7);
            plain = AIScene.Creature("Plain", AIScene.At(-4.5f, 0), id, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), health: 100);
            fireProof = AIScene.Creature("FireProof", AIScene.At(-1.5f, 0), id, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), health: 100,
                specials: new SpecialData[] { AIScene.Data<SpecialDataFireProof>() });
            halfFire = AIScene.Creature("HalfFire", AIScene.At(1.5f, 0), id, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), health: 100,
                configure: b => GameScenes.SetField(b, "m_damageMultipliers", new List<DamageMultiplier> { new DamageMultiplier { m_damageType = DamageType.Fire, m_multiplier = 0.5f } }));
            immortal = AIScene.Creature("Immortal", AIScene.At(4.5f, 0), id, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), health: 100,
                configure: b => b.m_immortal = true);
        });

        // The creatures stand where the fire springs up.
        fire.SetActive(true);
        Game.RunUntil(() => plain.GetCurrentHealth() < 100, 10);
        // One tick: plain takes the full 7 (100 - 7 = 93).
        Assert.Equal(93, plain.GetCurrentHealth());
        // HalfFire's 0.5 fire multiplier halves the 7, so it loses 4 (100 - 4 = 96). The
        // fire-proof special and the immortal flag each leave their body untouched.
        Assert.Equal(96, halfFire.GetCurrentHealth());
        Assert.Equal(100, fireProof.GetCurrentHealth());
        Assert.Equal(100, immortal.GetCurrentHealth());
        // Then every quarter second while inside: 7 (plain) and RoundToInt(3.5) = 4 (half).
        Game.Run(15);
        // One more tick within 15 frames: 93 - 7 = 86 and 96 - 4 = 92.
        Assert.Equal(86, plain.GetCurrentHealth());
        Assert.Equal(92, halfFire.GetCurrentHealth());
        Assert.Equal(100, fireProof.GetCurrentHealth());
        Assert.Empty(Game.Exceptions());
    }

    /// <summary>
    /// A 2 m trigger cube on the ZapWall layer, raised 1 m so it sits on the floor, dealing 10
    /// electric damage.
    /// </summary>
    static ZapWall Zapper(string name, Vector3 centre)
    {
        GameObject go = GameScenes.Placeholder(new GameObject(name));
        go.layer = LayerMask.NameToLayer("ZapWall");
        go.transform.position = centre + new Vector3(0f, 1f, 0f);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(2f, 2f, 2f);
        ZapWall wall = go.AddComponent<ZapWall>();
        wall.localDamageType = DamageType.Electric;
        GameScenes.SetField(wall, "DamageAmount", 10);
        return wall;
    }

    [Fact]
    public void FieldDisruptorSwitchesOffTheZapWallsInItsRadiusOnly()
    {
        BodyComponentNPC disruptor = null, plain = null;
        AIScene.Boot(() =>
        {
            // The walls stand 16 m apart, so the disruptor's 10 m reach covers the near wall but
            // not the far one.
            Zapper("NearZapWall", AIScene.At(-6, 0));
            Zapper("FarZapWall", AIScene.At(10, 0));
            SpecialDataFieldDisruptor field = AIScene.Data<SpecialDataFieldDisruptor>();
            field.m_lightingRodLinePrefab = GameScenes.Prefab<LineRenderer>("LightningRod");
            GroupIDCreature id = AIScene.Group("Grey");
            disruptor = AIScene.Creature("Disruptor", AIScene.At(-6, 3), id, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), health: 100,
                specials: new SpecialData[] { field });
            plain = AIScene.Creature("Plain", AIScene.At(10, 3), id, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), health: 100);
        });

        // Both step into a zap wall: only the one out of the disruptor's 10 m is hurt.
        disruptor.transform.position = AIScene.At(-6, 0);
        plain.transform.position = AIScene.At(10, 0);
        Game.RunUntil(() => plain.GetCurrentHealth() < 100, 10);
        // The first zap costs plain exactly 10.
        Assert.Equal(90, plain.GetCurrentHealth());
        Game.Run(20);
        Assert.Equal(100, disruptor.GetCurrentHealth());
        // The far wall keeps zapping plain while the disruptor stays unhurt.
        Assert.True(plain.GetCurrentHealth() < 90);
        Assert.Empty(Game.Exceptions());
    }

    /// <summary>A creature holding the field disruptor both as its own and as an acquired special lets go of the wall twice on leaving.</summary>
    [Fact]
    public void ZapWallStaysOffWhileAnyDisruptorIsStillInRange()
    {
        // The same field asset goes both in the behaviour's special list and in the body's
        // intrinsic list, so Twice holds the disruptor twice.
        ZapWall wall = null;
        BodyComponentNPC twice = null;
        AIScene.Boot(() =>
        {
            wall = Zapper("ZapWall", AIScene.At(-6, 0));
            SpecialDataFieldDisruptor field = AIScene.Data<SpecialDataFieldDisruptor>();
            field.m_lightingRodLinePrefab = GameScenes.Prefab<LineRenderer>("LightningRod");
            GroupIDCreature id = AIScene.Group("Grey");
            twice = AIScene.Creature("Twice", AIScene.At(-6, 3), id, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), health: 100,
                specials: new SpecialData[] { field }, configure: b => GameScenes.SetField(b, "m_intrinsicSpecialData", new List<SpecialData> { field }));
            AIScene.Creature("Disruptor", AIScene.At(-6, -3), id, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), health: 100,
                specials: new SpecialData[] { field });
        });
        // Both disruptors start within 3 m of the wall, so it is already off right after boot.
        Assert.False(wall.m_volumeActive);

        // One walks out of the 10 m; the other still stands by the wall past the 2-2.5 s cooldown.
        twice.transform.position = AIScene.At(10, 3);
        Game.Run(200);
        // The second disruptor still stands beside the wall, so both the volume and its renderer
        // stay off after Twice's double release.
        Assert.False(wall.m_volumeActive);
        Assert.False(wall.renderer.enabled);
        Assert.Empty(Game.Exceptions());
    }

    /// <summary>A creature body placed with only a collider gets a tiny character controller in its place.</summary>
    [Fact]
    public void CreatureWithoutCharacterControllerAwakesWithATinyOneWhereItsColliderWas()
    {
        // No CharacterController is added here; the box collider stands in for one.
        BodyComponentNPC body = null;
        AIScene.Boot(() =>
        {
            GameObject go = GameScenes.Placeholder(new GameObject("Boxed"));
            go.SetActive(false);
            go.transform.position = AIScene.At(0, 0);
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, 0.75f, 0f);
            box.size = new Vector3(0.8f, 1.5f, 0.8f);
            BehaviorComCreature behavior = go.AddComponent<BehaviorComCreature>();
            behavior.m_selfIDCreature = AIScene.Group("Grey");
            behavior.m_movementData = AIScene.Data<MovementDataGround>();
            behavior.m_actionData = AIScene.Data<ActionDataMelee>();
            body = go.AddComponent<BodyComponentNPC>();
            GameScenes.FillArt(body);
            GameScenes.FillArt(go.AddComponent<BrainComponentAI>());
            go.SetActive(true);
        });

        CharacterController controller = body.GetComponent<CharacterController>();
        Assert.NotNull(controller);
        // The replacement has a 0.05 radius but keeps the box's centre.
        Assert.Equal(0.05f, controller.radius);
        Assert.Equal(new Vector3(0f, 0.75f, 0f), controller.center);
        // The box collider is removed once the controller replaces it.
        Assert.Null(body.GetComponent<BoxCollider>());
        Assert.Empty(Game.Exceptions());
    }
}
