using UnityEngine;

/// <summary>
/// Scene content for the creature and well jobs, placed as a scene file would hold it: a floor, a
/// creature (body, brain and behaviour with its group, movement and action data assets) and a well.
/// Blank placeholders for art.
/// </summary>
public static class CreatureScene
{
    /// <summary>A terrain floor, 100 x 100, its top at y = 0, and the scene's pathfinder.</summary>
    public static GameObject Floor()
    {
        GameObject floor = new GameObject("Floor");
        floor.layer = LayerMask.NameToLayer("Terrain");
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        floor.AddComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
        new GameObject("A*").AddComponent<AstarPath>();
        WorldArt();
        return floor;
    }

    /// <summary>The GlobalInfo prefab's world effects these jobs spawn (blank placeholders).</summary>
    public static void WorldArt()
    {
        GlobalInfoComponent info = ((GameObject)Resources.Load("GlobalInfo")).GetComponent<GlobalInfoComponent>();
        GlobalManagers managers = (GlobalManagers)GameScenes.GetField(info, "m_globalManagers");
        managers.m_WorldManager.m_stolenEffect = EngineHost.MakeAsset(GameScenes.Placeholder(new GameObject("StolenEffect")));
    }

    /// <summary>A data asset (group ID, movement, action, special) as the creature prefabs reference them.</summary>
    public static T Data<T>(string name) where T : Component
    {
        return GameScenes.Prefab<T>(name);
    }

    /// <summary>A ground creature with melee, of the named group, standing at position with the given health.</summary>
    public static BodyComponentNPC Creature(string name, Vector3 position, int health = 25, GroupIDCreature id = null)
    {
        GameObject go = GameScenes.Placeholder(new GameObject(name));
        go.transform.position = position;
        CharacterController controller = go.AddComponent<CharacterController>();
        controller.height = 1.5f;
        controller.radius = 0.5f;
        controller.center = new Vector3(0f, 0.75f, 0f);
        BodyComponentNPC body = go.AddComponent<BodyComponentNPC>();
        GameScenes.SetField(body, "m_HealthCurrent", health);
        body.m_HealthMax = 25;
        body.m_Frobbable = true;
        body.m_BodyCenter = GameScenes.Child(go, "BodyCenter").transform;
        body.m_BodyCenter.localPosition = new Vector3(0f, 0.75f, 0f);
        BehaviorComCreature behavior = go.AddComponent<BehaviorComCreature>();
        behavior.m_selfIDCreature = id ?? Data<GroupIDCreature>(name + "ID");
        behavior.m_movementData = Data<MovementDataGround>("Ground");
        behavior.m_actionData = Data<ActionDataMelee>("Melee");
        go.AddComponent<BrainComponentAI>();
        body.m_BreakApartComponent = go.AddComponent<BreakApart>();
        GameScenes.FillArt(body);
        GameScenes.FillArt(behavior);
        return body;
    }
}
