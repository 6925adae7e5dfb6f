/*
 * Walks the object between random sectors. With no waypoints, it picks a random sector and finds a
 * shortest graph path there, passing the Locked portal flag. It then builds a waypoint list from
 * each node's sector and portal. Each frame it moves toward the current waypoint and advances once
 * close. Clearing the list at the end picks a new target.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("SECTR/Demos/SECTR Wanderer")]
public class SECTR_Wanderer : MonoBehaviour
{
  [SECTR_ToolTip("The speed at which the wanderer moves throughout the world.")]
  public float MovementSpeed = 1.0f;

  private int currentWaypointIndex;
  private List<SECTR_Graph.Node> path = new List<SECTR_Graph.Node>(16);
  private List<Vector3> waypoints = new List<Vector3>(16);

  void Update()
  {
    if ((waypoints.Count == 0) && (SECTR_Sector.All.Count > 0) && MovementSpeed > 0.0f)
    {
      SECTR_Sector sector = SECTR_Sector.All[Random.Range(0, SECTR_Sector.All.Count)];
      SECTR_Graph.FindShortestPath(ref path, transform.position, sector.transform.position, SECTR_Portal.PortalFlags.Locked);
      Vector3 offset = Vector3.zero;
      Collider col = GetComponent<Collider>();
      if (col)
      {
        // Sector waypoints are raised by the collider's half-height; portal waypoints are not.
        offset.y += col.bounds.extents.y;
      }
      waypoints.Clear();
      int pathCount = path.Count;
      for (int i = 0; i < pathCount; ++i)
      {
        SECTR_Graph.Node node = path[i];
        waypoints.Add(node.Sector.transform.position + offset);
        if (node.Portal)
        {
          waypoints.Add(node.Portal.transform.position);
        }
      }
      waypoints.Add(sector.transform.position + offset);
      currentWaypointIndex = 0;
    }

    if ((waypoints.Count > 0) && MovementSpeed > 0.0f)
    {
      Vector3 waypoint = waypoints[currentWaypointIndex];
      Vector3 delta = waypoint - transform.position;
      float sqDist = delta.sqrMagnitude;
      // Each step moves at most the remaining distance, so it never overshoots; within about 0.03
      // units (sqrt 0.001) it advances instead.
      if (sqDist > 0.001f)
      {
        float dist = Mathf.Sqrt(sqDist);
        delta /= dist;
        delta *= Mathf.Min(MovementSpeed * Time.deltaTime, dist);
        transform.position += delta;
      }
      else
      {
        ++currentWaypointIndex;
        if (currentWaypointIndex >= waypoints.Count)
        {
          waypoints.Clear();
        }
      }
    }
  }
}
