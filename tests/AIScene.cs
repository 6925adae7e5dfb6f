using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene content for the AI jobs, built as a level scene holds it: creatures with body,
/// brain and behaviour components whose ActionData / MovementData / SpecialData and GroupIDs are
/// prefab assets, a floor and walls for the A* grid, and the scene's AstarPath object.
/// </summary>
public static class AIScene
{
    public const string kScene = "2-OverWorld";

    /// <summary>A creature group ID asset.</summary>
    public static GroupIDCreature Group(string name)
    {
        GroupIDCreature id = GameScenes.Prefab<GroupIDCreature>(name);
        GameScenes.SetField(id, "m_groupName", name);
        return id;
    }

    /// <summary>A behaviour data asset (ActionData, MovementData or SpecialData subclass).</summary>
    public static T Data<T>() where T : Component
    {
        T data = GameScenes.Prefab<T>(typeof(T).Name);
        GameScenes.FillArt(data);
        return data;
    }

    /// <summary>
    /// A creature placed in the scene: body, behaviour and brain with their serialized fields set
    /// before it wakes, as a scene file would have them; configure sets further fields of the body.
    /// </summary>
    public static BodyComponentNPC Creature(string name, Vector3 position, GroupIDCreature self, MovementData movement, ActionData action,
        GroupID[] enemies = null, GroupID[] allies = null, SpecialData[] specials = null, int health = 25,
        System.Action<BodyComponentNPC> configure = null)
    {
        GameObject go = GameScenes.Placeholder(new GameObject(name));
        go.SetActive(false);
        go.layer = LayerMask.NameToLayer("Default");
        go.transform.position = position;
        CharacterController controller = go.AddComponent<CharacterController>();
        controller.radius = 0.4f;
        controller.height = 1.5f;
        controller.center = new Vector3(0f, 0.75f, 0f);
        BehaviorComCreature behavior = go.AddComponent<BehaviorComCreature>();
        behavior.m_selfIDCreature = self;
        behavior.m_movementData = movement;
        behavior.m_actionData = action;
        behavior.m_enemyIDList = new List<GroupID>(enemies ?? new GroupID[0]);
        behavior.m_allyIDList = new List<GroupID>(allies ?? new GroupID[0]);
        GameScenes.SetField(behavior, "m_specialDataList", new List<SpecialData>(specials ?? new SpecialData[0]));
        BodyComponentNPC body = go.AddComponent<BodyComponentNPC>();
        body.m_HealthMax = health;
        GameScenes.SetField(body, "m_HealthCurrent", health);
        GameScenes.FillArt(body);
        BrainComponentAI brain = go.AddComponent<BrainComponentAI>();
        GameScenes.FillArt(brain);
        if (configure != null)
        {
            configure(body);
        }
        go.SetActive(true);
        return body;
    }

    /// <summary>A solid box (floor, wall) on the terrain layer.</summary>
    public static BoxCollider Box(string name, Vector3 center, Vector3 size)
    {
        GameObject go = new GameObject(name);
        go.transform.position = center;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    /// <summary>
    /// Where the tests put their creatures: 35 m in front of the player, beyond the brains' sight
    /// distance (25 m) from it, so a brain thinks when NPCManager gives it its turn, yet within the
    /// LOD's scanning radius (50 m).
    /// </summary>
    public static readonly Vector3 kCentre = new Vector3(0f, 0f, 35f);

    public static Vector3 At(float x, float z)
    {
        return kCentre + new Vector3(x, 0f, z);
    }

    /// <summary>Boots the level with a floor under the player and the creatures, the scene's A* object, and the given content.</summary>
    public static void Boot(System.Action content, int frames = 10)
    {
        Game.Boot(kScene, frames: frames, content: () =>
        {
            Box("Floor", new Vector3(0f, -0.5f, 30f), new Vector3(40f, 1f, 80f));
            new GameObject("A*").AddComponent<AstarPath>();
            content();
        });
    }

    /// <summary>The brain's mental state (the state classes are internal to the game).</summary>
    public static string Mind(BodyComponentNPC body)
    {
        return body.GetBrain().m_aiBrainFSM.GetCurrentMentalState().GetType().Name;
    }

    /// <summary>The game's own debug text of a creature's body and brain, and the log, for failure messages.</summary>
    public static string Describe(params BodyComponentNPC[] bodies)
    {
        string text = "";
        foreach (BodyComponentNPC body in bodies)
        {
            text += body.DoDebugInfo() + body.GetBrain().GetBrainDebugInfo() + "\tPathing: " + body.GetBrain().GetPathingInfluence().GetCurrentSteeringStatus() + "\n";
        }
        return text + string.Join("\n", Game.Log);
    }

    /// <summary>A patrol route with its waypoints, in forward order.</summary>
    public static PatrolRoute Route(string name, params Vector3[] waypoints)
    {
        GameObject go = new GameObject(name);
        go.transform.position = waypoints[0];
        PatrolRoute route = go.AddComponent<PatrolRoute>();
        for (int i = 0; i < waypoints.Length; i++)
        {
            GameObject waypoint = GameScenes.Child(go, name + "Waypoint" + i);
            waypoint.transform.position = waypoints[i];
            waypoint.AddComponent<PatrolWaypoint>();
            route.m_waypoints.Add(waypoint);
        }
        return route;
    }
}
