/*
 * Three tests build small scenes through AIScene, run the game frame by frame and check how
 * patrolling creatures move. Each boots with a callback that places walls, a patrol route and
 * creatures. The locals that hold them stay null until Boot has run that callback. Two tests then
 * step one frame at a time under a frame cap, recording positions or steering statuses, and assert
 * on that record and on the brain's mental target. The empty-route test only waits for a distance.
 * Pen builds the enclosure the last test uses.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Steering, pathfinding and patrols.</summary>
public class PathfindingTests
{
    [Fact]
    public void PatrollerPathsAroundAWallToEachWaypointOfItsRoute()
    {
        BodyComponentNPC walker = null;
        PatrolRoute route = null;
        AIScene.Boot(() =>
        {
            // The box is 10 wide on x, 3 high and 1 deep on z, and is lifted by half its height so
            // its base sits at the point's height. Its half-extents, 5 and 0.5, are the bounds the
            // footprint checks below use.
            AIScene.Box("Wall", AIScene.At(0, 0) + new Vector3(0f, 1.5f, 0f), new Vector3(10f, 3f, 1f));
            route = AIScene.Route("Route", AIScene.At(0, -6), AIScene.At(0, 5), AIScene.At(7, 5));
            walker = AIScene.Creature("Walker", AIScene.At(0, -5), AIScene.Group("Grey"), AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>());
        });

        List<Vector3> track = new List<Vector3>();
        // The walker adopts the route at its nearest waypoint and sets off for the next one, behind the wall.
        GameObject first = route.m_waypoints[1], second = route.m_waypoints[2];
        // Stops as soon as the walker aims at the third waypoint, or after 1800 frames; the track
        // keeps one position per frame for the checks below.
        for (int i = 0; i < 1800 && walker.GetBrain().GetMentalTarget() != second; i++)
        {
            Game.Run(1);
            track.Add(walker.transform.position);
        }
        Assert.True(walker.GetBrain().GetMentalTarget() == second, AIScene.Describe(walker));
        // It reached the first waypoint (within the patrol's 1.6 m) without crossing the wall.
        Vector3 wall = AIScene.At(0, 0);
        Assert.Contains(track, p => Vector3.Distance(p, first.transform.position) < 1.7f);
        // No sample may lie inside the wall's footprint (within 5 on x and 0.5 on z of its
        // centre), and some sample must pass beyond its 5 m half-width, so the walker went round
        // an end rather than through.
        Assert.DoesNotContain(track, p => Mathf.Abs(p.z - wall.z) < 0.5f && Mathf.Abs(p.x - wall.x) < 5f);
        Assert.Contains(track, p => Mathf.Abs(p.x - wall.x) > 5f);
        Game.RunUntil(() => Vector3.Distance(walker.transform.position, second.transform.position) < 1.7f, 900);
        Assert.Empty(Game.Exceptions());
    }

    [Fact]
    public void ARouteWithNoWaypointsDoesNotKeepAWalkerOffItsRoute()
    {
        BodyComponentNPC walker = null;
        PatrolRoute route = null;
        AIScene.Boot(() =>
        {
            // A route with no waypoints, placed beside the walker's start; the walker must still
            // reach its own route's far waypoint.
            new GameObject("EmptyRoute").AddComponent<PatrolRoute>().transform.position = AIScene.At(3, -5);
            route = AIScene.Route("Route", AIScene.At(0, -6), AIScene.At(0, 5));
            walker = AIScene.Creature("Walker", AIScene.At(0, -5), AIScene.Group("Grey"), AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>());
        });

        GameObject far = route.m_waypoints[1];
        Game.RunUntil(() => Vector3.Distance(walker.transform.position, far.transform.position) < 1.7f, 900);
        Assert.Empty(Game.Exceptions());
    }

    /// <summary>Four walls around a square pen centred on the given point, open at the top.</summary>
    static void Pen(Vector3 centre, float half, float height)
    {
        // With half 3, each wall is 7 long and 1 thick and is centred 3 from the centre, so the
        // walls overlap at the corners and their inner faces stand at ±2.5, the bound the flight
        // test uses for being inside.
        Vector3 up = new Vector3(0f, height / 2f, 0f);
        AIScene.Box("PenN", centre + up + new Vector3(0f, 0f, half), new Vector3(2f * half + 1f, height, 1f));
        AIScene.Box("PenS", centre + up - new Vector3(0f, 0f, half), new Vector3(2f * half + 1f, height, 1f));
        AIScene.Box("PenE", centre + up + new Vector3(half, 0f, 0f), new Vector3(1f, height, 2f * half + 1f));
        AIScene.Box("PenW", centre + up - new Vector3(half, 0f, 0f), new Vector3(1f, height, 2f * half + 1f));
    }

    [Fact]
    public void WalledOffWaypointFailsOnTheGroundButIsFlownToThroughTheNavGrid()
    {
        BodyComponentNPC walker = null, flyer = null;
        PatrolRoute route = null;
        AIScene.Boot(() =>
        {
            Pen(AIScene.At(0, 5), 3f, 3f);
            route = AIScene.Route("Route", AIScene.At(-8, -5), AIScene.At(0, 5) + Vector3.up, AIScene.At(8, -5));
            walker = AIScene.Creature("Walker", AIScene.At(-8, -4), AIScene.Group("Grey"), AIScene.Data<MovementDataGround>(), AIScene.Data<ActionDataMelee>());
            flyer = AIScene.Creature("Flyer", AIScene.At(-8, -6), AIScene.Group("Grey"), AIScene.Data<MovementDataFlight>(), AIScene.Data<ActionDataMelee>());
        });

        GameObject penned = route.m_waypoints[1], last = route.m_waypoints[2];
        HashSet<SteeringInfluencePathfinding.EPathSteeringStatus> flight = new HashSet<SteeringInfluencePathfinding.EPathSteeringStatus>();
        bool flownIn = false, walkedIn = false;
        // Runs until the flyer has been inside the pen and the walker has moved on to the last
        // waypoint, or until 1800 frames pass.
        for (int i = 0; i < 1800 && !(flownIn && walker.GetBrain().GetMentalTarget() == last); i++)
        {
            Game.Run(1);
            flight.Add(flyer.GetBrain().GetPathingInfluence().GetCurrentSteeringStatus());
            Vector3 inPen = flyer.transform.position - penned.transform.position;
            // Latches once the flyer's horizontal offset from the penned waypoint falls within the
            // inner ±2.5; only x and z count, since the waypoint is raised 1 m.
            flownIn |= Mathf.Abs(inPen.x) < 2.5f && Mathf.Abs(inPen.z) < 2.5f;
            walkedIn |= Vector3.Distance(walker.transform.position, penned.transform.position) < 2.5f;
        }
        // The walker's search fails (PathingFail stim) and its patrol moves on to the next waypoint.
        Assert.True(walker.GetBrain().GetMentalTarget() == last, AIScene.Describe(walker));
        Assert.False(walkedIn);
        // The flyer's ground path ends outside the pen, so it asks the nav grid and flies over the walls.
        Assert.True(flownIn, AIScene.Describe(flyer) + string.Join(",", flight));
        Assert.Contains(SteeringInfluencePathfinding.EPathSteeringStatus.WaitingForGridResults, flight);
        Assert.Contains(SteeringInfluencePathfinding.EPathSteeringStatus.NavigatingFlightGrid, flight);
        Assert.Empty(Game.Exceptions());
    }
}
