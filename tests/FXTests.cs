/*
 * Tests of spawned effects, distance culling of lights, blood decals and collapsing blood shells,
 * lamp behaviours, fog and LOD zones, and creature dormancy. Each test boots the overworld through
 * Game.Boot, builds its objects in the content callback, and reads the captured locals only after
 * Boot returns. It then steps frames with Game.Run or Game.RunUntil and checks the resulting
 * state. Private manager and material state is read by reflection through GameScenes.GetField.
 * Every test ends by asserting that no script exceptions were logged.
 */
using UnityEngine;
using Xunit;

/// <summary>Visual FX and render optimisation.</summary>
public class FXTests
{
    /// <summary>
    /// The getter is evaluated on each use, so it always returns the manager of the game booted
    /// most recently.
    /// </summary>
    static FXManager FX
    {
        get { return Game.Managers.m_FXManager; }
    }

    /// <summary>
    /// The private m_ActiveFX table is read by reflection and cast to the non-generic IDictionary,
    /// so the test needs neither its key nor its value types to check whether an effect has been
    /// released.
    /// </summary>
    static System.Collections.IDictionary ActiveFX
    {
        get { return (System.Collections.IDictionary)GameScenes.GetField(FX, "m_ActiveFX"); }
    }

    [Fact]
    public void PlayEffectSpawnsOnTheTargetAndTakesItBackWhenItEnds()
    {
        BodyComponentNPC bug = null;
        GameObject burst = null, glow = null, flash = null;
        Game.Boot("2-OverWorld", frames: 20, content: () =>
        {
            CreatureScene.Floor();
            bug = CreatureScene.Creature("Bug", new Vector3(5f, 0f, 5f));
            burst = EngineHost.MakeAsset(new GameObject("Burst"));
            ParticleSystem particles = burst.AddComponent<ParticleSystem>();
            // Non-looping, with a 0.3 duration and 0.2 particle lifetime, the burst ends on its
            // own; the two 20-frame runs below are meant to straddle that end.
            particles.loop = false;
            particles.startLifetime = 0.2f;
            particles.duration = 0.3f;
            // Placeholder gives Glow a mesh and renderer but no particle system or FX script, so
            // it is the mesh case expected to loop until stopped.
            glow = EngineHost.MakeAsset(GameScenes.Placeholder(new GameObject("Glow")));
            flash = EngineHost.MakeAsset(new GameObject("Flash"));
            LightAnimationFX light = flash.AddComponent<LightAnimationFX>();
            // The FX script needs a light to animate; PlayEffect is expected to set Playing on the
            // spawned copy.
            light.AnimatedLight = flash.AddComponent<Light>();
        });

        // A one-shot effect sits at the body's centre and is taken back once its particles have run.
        GameObject spawned = FXManager.PlayEffect(bug.gameObject, burst);
        // PlayEffect returns a new instance, never the prefab passed in, and parents it to the
        // body centre.
        Assert.NotSame(burst, spawned);
        Assert.Same(bug.m_BodyCenter, spawned.transform.parent);
        Assert.Equal(bug.m_BodyCenter.position, spawned.transform.position);
        Game.Run(20);
        // Assert.True with != is used rather than Assert.NotNull because Unity's overloaded
        // operator treats a destroyed object as null, while NotNull would only see the live
        // reference.
        Assert.True(spawned != null);
        Game.Run(20);
        Assert.True(spawned == null);
        // The stale reference of the destroyed burst still works as a key, proving the manager
        // removed its entry.
        Assert.False(ActiveFX.Contains(spawned));

        // A mesh effect loops until stopped; an FX script is stopped, not destroyed.
        GameObject looping = FXManager.PlayEffect(bug.gameObject, glow);
        GameObject scripted = FXManager.PlayEffect(bug.gameObject, flash);
        Assert.True(scripted.GetComponent<LightAnimationFX>().Playing);
        // 120 frames is far past the burst's end, showing that the mesh effect is not timed out.
        Game.Run(120);
        Assert.True(looping != null);
        FXManager.StopEffect(looping);
        FXManager.StopEffect(scripted);
        // One frame lets both stop requests take effect before the checks.
        Game.Run(1);
        Assert.True(looping == null);
        Assert.True(scripted != null);
        // Zero means the burst, the glow and the flash entries are all gone from the table.
        Assert.Equal(0, ActiveFX.Count);
        // A null prefab yields null rather than an exception, which the next line also confirms.
        Assert.Null(FXManager.PlayEffect(bug.gameObject, null));
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void ALoopingSoundEffectKeepsPlayingPastItsClip()
    {
        BodyComponentNPC bug = null;
        GameObject hum = null;
        Game.Boot("2-OverWorld", frames: 20, content: () =>
        {
            CreatureScene.Floor();
            bug = CreatureScene.Creature("Bug", new Vector3(5f, 0f, 5f));
            hum = EngineHost.MakeAsset(new GameObject("Hum"));
            AudioSource source = hum.AddComponent<AudioSource>();
            // The clip lasts 0.2 s and the 60 frames run past it, so isPlaying is true only if
            // looping is honoured rather than the effect being stopped at the clip's end.
            source.clip = new AudioClip { name = "Hum", length = 0.2f };
            source.loop = true;
        });

        GameObject spawned = FXManager.PlayEffect(bug.gameObject, hum);
        Game.Run(60);
        Assert.True(spawned.GetComponent<AudioSource>().isPlaying);
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void FarLightsAreTurnedOffAndNearOnesOnAsTheCameraMoves()
    {
        Light near = null, far = null, sun = null;
        Game.Boot("2-OverWorld", frames: 5, content: () =>
        {
            // With the player near the origin, Near is 20 units away and Far 1000; the directional
            // Sun is placed even farther, at 5000, to show that distance culling leaves it on.
            near = Lamp("Near", new Vector3(0f, 0f, 20f), LightType.Point);
            far = Lamp("Far", new Vector3(0f, 0f, 1000f), LightType.Point);
            sun = Lamp("Sun", new Vector3(0f, 0f, 5000f), LightType.Directional);
        });
        Game.Run(5);
        Assert.True(near.gameObject.activeSelf);
        Assert.False(far.gameObject.activeSelf);
        Assert.True(sun.gameObject.activeSelf);

        // At z 990 Far is 10 units away and Near 970, so the culling states must swap within three
        // frames.
        WorldManager.s_PlayerObject.transform.position = new Vector3(0f, 0f, 990f);
        Game.Run(3);
        Assert.False(near.gameObject.activeSelf);
        Assert.True(far.gameObject.activeSelf);
        Assert.Empty(Game.Exceptions());
    }

    /// <summary>
    /// Lamps are created inside the content callbacks, so they exist in the scene before the boot
    /// frames run.
    /// </summary>
    static Light Lamp(string name, Vector3 at, LightType type)
    {
        Light light = new GameObject(name).AddComponent<Light>();
        light.transform.position = at;
        light.type = type;
        return light;
    }

    [Fact]
    public void ADyingCreatureIsBrokenApartIntoItsGhostAndItsBloodShellCollapsesToItsCentre()
    {
        BodyComponentNPC bug = null;
        Game.Boot("2-OverWorld", frames: 20, content: () =>
        {
            CreatureScene.Floor();
            bug = CreatureScene.Creature("Bug", new Vector3(5f, 0f, 5f));
            // The BloodCenter marker, 0.4 above the body, is what makes the collapse script report
            // UsingPlacedCenter.
            GameScenes.Child(bug.gameObject, "BloodCenter").transform.localPosition = new Vector3(0f, 0.4f, 0f);
        });
        BreakApart breakApart = bug.m_BreakApartComponent;
        GameObject blob = bug.transform.FindChild("BloodBlob").gameObject;
        Assert.Same(blob, bug.m_VisibleBlood);
        Assert.Same(blob.GetComponent<CollapseObject>(), breakApart.CollapseScript);
        // While the creature lives, its blood shell is found and linked but not rendered.
        Assert.False(blob.renderer.enabled);
        Assert.True(breakApart.CollapseScript.UsingPlacedCenter);

        // Scripted damage of 100 kills the bug, and within three frames it is ghosted and its
        // shell is shown.
        bug.TakeDamage(100, null, DamageType.Scripted, Vector3.zero);
        Game.Run(3);
        Assert.True(bug.IsGhosted());
        Assert.True(blob.renderer.enabled);
        // Moving to the ghost layer marks the end of the break-apart; the layer enum is cast to
        // int to compare with the object's layer.
        Game.RunUntil(() => bug.gameObject.layer == (int)WorldManager.s_ghostLayer, 300);
        Assert.False(bug.renderer.enabled);
        Material shell = blob.renderer.material;
        // A mask distance of 0 is the shell's fully collapsed state.
        Assert.Equal(0f, shell.GetFloat("_MaskDistance"));
        // The material's shader properties are read from its private m_props table because _Center
        // is set as a vector, not a float.
        System.Collections.IDictionary props = (System.Collections.IDictionary)GameScenes.GetField(shell, "m_props");
        Vector4 center = (Vector4)props["_Center"];
        Vector3 bloodCenter = bug.transform.FindChild("BloodCenter").position;
        // Vector3 == in Unity compares within a small tolerance; w must be exactly 1, and the
        // message prints both values when the check fails.
        Assert.True(new Vector3(center.x, center.y, center.z) == bloodCenter && center.w == 1f, center + " vs " + bloodCenter);
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void APlacedTrapProjectsAPooledBloodDecalOnTheGroundUnderItAndAShellWithoutAMarkerCollapsesToItsOwnCentre()
    {
        GameObject rug = null;
        BodyComponentNPC bug = null;
        Game.Boot("2-OverWorld", frames: 20, content: () =>
        {
            CreatureScene.Floor();
            rug = GameScenes.Placeholder(new GameObject("Rug"));
            // Scaled to 4 x 0.2 x 4 and centred at y 0.1, the rug spans x 8 to 12 and y 0 to 0.2,
            // which are the bounds checked below.
            rug.transform.position = new Vector3(10f, 0.1f, 10f);
            rug.transform.localScale = new Vector3(4f, 0.2f, 4f);
            rug.AddComponent<BoxCollider>();
            bug = CreatureScene.Creature("Bug", new Vector3(-5f, 0f, 5f));
        });
        LifePoolManager lifePool = Game.Managers.m_LifePoolManager;
        // The pool size is taken before the trap exists, so one decal must be drawn when the trap
        // is added.
        int pooled = lifePool.m_DecalPool.Count;

        // The decal takes the rug's faces whose triangles lie inside the projector's box (its top
        // and bottom; the 360-degree culling angle keeps both), lifted by the mesh offset; it is
        // hidden until BloodPlaced shows it with its splatter material.
        TrapObject trap = lifePool.AddTrap(WorldManager.s_PlayerObject.GetComponent<PlayerObjectScript>(), new Vector3(10f, 0.2f, 10f), Vector3.up, Vector3.up, 1f, 10);
        BloodPlaced blood = trap.m_GridObject.GetComponent<BloodPlaced>();
        Assert.Equal(pooled - 1, lifePool.m_DecalPool.Count);
        DS_Decals decals = blood.DecalRenderer.transform.parent.GetComponent<DS_Decals>();
        // The decal object sits two levels below the trap's grid object.
        Assert.Same(trap.m_GridObject.transform, decals.transform.parent.parent);
        Mesh mesh = blood.DecalRenderer.GetComponent<MeshFilter>().mesh;
        // Twelve indices make four triangles, that is two quads, one for the rug's top and one for
        // its bottom.
        Assert.Equal(12, mesh.triangles.Length);
        float lift = blood.DecalGen.meshOffset;
        System.Collections.Generic.List<float> heights = new System.Collections.Generic.List<float>();
        foreach (Vector3 v in mesh.vertices)
        {
            Vector3 world = blood.DecalRenderer.transform.TransformPoint(v);
            // The mesh offset is subtracted and the result rounded to three places, so float noise
            // cannot split one face into several distinct heights.
            heights.Add((float)System.Math.Round(world.y - lift, 3));
            Assert.InRange(world.x, 8f, 12f);
        }
        // The sorted distinct heights must be exactly the bottom (0) and the top (0.2) of the rug.
        Assert.Equal(new[] { 0f, 0.2f }, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Distinct(System.Linq.Enumerable.OrderBy(heights, h => h))));
        Assert.True(blood.DecalRenderer.enabled);

        // Removing the trap closes its grid; the grid's decal goes back to the pool.
        lifePool.RemoveTrap(trap, null);
        // The grid is deactivated once it has closed, and only then is the decal counted back into
        // the pool.
        Game.RunUntil(() => !trap.m_GridObject.activeSelf, 300);
        Assert.Equal(pooled, lifePool.m_DecalPool.Count);

        // A blood shell with no BloodCenter marker collapses to the centre of its own bounds.
        GameObject blob = bug.transform.FindChild("BloodBlob").gameObject;
        // This test adds no BloodCenter child, so the script falls back to the bounds centre.
        Assert.False(bug.m_BreakApartComponent.CollapseScript.UsingPlacedCenter);
        bug.TakeDamage(100, null, DamageType.Scripted, Vector3.zero);
        Game.RunUntil(() => bug.gameObject.layer == (int)WorldManager.s_ghostLayer, 300);
        Vector4 center = (Vector4)((System.Collections.IDictionary)GameScenes.GetField(blob.renderer.material, "m_props"))["_Center"];
        Assert.True(new Vector3(center.x, center.y, center.z) == blob.renderer.bounds.center, center + " vs " + blob.renderer.bounds.center);
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void LampsFadeFlickerCycleAndRevealWhileFogAndLODFollowThePlayerAndAFarUnseenCreatureGoesDormant()
    {
        Light fading = null, broken = null, disco = null;
        Renderer glass = null, revealedMesh = null;
        RandomActivateRenderersLights reveal = null;
        LODGroup statue = null;
        BodyComponentNPC far = null;
        // The fog zone is a 4-unit trigger cube centred 20 units along x, away from the player's
        // start.
        Vector3 zone = new Vector3(20f, 0f, 0f);
        Game.Boot("2-OverWorld", frames: 5, content: () =>
        {
            CreatureScene.Floor();
            // The baseline density of 0.01 is what leaving the zone must restore after the 0.05
            // set by FogSet.
            RenderSettings.fogDensity = 0.01f;
            GameObject fog = new GameObject("FogZone");
            fog.transform.position = zone;
            fog.AddComponent<BoxCollider>().isTrigger = true;
            fog.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
            FogSet fogSet = fog.AddComponent<FogSet>();
            fogSet.m_newDensity = 0.05f;
            fogSet.m_fadeTime = 0.2f;
            statue = new GameObject("Statue").AddComponent<LODGroup>();
            // ForceLOD holds the statue's forced level at 1 outside the zone and 0 inside, as the
            // checks below expect.
            fog.AddComponent<ForceLOD>().m_lodToControl = statue;

            fading = Lamp("Fading", Vector3.zero, LightType.Point);
            fading.intensity = 2f;
            // The light fades in toward the authored 2, so right after boot its intensity lies
            // strictly between 0 and 2.
            fading.gameObject.AddComponent<LightFadeIn>();
            broken = Lamp("Broken", Vector3.zero, LightType.Point);
            broken.intensity = 3f;
            LightFlicker flicker = broken.gameObject.AddComponent<LightFlicker>();
            flicker.m_FlickerType = FlickerType.BrokenLight;
            flicker.FlickerMax = 2f;
            // As a broken light it should only be off (0) or at its authored 3, with the glass
            // emission scaled to match: 3 gives 1.5, 0 gives 0.
            flicker.m_MinUpdateTime = 0.05f;
            glass = GameScenes.Placeholder(GameScenes.Child(broken.gameObject, "Glass")).renderer;
            glass.material.SetFloat("_EmissiveBrightness", 1.5f);
            flicker.m_EmissiveObject = new[] { glass };
            disco = Lamp("Disco", Vector3.zero, LightType.Point);
            disco.gameObject.AddComponent<ColorCycleLight>();

            GameObject set = new GameObject("Set");
            revealedMesh = GameScenes.Placeholder(GameScenes.Child(GameScenes.Child(set, "Wall"), "Panel")).renderer;
            GameScenes.Child(set, "Spot").AddComponent<Light>();
            // Both leaves under Set, a renderer nested two deep and a light, must start hidden and
            // turn on only after StartTurningOnObjects.
            reveal = new GameObject("Reveal").AddComponent<RandomActivateRenderersLights>();
            reveal.m_gameObjects = new[] { set };

            AIScene.Box("FarFloor", new Vector3(0f, -0.5f, -75f), new Vector3(20f, 1f, 20f));
            // Standing on its own floor 75 units behind the player, this creature is far off and
            // out of view.
            far = CreatureScene.Creature("Far", new Vector3(0f, 0f, -75f));
        });

        // A lamp fades in to its authored intensity; the leaves of a reveal start hidden.
        Assert.InRange(fading.intensity, 0.01f, 1.99f);
        Assert.False(revealedMesh.enabled);
        Assert.False(GameObject.Find("Spot").GetComponent<Light>().enabled);
        Assert.Equal(1, GameScenes.GetField(statue, "m_forcedLevel"));
        Game.Run(20);
        Assert.Equal(2f, fading.intensity);

        // A broken lamp is fully on or off, its glass glowing in step; a cycling lamp keeps
        // changing colour while time is stopped.
        System.Collections.Generic.HashSet<float> seen = new System.Collections.Generic.HashSet<float>();
        object stopper = new object();
        // Stoppers are tracked by token, so the same object must be passed to RemoveTimeStopper to
        // resume time.
        Game.Managers.AddTimeStopper(stopper);
        Color before = disco.color;
        Game.Run(2);
        Assert.NotEqual(before, disco.color);
        Game.Managers.RemoveTimeStopper(stopper);
        for (int i = 0; i < 60; i++)
        {
            Game.Run(1);
            seen.Add(broken.intensity);
            // The emission is expected to equal intensity / 3 * 1.5, compared to four decimals.
            Assert.Equal(broken.intensity / 3f * 1.5f, glass.material.GetFloat("_EmissiveBrightness"), 4);
        }
        // Comparing the ordered set with {0, 3} requires both states to appear within the 60
        // frames and nothing in between.
        Assert.Equal(new[] { 0f, 3f }, System.Linq.Enumerable.OrderBy(seen, f => f));

        reveal.StartTurningOnObjects();
        Game.Run(10);
        Assert.True(revealedMesh.enabled);
        Assert.True(GameObject.Find("Spot").GetComponent<Light>().enabled);

        // Walking into the zone thickens the fog and forces the detailed LOD; leaving restores both.
        WorldManager.s_PlayerObject.transform.position = zone;
        Game.Run(20);
        Assert.Equal(0.05f, RenderSettings.fogDensity);
        Assert.Equal(0, GameScenes.GetField(statue, "m_forcedLevel"));
        WorldManager.s_PlayerObject.transform.position = Vector3.zero;
        Game.Run(20);
        Assert.Equal(0.01f, RenderSettings.fogDensity);
        Assert.Equal(1, GameScenes.GetField(statue, "m_forcedLevel"));

        // A creature far off and out of view goes dormant after 12 s; the player coming near wakes it.
        Assert.False(far.m_creatureLOD.IsDormant());
        // Up to 900 frames are allowed for the dormancy delay to elapse.
        Game.RunUntil(() => far.m_creatureLOD.IsDormant(), 900);
        // At z -40 the player is 35 units from the creature, which must wake it within 30 frames.
        WorldManager.s_PlayerObject.transform.position = new Vector3(0f, 0f, -40f);
        Game.RunUntil(() => !far.m_creatureLOD.IsDormant(), 30);
        Assert.Empty(Game.Exceptions());
    }

    /// <summary>Splats spread by placed blood share one pooled decal, which is shown; none stays hidden.</summary>
    [Fact]
    public void SpreadSplatsPutsAllItsSplatsInOneShownPooledDecal()
    {
        GameObject rug = null;
        Game.Boot("2-OverWorld", frames: 20, content: () =>
        {
            CreatureScene.Floor();
            rug = GameScenes.Placeholder(new GameObject("Rug"));
            rug.transform.position = new Vector3(10f, 0.1f, 10f);
            // Scaled to 20 x 20, the rug covers x 0 to 20 and z 0 to 20, so the spread splats land
            // on it.
            rug.transform.localScale = new Vector3(20f, 0.2f, 20f);
            rug.AddComponent<BoxCollider>();
            // A modelled rug: its mesh has normals and UVs, which the splats copy.
            Mesh mesh = rug.GetComponent<MeshFilter>().sharedMesh;
            mesh.RecalculateNormals();
            mesh.uv = new Vector2[8];
        });
        LifePoolManager lifePool = Game.Managers.m_LifePoolManager;
        TrapObject trap = lifePool.AddTrap(WorldManager.s_PlayerObject.GetComponent<PlayerObjectScript>(), new Vector3(10f, 0.2f, 10f), Vector3.up, Vector3.up, 1f, 10);
        BloodPlaced blood = trap.m_GridObject.GetComponent<BloodPlaced>();
        // The pool is counted after AddTrap, so the check below measures only what SpreadSplats
        // draws: exactly one more decal.
        int pooled = lifePool.m_DecalPool.Count;

        blood.SpreadSplats(rug.collider, new Vector3(10f, 0.2f, 10f), Vector3.up);
        Assert.Equal(pooled - 1, lifePool.m_DecalPool.Count);
        foreach (DS_Decals decals in trap.m_GridObject.GetComponentsInChildren<DS_Decals>())
        {
            // Every decal object under the grid must have its first renderer enabled, so no splat
            // is left hidden.
            Assert.True(decals.DecalsMeshRenderers[0].MeshRenderer.enabled);
        }
        Assert.Empty(Game.Exceptions());
    }
}
