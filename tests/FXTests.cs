using UnityEngine;
using Xunit;

/// <summary>J24 visual FX and render optimisation.</summary>
public class FXTests
{
    static FXManager FX
    {
        get { return Game.Managers.m_FXManager; }
    }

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
            particles.loop = false;
            particles.startLifetime = 0.2f;
            particles.duration = 0.3f;
            glow = EngineHost.MakeAsset(GameScenes.Placeholder(new GameObject("Glow")));
            flash = EngineHost.MakeAsset(new GameObject("Flash"));
            LightAnimationFX light = flash.AddComponent<LightAnimationFX>();
            light.AnimatedLight = flash.AddComponent<Light>();
        });

        // A one-shot effect sits at the body's centre and is taken back once its particles have run.
        GameObject spawned = FXManager.PlayEffect(bug.gameObject, burst);
        Assert.NotSame(burst, spawned);
        Assert.Same(bug.m_BodyCenter, spawned.transform.parent);
        Assert.Equal(bug.m_BodyCenter.position, spawned.transform.position);
        Game.Run(20);
        Assert.True(spawned != null);
        Game.Run(20);
        Assert.True(spawned == null);
        Assert.False(ActiveFX.Contains(spawned));

        // A mesh effect loops until stopped; an FX script is stopped, not destroyed.
        GameObject looping = FXManager.PlayEffect(bug.gameObject, glow);
        GameObject scripted = FXManager.PlayEffect(bug.gameObject, flash);
        Assert.True(scripted.GetComponent<LightAnimationFX>().Playing);
        Game.Run(120);
        Assert.True(looping != null);
        FXManager.StopEffect(looping);
        FXManager.StopEffect(scripted);
        Game.Run(1);
        Assert.True(looping == null);
        Assert.True(scripted != null);
        Assert.Equal(0, ActiveFX.Count);
        Assert.Null(FXManager.PlayEffect(bug.gameObject, null));
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void FarLightsAreTurnedOffAndNearOnesOnAsTheCameraMoves()
    {
        Light near = null, far = null, sun = null;
        Game.Boot("2-OverWorld", frames: 5, content: () =>
        {
            near = Lamp("Near", new Vector3(0f, 0f, 20f), LightType.Point);
            far = Lamp("Far", new Vector3(0f, 0f, 1000f), LightType.Spot);
            sun = Lamp("Sun", new Vector3(0f, 0f, 5000f), LightType.Directional);
        });
        Game.Run(5);
        Assert.True(near.gameObject.activeSelf);
        Assert.False(far.gameObject.activeSelf);
        Assert.True(sun.gameObject.activeSelf);

        WorldManager.s_PlayerObject.transform.position = new Vector3(0f, 0f, 990f);
        Game.Run(3);
        Assert.False(near.gameObject.activeSelf);
        Assert.True(far.gameObject.activeSelf);
        Assert.Empty(Game.Exceptions());
    }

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
            GameScenes.Child(bug.gameObject, "BloodCenter").transform.localPosition = new Vector3(0f, 0.4f, 0f);
        });
        BreakApart breakApart = bug.m_BreakApartComponent;
        GameObject blob = bug.transform.FindChild("BloodBlob").gameObject;
        Assert.Same(blob, bug.m_VisibleBlood);
        Assert.Same(blob.GetComponent<CollapseObject>(), breakApart.CollapseScript);
        Assert.False(blob.renderer.enabled);
        Assert.True(breakApart.CollapseScript.UsingPlacedCenter);

        bug.TakeDamage(100, null, DamageType.Scripted, Vector3.zero);
        Game.Run(3);
        Assert.True(bug.IsGhosted());
        Assert.True(blob.renderer.enabled);
        Game.RunUntil(() => bug.gameObject.layer == (int)WorldManager.s_ghostLayer, 300);
        Assert.False(bug.renderer.enabled);
        Material shell = blob.renderer.material;
        Assert.Equal(0f, shell.GetFloat("_MaskDistance"));
        System.Collections.IDictionary props = (System.Collections.IDictionary)GameScenes.GetField(shell, "m_props");
        Vector4 center = (Vector4)props["_Center"];
        Vector3 bloodCenter = bug.transform.FindChild("BloodCenter").position;
        Assert.True(new Vector3(center.x, center.y, center.z) == bloodCenter && center.w == 1f, center + " vs " + bloodCenter);
        Assert.Empty(Game.Exceptions());
    }
}
