/*
 * Exercises NPC steering in small AI scenes: melee attackers fanning out around one shared target,
 * a patroller passing a creature that stands on its straight path, and a trigger volume that swaps
 * which patrol routes are active. Each scene is built in AIScene.Boot's setup callback, with the
 * objects captured into locals. The tests then run frames and check positions and brain state.
 * Bearing gives each attacker's angle around the target so the formation test can compare the
 * spread before and after they move.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Formation steering around a shared target, and the patrol route controller switching patrols.</summary>
public class SteeringTests
{
    /// <summary>
    /// Returns degrees in the range -180 to 180 on the ground plane, measured from the +X axis
    /// toward +Z. Example: a body twelve units toward -Z of the target gives d = (0, 0, -12), and
    /// atan2(-12, 0) is -90.
    /// </summary>
    static float Bearing(BodyComponentNPC body, BodyComponentNPC target)
    {
        Vector3 d = body.transform.position - target.transform.position;
        return (float)System.Math.Atan2(d.z, d.x) * Mathf.Rad2Deg;
    }

    [Fact]
    public void AttackersOfOneTargetFanOutAroundItInFormation()
    {
        BodyComponentNPC target = null;
        BodyComponentNPC[] mates = new BodyComponentNPC[3];
        AIScene.Boot(() =>
        {
            // The one group ID is both the target's group and each mate's only enemy group, which
            // is what makes all three attack the same target.
            GroupIDCreature blueID = AIScene.Group("Blue");
            // Immortal, so the target survives 300 frames of melee and stays in place as the
            // reference point for every bearing.
            target = AIScene.Creature("Target", AIScene.At(0, 4), blueID, AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>(), health: 100,
                configure: b => b.m_immortal = true);
            for (int i = 0; i < 3; i++)
            {
                ActionDataMelee melee = AIScene.Data<ActionDataMelee>();
                // The formation range goes on this mate's own melee data before the creature is
                // created from it.
                melee.m_formationRange = new RangedFloat(4f, 6f);
                // Start positions differ by one unit in the first coordinate, so from the target's
                // side the mates begin only a few degrees apart.
                mates[i] = AIScene.Creature("Mate" + i, AIScene.At(i - 1, -8), AIScene.Group("Red"), AIScene.Data<MovementDataGround>(), melee, enemies: new GroupID[] { blueID }, health: 100);
            }
        }, frames: 1);

        // They set off 5 degrees apart, as seen from the target; the formation spreads them out.
        Assert.InRange(Bearing(mates[1], target) - Bearing(mates[0], target), 4f, 6f);
        Game.Run(300);
        float[] bearings = System.Array.ConvertAll(mates, m => Bearing(m, target));
        // Sorting lets neighbouring bearings be compared. Each of the two gaps must then exceed 25
        // degrees, about five times the starting gap.
        System.Array.Sort(bearings);
        Assert.True(bearings[1] - bearings[0] > 25f && bearings[2] - bearings[1] > 25f, string.Join(",", bearings) + AIScene.Describe(mates));
        foreach (BodyComponentNPC mate in mates)
        {
            Assert.Equal("MentalStateCombat", AIScene.Mind(mate));
            // The 1 to 7 distance window shows each mate stayed engaged near the target rather
            // than being spread out by drifting away.
            Assert.InRange(Vector3.Distance(mate.transform.position, target.transform.position), 1f, 7f);
        }
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Exceptions()));
    }

    [Fact]
    public void PatrollerSteersAroundACreatureStandingInItsPathAndReachesItsWaypoint()
    {
        BodyComponentNPC walker = null, blocker = null;
        PatrolRoute route = null;
        AIScene.Boot(() =>
        {
            // The route runs straight along one line, and the walker and the blocker both start on
            // that line, with the blocker halfway along.
            route = AIScene.Route("Route", AIScene.At(0, -8), AIScene.At(0, 8));
            walker = AIScene.Creature("Walker", AIScene.At(0, -7), AIScene.Group("Grey"), AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>());
            blocker = AIScene.Creature("Blocker", AIScene.At(0, 0), AIScene.Group("Blue"), AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>());
            // The route is the walker's alone, so the blocker stands where it was placed, on the straight line.
            ((List<GameObject>)GameScenes.GetField(route, "m_NPCFilters")).Add(walker.gameObject);
        });

        // Creatures leave the A* grid open, so the path runs straight through the blocker; only the
        // avoidance whiskers (HasClearLineFromSelf) can see it.
        Vector3 goal = route.m_waypoints[1].transform.position;
        // Holds the walker's position relative to the blocker for every frame run, so the pass can
        // be checked afterwards.
        List<Vector3> offsets = new List<Vector3>();
        // Stops at 1800 frames or once the walker is within 1.7 units of the goal, the same
        // threshold the assertion after the loop uses.
        for (int i = 0; i < 1800 && Vector3.Distance(walker.transform.position, goal) >= 1.7f; i++)
        {
            Game.Run(1);
            offsets.Add(walker.transform.position - blocker.transform.position);
        }
        Assert.True(Vector3.Distance(walker.transform.position, goal) < 1.7f, AIScene.Describe(walker, blocker));
        // Level with the blocker it is well clear of it (two touching bodies are 0.8 m apart), not pushed along it.
        List<Vector3> level = offsets.FindAll(d => Mathf.Abs(d.z) < 0.3f);
        // Assert.All passes on an empty list, so this first makes sure some level frames were
        // actually recorded.
        Assert.NotEmpty(level);
        // A sideways gap above 1.5 is nearly twice the 0.8 m of two touching bodies.
        Assert.All(level, d => Assert.True(Mathf.Abs(d.x) > 1.5f, d.ToString()));
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void PlayerEnteringAPatrolRouteControllerMovesThePatrollerOntoTheRouteItTurnsOn()
    {
        BodyComponentNPC walker = null;
        PatrolRoute oldRoute = null, newRoute = null;
        AIScene.Boot(() =>
        {
            oldRoute = AIScene.Route("OldRoute", AIScene.At(-4, -4), AIScene.At(-4, 4));
            newRoute = AIScene.Route("NewRoute", AIScene.At(8, -4), AIScene.At(8, 4));
            // The new route starts inactive, so the walker can only take up the old one at first.
            newRoute.gameObject.SetActive(false);
            walker = AIScene.Creature("Walker", AIScene.At(-4, -3), AIScene.Group("Grey"), AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>());
            GameObject switcher = new GameObject("RouteSwitch");
            // With size 3 and the default centre, the box spans 1.5 each way from (0, 1, 12): y
            // from -0.5 to 2.5, which contains the player's later position at y 0.
            switcher.transform.position = new Vector3(0f, 1f, 12f);
            BoxCollider box = switcher.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(3f, 3f, 3f);
            PatrolRouteController controller = switcher.AddComponent<PatrolRouteController>();
            controller.m_routesToTurnOn = new GameObject[] { newRoute.gameObject };
            controller.m_routesToTurnOff = new GameObject[] { oldRoute.gameObject };
        });

        // Waits until the walker is following the old route, so the switch replaces a route
        // already in use.
        Game.RunUntil(() => oldRoute.m_waypoints.Contains(walker.GetBrain().GetMentalTarget()), 120);
        WorldManager.s_PlayerObject.transform.position = new Vector3(0f, 0f, 12f);
        // Two frames let the trigger report the player's entry and the controller toggle both
        // routes.
        Game.Run(2);
        Assert.True(newRoute.gameObject.activeSelf && !oldRoute.gameObject.activeSelf);
        // At its next waypoint the walker drops the switched-off route and walks the new one.
        Game.RunUntil(() => newRoute.m_waypoints.Contains(walker.GetBrain().GetMentalTarget()), 900);
        // Reaching within 1.7 units of a new-route waypoint shows the walker actually walks the
        // new route, not only targets it.
        Game.RunUntil(() => Vector3.Distance(walker.transform.position, walker.GetBrain().GetMentalTarget().transform.position) < 1.7f, 900);
        Assert.True(Game.Exceptions().Count == 0, string.Join("\n", Game.Exceptions()));
    }
}
