using System;
using UnityEngine;

/// <summary>
/// Doubly linked chain of ally waypoints owned through first/last pointers, with a count capped by
/// the NPC manager's maximum.
/// </summary>
public class AllyRoute 
{
	///////////////////////////////////////////////////////////////////////////////
	///// private vars
	///////////////////////////////////////////////////////////////////////////////
	[NonSerialized]
	private AllyWaypoint m_firstWaypoint;

	[NonSerialized]
	private AllyWaypoint m_lastWaypoint;

	[NonSerialized]
	private int m_numWaypoints;

	///////////////////////////////////////////////////////////////////////////////
	///// public functions
	///////////////////////////////////////////////////////////////////////////////
	public AllyWaypoint GetStartingWaypoint()
	{
		return m_firstWaypoint;
	}

	/// <summary>
	/// Returns null with closestSq at infinity when the route is empty.
	/// </summary>
	public AllyWaypoint FindClosestWaypoint(Vector3 position, out float closestSq)
	{
		// find the waypoint with the closest distance to the position
		AllyWaypoint theClosest = null;
		closestSq = float.PositiveInfinity;

		for (AllyWaypoint currentSearcher = m_firstWaypoint; null != currentSearcher; currentSearcher = currentSearcher.m_nextWaypoint)
		{
			float distSq = (currentSearcher.transform.position - position).sqrMagnitude;
			if (distSq < closestSq)
			{
				closestSq = distSq;
				theClosest = currentSearcher;
			}
		}

		return theClosest;
	}

	public AllyWaypoint FindFarthestWaypoint(Vector3 position, out float farthestSq)
	{
		// find the waypoint with the farthest distance to the position
		AllyWaypoint theFarthest = null;
		// Starts at 0 so a waypoint exactly at position is never picked; returns null for an empty
		// route.
		farthestSq = 0.0f;

		for (AllyWaypoint currentSearcher = m_firstWaypoint; null != currentSearcher; currentSearcher = currentSearcher.m_nextWaypoint)
		{
			float distSq = (currentSearcher.transform.position - position).sqrMagnitude;
			if (distSq > farthestSq)
			{
				farthestSq = distSq;
				theFarthest = currentSearcher;
			}
		}

		return theFarthest;
	}

	public AllyWaypoint SelectWaypoint(Vector3 position, Vector3 direction)
	{
		AllyWaypoint selected = null;

		// filter the search to within a 35 degree angle from the current heading
		float closestPixieFacing = 0.8f;

		for (AllyWaypoint currentSearcher = m_firstWaypoint; null != currentSearcher; currentSearcher = currentSearcher.m_nextWaypoint)
		{
			Vector3 toWaypoint = currentSearcher.transform.position - position;
			toWaypoint.Normalize();
			
			float angleQuotient = Vector3.Dot(toWaypoint, direction);
			if (angleQuotient > closestPixieFacing)
			{
				selected = currentSearcher;
				closestPixieFacing = angleQuotient;
			}
		}

		return selected;
	}

	private bool ContainsWaypoint(AllyWaypoint waypoint)
	{
		for (AllyWaypoint currentSearcher = m_firstWaypoint; null != currentSearcher; currentSearcher = currentSearcher.m_nextWaypoint)
		{
			if (currentSearcher == waypoint)
			{
				return true;
			}
		}

		return false;
	}

	public AllyWaypoint AddWaypoint(IPool<GameObject> applePool, Vector3 position, Quaternion rotation, BoxCollider boxCollider)
	{
		// make sure there's enough room for one more - removing the previous if necessary
		int maxWaypoints = GlobalManagers.GetInstance().m_NPCManager.m_maxAllyWaypoints;
		// When full, the oldest waypoint is dropped so the newest is always placed.
		if (m_numWaypoints >= maxWaypoints)
		{
			RemoveWaypoint(applePool, m_firstWaypoint);
		}

		// create the new waypoint
		AllyWaypoint newWaypoint = applePool.Get().GetComponent<AllyWaypoint>();
		newWaypoint.transform.position = position;
		newWaypoint.transform.rotation = rotation;

		// add it to the route
		newWaypoint.OnAllyWaypointAdd(applePool, m_lastWaypoint, boxCollider);

		m_numWaypoints++;

		// update the route to know it	
		if (null == m_firstWaypoint)
		{
			m_firstWaypoint = newWaypoint;
			m_lastWaypoint = newWaypoint;
		}
		else
		{
			m_lastWaypoint = newWaypoint;
		}			

		return newWaypoint;
	}

	public void RemoveWaypoint(IPool<GameObject> applePool, AllyWaypoint waypoint)
	{
		UtilityMethods.Assert(ContainsWaypoint(waypoint), "AllyRoute has no knowledge of this waypoint", waypoint.gameObject);

		#region Update AllyRoute
		// if the first points there, set the next as the first
		if (m_firstWaypoint == waypoint)
		{
			m_firstWaypoint = waypoint.m_nextWaypoint;
		}
		// if the last one is trying to be removed, update the route to expect a new last one
		if (m_lastWaypoint == waypoint)
		{
			m_lastWaypoint = waypoint.m_previousWaypoint;
		}
		
		// notify the AI that a waypoint has been removed
		GlobalManagers.GetInstance().m_NPCManager.BroadcastBrainStimToAllNPCs(null, new BrainStimAllyWaypointRemoval(waypoint, (waypoint.m_nextWaypoint ? waypoint.m_nextWaypoint : waypoint.m_previousWaypoint)), Vector3.zero);
		#endregion

		#region Update AllyWaypoint
		// link the endpoints of these two waypoints together
		waypoint.OnAllyWaypointRemoval();
		m_numWaypoints--;
		#endregion
	}

	public void RemoveAllWaypoints(IPool<GameObject> applePool)
	{
		// clear out the waypoints
		AllyWaypoint waypointIterator = m_firstWaypoint;
		while (null != waypointIterator)
		{
			AllyWaypoint next = waypointIterator.m_nextWaypoint;

			// The next pointer is read first because removal clears the waypoint's links.
			waypointIterator.OnAllyWaypointRemoval();

			waypointIterator = next;
		}

		m_firstWaypoint = null;
		m_lastWaypoint = null;
		m_numWaypoints = 0;

		// set the important global message
		GlobalManagers.GetInstance().m_NPCManager.BroadcastBrainStimToAllNPCs(null, new BrainStimAllyWaypointRemoval(null, null), Vector3.zero);
	}
}
