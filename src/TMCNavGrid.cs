/*
 * Builds a navigation grid lazily. Nodes sit on multiples of kGridSize and are created on demand
 * by exact position, and pathfinding queries registered here are stepped once per UpdateQueries
 * call. GetNearestGridNode snaps a world point to the eight surrounding grid corners and keeps the
 * closest one a terrain raycast can reach, then FindGridNode returns the shared node at that spot.
 * ResetNavGrid cancels all queries and drops every node.
 */
using UnityEngine;
using System.Collections.Generic;

public class TMCNavGrid {

	public static int kGridSize = 8; // How many units apart each nav node is

	private List<TMCNavGridQuery>.Enumerator m_queryIterator;
	private List<TMCNavGridQuery> m_activeQueries = new List<TMCNavGridQuery>();
	
	private List<TMCNavGridNode>.Enumerator m_knownGridNodesIterator;
	/// <summary>
	/// Every node created so far, searched linearly; positions are unique here because FindGridNode
	/// adds a node only when no match exists.
	/// </summary>
	private List<TMCNavGridNode> m_knownGridNodes = new List<TMCNavGridNode>();

	private List<Vector3>.Enumerator m_scratchVectorListIterator;
	private List<Vector3> m_scratchVectorList = new List<Vector3>();

	public void ResetNavGrid()
	{
		// Clear all queries in process
		m_queryIterator = m_activeQueries.GetEnumerator();
		while (m_queryIterator.MoveNext())
		{
			TMCNavGridQuery navQuery = m_queryIterator.Current;
			navQuery.CancelQuery();
		}
		m_activeQueries.Clear();

		// Clear all nodes
		m_knownGridNodes.Clear();
	}

	/// <summary>
	/// The query is reinitialized even if it is already active, and the Contains check keeps it
	/// listed once.
	/// </summary>
	public void StartQuery(TMCNavGridQuery navQuery, Vector3 start, Vector3 destination)
	{
		navQuery.InitPathfindQuery(this, start, destination);
		if (!m_activeQueries.Contains(navQuery))
		{
			m_activeQueries.Add(navQuery);
		}
	}

	public void StopQuery(TMCNavGridQuery navQuery)
	{
		m_activeQueries.Remove(navQuery);
	}

	public TMCNavGridNode FindGridNode(Vector3 nodePosition)
	{
		m_knownGridNodesIterator = m_knownGridNodes.GetEnumerator();
		while (m_knownGridNodesIterator.MoveNext())
		{
			TMCNavGridNode gridNode = m_knownGridNodesIterator.Current;

			// Exact Vector3 equality, so callers must pass positions already on the grid, such as
			// a node position plus kGridSize along one axis.
			if (nodePosition.Equals(gridNode.GetGridNodePosition()))
			{
				return gridNode;
			}
		}
		
		// Not found, create the new node and return it
		TMCNavGridNode newNode = new TMCNavGridNode(this, nodePosition);
		m_knownGridNodes.Add(newNode);
		return newNode;
	}

	/// <summary>
	/// Floors the value, truncates it toward zero to a multiple of kGridSize, then moves one step
	/// in the requested direction if needed. With size 8 and -3.5, floor gives -4 and -4/8 gives 0,
	/// so up returns 0 and down returns -8. With 13.2 the base is 8, so up gives 16 and down gives
	/// 8.
	/// </summary>
	private float SnapValueToGrid(float value, bool positiveDirection)
	{
		int outValue = Mathf.FloorToInt(value);
		int outValueSnappedDownByMultiple = outValue / kGridSize;
		outValue = outValueSnappedDownByMultiple * kGridSize;
		if (positiveDirection)
		{
			// Always round up
			if (outValue < value)
			{
				outValue += kGridSize;
			}
			UtilityMethods.Assert(outValue >= value, "SnapValueToGrid has an error in positive direction: " + outValue + "<" + value);
		}
		else
		{
			// Rounded down
			if (outValue > value)
			{
				outValue -= kGridSize;
			}
			UtilityMethods.Assert(outValue <= value, "SnapValueToGrid has an error in negative direction: " + outValue + ">" + value);
		}

		return outValue;
	}

	public TMCNavGridNode GetNearestGridNode(Vector3 location)
	{
		// Just round in each dimension to the nearest grid position within a certain tolerance
		// We're doing this a bit unintuitively so that we're actually sure the answer is correct

		float potentialX_Up = SnapValueToGrid(location.x, true);
		float potentialY_Up = SnapValueToGrid(location.y, true);
		float potentialZ_Up = SnapValueToGrid(location.z, true);

		float potentialX_Down = SnapValueToGrid(location.x, false);
		float potentialY_Down = SnapValueToGrid(location.y, false);
		float potentialZ_Down = SnapValueToGrid(location.z, false);

		m_scratchVectorList.Clear();
		m_scratchVectorList.Add(new Vector3(potentialX_Up, potentialY_Up, potentialZ_Up));
		m_scratchVectorList.Add(new Vector3(potentialX_Up, potentialY_Up, potentialZ_Down));
		m_scratchVectorList.Add(new Vector3(potentialX_Up, potentialY_Down, potentialZ_Up));
		m_scratchVectorList.Add(new Vector3(potentialX_Up, potentialY_Down, potentialZ_Down));
		m_scratchVectorList.Add(new Vector3(potentialX_Down, potentialY_Up, potentialZ_Up));
		m_scratchVectorList.Add(new Vector3(potentialX_Down, potentialY_Up, potentialZ_Down));
		m_scratchVectorList.Add(new Vector3(potentialX_Down, potentialY_Down, potentialZ_Up));
		m_scratchVectorList.Add(new Vector3(potentialX_Down, potentialY_Down, potentialZ_Down));

		m_scratchVectorListIterator = m_scratchVectorList.GetEnumerator();
		// If every corner is blocked, bestVec stays the unsnapped location and FindGridNode
		// creates a node off the grid there.
		Vector3 bestVec = location;
		float bestDistance = float.PositiveInfinity;
		while (m_scratchVectorListIterator.MoveNext())
		{
			Vector3 currVec = m_scratchVectorListIterator.Current;
			Vector3 difference = currVec - location;
			float distance = difference.magnitude;
			// Only corners nearer than the current best are raycast; a corner is accepted if the
			// ray from location toward it, extended by kRayFatness, hits no terrain.
			if (distance < bestDistance)
			{
				difference.Normalize();

				bool hit = Physics.Raycast(location, difference, distance + TMCNavGridNode.kRayFatness, WorldManager.s_terrainLayerMask);
				if (!hit)
				{
					bestDistance = distance;
					bestVec = currVec;
				}
			}
		}
		
		return FindGridNode(bestVec);
	}

	public void UpdateQueries()
	{
		m_queryIterator = m_activeQueries.GetEnumerator();
		while (m_queryIterator.MoveNext())
		{
			TMCNavGridQuery navQuery = m_queryIterator.Current;
			// StepPathfindQuery returns false when a query is done. The loop ends after removing
			// it, so at most one query stops per call and any queries after it wait for the next
			// call.
			bool inProgress = navQuery.StepPathfindQuery(this);

			if (!inProgress)
			{
				// Close it down, no need to continue iterating
				StopQuery(navQuery);
				break; // WARN: Breaking here assumes StopQuery is the only thing that modifies this collection
			}
		}
	}

	
}
