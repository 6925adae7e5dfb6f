/*
 * Each test boots a scene through AIScene.Boot, builds creatures from action and special data
 * inside the boot callback, then steps frames with Game.Run or Game.RunUntil and asserts on
 * health, shielding, distances and mind state. Bodies are declared as null locals before Boot and
 * assigned in its callback, so assertions can only read them once Boot has returned. Timings are
 * given in frames; the railgun check treats 60 frames as one second. A test ends by checking that
 * the run logged no exceptions.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The ranged abilities a creature in combat runs through BodyStateRangedAction (fire spurt,
/// railgun, repulsor, tractor beam, mind swap, shield ally), the specials (glow, group think,
/// parasite with its spore projectile, teleport other).
/// </summary>
public class RangedAbilityTests
{
    /// <summary>
    /// Builds a 100-health ground creature whose only attack is a melee hit of 1, so any blow it
    /// lands costs just one point; specials and configure pass straight through to
    /// AIScene.Creature.
    /// </summary>
    static BodyComponentNPC Plain(string name, Vector3 position, GroupIDCreature id, SpecialData[] specials = null, System.Action<BodyComponentNPC> configure = null)
    {
        ActionDataMelee nip = AIScene.Data<ActionDataMelee>();
        nip.m_MeleeDamageAmount = 1;
        return AIScene.Creature(name, position, id, AIScene.Data<MovementDataGround>(), nip, health: 100, specials: specials, configure: configure);
    }

    static void NoExceptions()
    {
        // The message joins every logged exception, so a failure shows what was thrown.
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Exceptions()));
    }

    /// <summary>
    /// Full 3D distance between the two transforms, height included.
    /// </summary>
    static float Apart(BodyComponentNPC a, BodyComponentNPC b)
    {
        return Vector3.Distance(a.transform.position, b.transform.position);
    }

    [Fact]
    public void FireSpurtBurnsEveryoneInReachByItsRateOncePerIntervalAndSparesTheFireProof()
    {
        BodyComponentNPC burner = null, victim = null, near = null, proof = null, far = null;
        AIScene.Boot(() =>
        {
            GroupIDCreature redID = AIScene.Group("Red"), blueID = AIScene.Group("Blue"), greyID = AIScene.Group("Grey");
            ActionDataFireSpurt fire = AIScene.Data<ActionDataFireSpurt>();
            fire.m_DamagePerSecond = 12f;
            fire.m_DurationPerSpurt = 1f;
            // Both ends of the range are 5 s, so the wait between spurts is fixed.
            fire.m_actionInterval = new RangedFloat(5f, 5f);
            // Only Blue is an enemy; the grey bodies are never targeted, so any damage they take
            // comes from the spurt's area.
            burner = AIScene.Creature("Burner", AIScene.At(0, 0), redID, AIScene.Data<MovementDataGround>(), fire, enemies: new GroupID[] { blueID }, health: 100);
            victim = Plain("Victim", AIScene.At(0, 6), blueID);
            near = Plain("Near", AIScene.At(-5, 0), greyID);
            // Proof stands as far away as Near (5 m), so only the fire-proof special can account
            // for the difference in their health.
            proof = Plain("Proof", AIScene.At(5, 0), greyID, new SpecialData[] { AIScene.Data<SpecialDataFireProof>() });
            // At 18 m Far is outside the reach and must stay at 100.
            far = Plain("Far", AIScene.At(18, 0), greyID);
        });

        // One spurt: 12 per second for 1 s, to every body within its 15 m reach, not only the victim.
        Game.RunUntil(() => victim.GetCurrentHealth() < 100, 120);
        Game.RunUntil(() => !burner.IsPerformingRangedAction(), 120);
        Assert.True(88 == victim.GetCurrentHealth(), AIScene.Describe(burner, victim));
        Assert.Equal(88, near.GetCurrentHealth());
        Assert.Equal(100, proof.GetCurrentHealth());
        Assert.Equal(100, far.GetCurrentHealth());
        // The next spurt waits the 5 s action interval, then burns as much again.
        Game.Run(240);
        Assert.Equal(88, near.GetCurrentHealth());
        Game.RunUntil(() => near.GetCurrentHealth() < 88, 120);
        Game.RunUntil(() => !burner.IsPerformingRangedAction(), 120);
        // The second spurt costs another 12: 88 minus 12 is 76.
        Assert.Equal(76, near.GetCurrentHealth());
        Assert.Equal(100, proof.GetCurrentHealth());
        NoExceptions();
    }

    [Fact]
    public void RailgunShootsAfterLockingOnWhileRepulsorPushesAndTractorBeamPullsWithoutHarm()
    {
        BodyComponentNPC gunner = null, shot = null, pusher = null, pushed = null, puller = null, pulled = null;
        AIScene.Boot(() =>
        {
            // Each attacker gets its own pair of groups, 14 m apart along x, so every ability hits
            // only its own victim.
            GroupIDCreature b1 = AIScene.Group("Blue1"), b2 = AIScene.Group("Blue2"), b3 = AIScene.Group("Blue3");
            ActionDataRailgun gun = AIScene.Data<ActionDataRailgun>();
            gun.m_laserSightBeam = GameScenes.Line("LaserSight");
            gun.m_firingBeam = GameScenes.Line("FiringBeam");
            gun.m_ballisticDamage = 30;
            gun.m_seekDuration = 0.5f;
            gun.m_lockonDuration = 0.5f;
            gunner = AIScene.Creature("Gunner", AIScene.At(-14, 0), AIScene.Group("Red1"), AIScene.Data<MovementDataGround>(), gun, enemies: new GroupID[] { b1 }, health: 100);
            shot = Plain("Shot", AIScene.At(-14, 8), b1);
            ActionDataRepulsor repulsor = AIScene.Data<ActionDataRepulsor>();
            repulsor.m_repulsorIdleEffect = EngineHost.MakeAsset(GameScenes.Placeholder(new GameObject("RepulsorIdle")));
            repulsor.m_pointBlankImpulseStrength = 20f;
            pusher = AIScene.Creature("Pusher", AIScene.At(0, 0), AIScene.Group("Red2"), AIScene.Data<MovementDataGround>(), repulsor, enemies: new GroupID[] { b2 }, health: 100);
            pushed = Plain("Pushed", AIScene.At(0, 5), b2);
            ActionDataTractorBeam tractor = AIScene.Data<ActionDataTractorBeam>();
            tractor.m_tractorBeamLine = GameScenes.Line("TractorBeam");
            puller = AIScene.Creature("Puller", AIScene.At(14, 0), AIScene.Group("Red3"), AIScene.Data<MovementDataGround>(), tractor, enemies: new GroupID[] { b3 }, health: 100);
            pulled = Plain("Pulled", AIScene.At(14, 9), b3);
        }, frames: 1);

        // aimed stays at -1 until the first frame on which the gunner is performing its ranged
        // action.
        int frame = 0, aimed = -1;
        // Baseline distances are taken one frame after boot, before the repulsor or the beam has
        // acted.
        float pushedFrom = Apart(pusher, pushed), pulledFrom = Apart(puller, pulled);
        // The loop stops on the frame the shot's health first drops, or after 300 frames.
        for (; frame < 300 && shot.GetCurrentHealth() == 100; frame++)
        {
            Game.Run(1);
            if (aimed < 0 && gunner.IsPerformingRangedAction())
            {
                aimed = frame;
            }
        }
        // The railgun seeks 0.5 s and locks on 0.5 s before its one shot of 30.
        Assert.True(70 == shot.GetCurrentHealth(), AIScene.Describe(gunner, shot));
        // Seek plus lock-on is 0.5 s plus 0.5 s, that is 60 frames; the upper bound allows up to
        // two frames of slack.
        Assert.InRange(frame - aimed, 60, 62);
        // The railgun hit also knocks its target back: 20 frames later it must be more than 2 m
        // farther away.
        float shotFrom = Apart(gunner, shot);
        Game.Run(20);
        Assert.True(Apart(gunner, shot) > shotFrom + 2f, "knocked back");
        // The repulsor blast deals no damage but throws its victim away; the beam drags its victim
        // in to the puller (its effective radius from the beam's source), harmlessly.
        Assert.True(Apart(pusher, pushed) > pushedFrom + 3f, AIScene.Describe(pusher, pushed));
        // Pulled starts 9 m away and must end more than 5 m closer.
        Assert.True(Apart(puller, pulled) < pulledFrom - 5f, AIScene.Describe(puller, pulled));
        Assert.Equal(100, pushed.GetCurrentHealth());
        Assert.Equal(100, pulled.GetCurrentHealth());
        NoExceptions();
    }

    [Fact]
    public void RepulsorWithoutAnIdleEffectBlastsAndCoolsDownCleanly()
    {
        BodyComponentNPC pusher = null, pushed = null;
        AIScene.Boot(() =>
        {
            GroupIDCreature blueID = AIScene.Group("Blue");
            ActionDataRepulsor repulsor = AIScene.Data<ActionDataRepulsor>();
            // m_repulsorIdleEffect is deliberately left unset here.
            repulsor.m_pointBlankImpulseStrength = 20f;
            repulsor.m_actionCooldownTime = 1f;
            pusher = AIScene.Creature("Pusher", AIScene.At(0, 0), AIScene.Group("Red"), AIScene.Data<MovementDataGround>(), repulsor, enemies: new GroupID[] { blueID }, health: 100);
            pushed = Plain("Pushed", AIScene.At(0, 5), blueID);
        }, frames: 1);

        // The idle effect is optional art: its absence neither stops the blast nor the cooldown's end.
        float pushedFrom = Apart(pusher, pushed);
        Game.RunUntil(() => Apart(pusher, pushed) > pushedFrom + 3f, 300);
        // 120 frames, about 2 s, outlasts the 1 s cooldown, so the run covers its end as well.
        Game.Run(120);
        Assert.Equal(100, pushed.GetCurrentHealth());
        NoExceptions();
    }

    [Fact]
    public void MindSwapTakesOverTheVictimsBodyOrHurtsOneThatCannotBeSwapped()
    {
        BodyComponentNPC swapper = null, victim = null, stubborn = null, swapper2 = null;
        GroupIDCreature redID = null, blueID = null;
        ActionDataMindSwap swap = null;
        AIScene.Boot(() =>
        {
            redID = AIScene.Group("Red"); blueID = AIScene.Group("Blue");
            GroupIDCreature greenID = AIScene.Group("Green");
            swap = AIScene.Data<ActionDataMindSwap>();
            swap.m_swapBeam = GameScenes.Line("SwapBeam");
            // The beam, stasis particles and overlay art must be present for the swap to play out.
            swap.m_swapStasisFX = GameScenes.Prefab<ParticleSystem>("SwapStasis");
            swap.m_victimOverlayFX = EngineHost.MakeAsset(GameScenes.Placeholder(new GameObject("SwapOverlay")));
            GameScenes.FillArt(swap.m_victimOverlayFX.AddComponent<FXOverlay>());
            swap.m_swapLockDuration = 1f;
            swap.m_mindSwapDamage = 40;
            swapper = AIScene.Creature("Swapper", AIScene.At(-8, 0), redID, AIScene.Data<MovementDataGround>(), swap, enemies: new GroupID[] { blueID }, health: 100);
            victim = Plain("Victim", AIScene.At(-8, 2.5f), blueID);
            // Swapper2 shares the same swap data object, but its only enemy is Green, so it can
            // target just Stubborn.
            swapper2 = AIScene.Creature("Swapper2", AIScene.At(8, 0), AIScene.Group("Red2"), AIScene.Data<MovementDataGround>(), swap, enemies: new GroupID[] { greenID }, health: 100);
            // configure sets Stubborn's m_canHaveMindSwapped field to false, which makes it the
            // body that cannot be swapped.
            stubborn = Plain("Stubborn", AIScene.At(8, 2.5f), greenID, configure: b => GameScenes.SetField(b, "m_canHaveMindSwapped", false));
        });

        // Waits for both outcomes: the swapper is no longer alive and well once its mind has
        // moved, and Stubborn has taken damage.
        Game.RunUntil(() => !swapper.IsAliveAndWell() && stubborn.GetCurrentHealth() < 100, 300);
        // The swapper's mind (its group's enemies, its action) now drives the victim's body.
        BehaviorComCreature taken = victim.GetBehaviorCapabilities(false) as BehaviorComCreature;
        Assert.True(victim.IsAliveAndWell(), AIScene.Describe(swapper, victim));
        // Assert.Same demands the very same data instance, proving the victim now runs the
        // swapper's action.
        Assert.Same(swap, taken.m_actionData);
        // Blue is the victim's own group; it appears here only because the body now carries the
        // swapper's enemy list.
        Assert.Contains(blueID, taken.m_enemyIDList);
        // One that cannot be swapped takes the swap's damage instead, and its attacker lives.
        Assert.Equal(60, stubborn.GetCurrentHealth());
        Assert.True(swapper2.IsAliveAndWell());
        NoExceptions();
    }

    [Fact]
    public void ShieldAllyFillsItsAllysShieldWhichAbsorbsWholeHitsButNotScriptedDamage()
    {
        BodyComponentNPC shielder = null, ally = null;
        AIScene.Boot(() =>
        {
            GroupIDCreature blueID = AIScene.Group("Blue");
            ActionDataShieldAlly shield = AIScene.Data<ActionDataShieldAlly>();
            shield.m_shieldBeam = GameScenes.Line("ShieldBeam");
            shield.m_shieldRegenPerSecond = 30f;
            // The shielder has allies but no enemies, so its one job is beaming Ally.
            shielder = AIScene.Creature("Shielder", AIScene.At(0, 0), AIScene.Group("Green"), AIScene.Data<MovementDataGround>(), shield, allies: new GroupID[] { blueID }, health: 100);
            ally = Plain("Ally", AIScene.At(0, 4), blueID);
        });

        // Following its ally, the shielder beams it up to one shielder's capacity (20).
        Game.RunUntil(() => ally.GetCurrentShielding() >= 20f, 600);
        // The shield stops at exactly 20 even though regeneration keeps running.
        Assert.Equal(20f, ally.GetCurrentShielding());
        // A hit is taken by the shield, even one larger than what is left of it.
        ally.TakeDamage(15, null, DamageType.Melee);
        // The shield absorbs the whole 15: 20 minus 15 leaves 5.
        Assert.Equal(5f, ally.GetCurrentShielding());
        ally.TakeDamage(30, null, DamageType.Melee);
        // The 30 hit is larger than the 5 that remains, yet the shield empties to 0 and health
        // stays at 100.
        Assert.Equal(0f, ally.GetCurrentShielding());
        Assert.Equal(100, ally.GetCurrentHealth());
        // The beam tops it up again; scripted damage goes past the shield.
        Game.Run(10);
        Assert.True(ally.GetCurrentShielding() > 0f);
        // The shield is above 0 here, yet health falls by the full 7 to 93.
        ally.TakeDamage(7, null, DamageType.Scripted);
        Assert.Equal(93, ally.GetCurrentHealth());
        NoExceptions();
    }

    [Fact]
    public void KillingAParasiteCarrierInfectsTheKillerWhoseDeathFreesAParasiteWhileGlowLightsItsBearerWhileAlive()
    {
        BodyComponentNPC carrier = null, killer = null, glower = null;
        AIScene.Boot(() =>
        {
            GroupIDCreature carrierID = AIScene.Group("Carrier");
            SpecialDataParasite parasite = AIScene.Data<SpecialDataParasite>();
            parasite.m_sporeFX = EngineHost.MakeAsset(new GameObject("SporeFX"));
            GameScenes.FillArt(parasite.m_carrierOverlayPrefab.AddComponent<FXOverlay>());
            carrier = Plain("Carrier", AIScene.At(0, 3), carrierID, new SpecialData[] { parasite });
            // The killer's only enemy is the carrier group; its configure step gives it a
            // ParasitePoint child as the parasite attachment socket.
            killer = AIScene.Creature("Killer", AIScene.At(0, 0), AIScene.Group("Red"), AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), enemies: new GroupID[] { carrierID }, health: 100,
                configure: b => b.m_bodySockets.m_parasiteAttachmentPoint = GameScenes.Child(b.gameObject, "ParasitePoint").transform);
            // Glow needs m_meshRenderer, so configure fills it from the body's own MeshRenderer.
            glower = Plain("Glower", AIScene.At(-10, 0), AIScene.Group("Grey"), new SpecialData[] { AIScene.Data<SpecialDataGlow>() },
                b => b.m_meshRenderer = b.GetComponent<MeshRenderer>());
        });

        Light light = glower.GetComponentInChildren<Light>();
        // The glow adds a child light with range 5 and intensity 2 and sets the material's
        // emissive brightness to 0.4.
        Assert.True(light != null && light.enabled && light.range == 5f && light.intensity == 2f);
        Assert.Equal(0.4f, glower.m_meshRenderer.material.GetFloat("_EmissiveBrightness"));

        // Any hit with a known attacker kills a carrier outright; its spore flies to the killer.
        Game.RunUntil(() => !carrier.IsAliveAndWell(), 600);
        // The killer's health is still full just after the kill, because infection comes from the
        // spore in flight and not from the kill itself.
        Assert.Equal(100, killer.GetCurrentHealth());
        Game.RunUntil(() => killer.GetCurrentHealth() < 100, 300);
        // Infected, it loses ceil(8% of 100) each second.
        Assert.True(92 == killer.GetCurrentHealth(), AIScene.Describe(killer));
        Game.Run(61);
        // 61 frames brings one more tick of 8: 92 minus 8 is 84.
        Assert.Equal(84, killer.GetCurrentHealth());

        // Scripted damage of 100 kills the glower; two frames later its light must be off.
        glower.TakeDamage(100, null, DamageType.Scripted);
        Game.Run(2);
        Assert.False(light.enabled);

        // Dying infected, the killer frees a parasite, paid for from the life reserve and kept by a save.
        Game.Managers.m_LifePoolManager.AddCollectiveLifeReserve(25);
        int reserve = Game.Managers.m_LifePoolManager.GetCollectiveLifeReserve();
        killer.TakeDamage(1000, null, DamageType.Scripted);
        Game.Run(2);
        Assert.NotNull(GameObject.Find("Parasite(Clone)"));
        // Spawning the parasite costs exactly 25 from the reserve.
        Assert.Equal(reserve - 25, Game.Managers.m_LifePoolManager.GetCollectiveLifeReserve());
        SequenceTests.Save();
        SequenceTests.Reload(AIScene.kScene);
        // After the save and reload the parasite is found again by its clone name; it must still
        // have both movement and action data.
        BehaviorComCreature freed = GameObject.Find("Parasite(Clone)").GetComponent<BehaviorComCreature>();
        Assert.True(freed.m_movementData != null && freed.m_actionData != null);
        NoExceptions();
    }

    [Fact]
    public void GroupThinkOwnerLeadsItsGroupInRangeAndTeleportPadSendsABodyToItsSisterPad()
    {
        BodyComponentNPC owner = null, member = null, outsider = null, red = null, padA = null, padB = null, rider = null;
        AIScene.Boot(() =>
        {
            GroupIDCreature blueID = AIScene.Group("Blue"), redID = AIScene.Group("Red"), padID = AIScene.Group("Pad");
            // Only the owner has an enemy (Red) and the group think special; Member, 6 m from it,
            // has no enemies of its own.
            owner = AIScene.Creature("Owner", AIScene.At(12, -6), blueID, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), enemies: new GroupID[] { redID }, health: 100,
                specials: new SpecialData[] { AIScene.Data<SpecialDataGroupThink>() });
            member = Plain("Member", AIScene.At(12, 0), blueID);
            red = Plain("Red", AIScene.At(12, 6), redID);
            // Outsider shares the owner's group but stands about 30 m away along x, out of range.
            outsider = Plain("Outsider", AIScene.At(-18, 10), blueID);
            TeleportPads(padID, out padA, out padB, out rider);
        });

        // In the owner's range the member thinks the owner's thoughts: Red is its enemy too.
        Game.RunUntil(() => AIScene.Mind(member) == "MentalStateCombat", 300);
        Assert.True(member.IsBeingControlledByGroupThink());
        // Member's enemy can only have come from the owner's thinking, since Plain gives it no
        // enemies.
        Assert.Same(red, member.GetBrain().GetEnemyBody());
        Assert.False(outsider.IsBeingControlledByGroupThink());
        Assert.Null(outsider.GetBrain().GetEnemyBody());

        // The rider stands on pad A: ramped up, it arrives on pad B.
        Vector3 padBSpot = padB.m_bodySockets.m_teleportSocket.position;
        // Only the horizontal distance is compared, within 1.5 m, the teleport cylinder's radius.
        Game.RunUntil(() => Vector3.Distance(new Vector3(rider.transform.position.x, 0f, rider.transform.position.z), new Vector3(padBSpot.x, 0f, padBSpot.z)) < 1.5f, 400);
        NoExceptions();
    }

    /// <summary>Two teleport pads of the group, each sending from a socket 2 m ahead, and a rider standing on pad A.</summary>
    static void TeleportPads(GroupIDCreature padID, out BodyComponentNPC padA, out BodyComponentNPC padB, out BodyComponentNPC rider)
    {
        // Both pads share this one data object and one group, which lets each find the other as
        // its sister.
        SpecialDataTeleportOther teleport = AIScene.Data<SpecialDataTeleportOther>();
        teleport.m_cylinderRadius = 1.5f;
        System.Action<BodyComponentNPC> pad = b =>
        {
            // Pads never move, so their sockets stay fixed.
            b.m_alwaysImmobile = true;
            b.m_bodySockets.m_teleportSocket = GameScenes.Child(b.gameObject, "TeleportPad").transform;
            // The socket sits 2 m along the pad's local z axis.
            b.m_bodySockets.m_teleportSocket.localPosition = new Vector3(0f, 0f, 2f);
        };
        padA = Plain("PadA", AIScene.At(-10, -8), padID, new SpecialData[] { teleport }, pad);
        padB = Plain("PadB", AIScene.At(-10, 4), padID, new SpecialData[] { teleport }, pad);
        // The rider is placed 2 m along z from pad A, the socket's offset, so it begins on pad A's
        // sending spot.
        rider = Plain("Rider", AIScene.At(-10, -6), AIScene.Group("Grey"));
    }

    [Fact]
    public void ABodyInFlightStillArrivesWhenItsSendingPadDies()
    {
        BodyComponentNPC padA = null, padB = null, rider = null;
        AIScene.Boot(() =>
        {
            TeleportPads(AIScene.Group("Pad"), out padA, out padB, out rider);
        });

        // Ramped up, the rider is in flight (its controller off) when pad A is killed.
        Game.RunUntil(() => !rider.GetCharController().enabled, 400);
        // Pad A dies mid-flight; within 5 frames the rider must still land on pad B and have its
        // controller enabled again.
        padA.TakeDamage(1000, null, DamageType.Scripted);
        Game.Run(5);
        Vector3 padBSpot = padB.m_bodySockets.m_teleportSocket.position;
        Assert.True(Vector3.Distance(new Vector3(rider.transform.position.x, 0f, rider.transform.position.z), new Vector3(padBSpot.x, 0f, padBSpot.z)) < 1.5f);
        Assert.True(rider.GetCharController().enabled);
        NoExceptions();
    }
}
