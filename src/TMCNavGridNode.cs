/*
 * Represents one grid node whose six axis neighbours are discovered lazily. The first request for
 * a direction sphere-casts against terrain one grid step along that axis, and if the way is clear
 * it asks the owning grid for the node there. The result, a neighbour or null, is cached per
 * direction in an array indexed by the Adjacency enum's integer value.
 */
using UnityEngine;

public class TMCNavGridNode {
	
	public static float kRayFatness = 1.0f;
	
	public Vector3 GetGridNodePosition() { return m_gridNodePosition; }
	private readonly Vector3 m_gridNodePosition; // Absolute Coordinates
	
	class AdjacentNodeInfo
	{
		public TMCNavGridNode m_adjacentNode;
		public bool m_raycastConfirmed;
	}
	/// <summary>
	/// One entry per Adjacency value; GetAdjacentNode casts its index straight to Adjacency, so
	/// indices run from 0 to 5.
	/// </summary>
	private AdjacentNodeInfo[] m_adjacentNodes = UtilityMethods.CreatePopulatedArray<AdjacentNodeInfo>(System.Enum.GetValues(typeof(Adjacency)).Length, () => {return new AdjacentNodeInfo();});

	private readonly TMCNavGrid m_owningNavGrid;

	public TMCNavGridNode(TMCNavGrid owningNavGrid, Vector3 gridNodePosition)
	{
		m_owningNavGrid = owningNavGrid;
		m_gridNodePosition = gridNodePosition;
		// Leave references to other nodes uninitialized
	}

	public int GetNumAdjacentNodes()
	{
		return System.Enum.GetValues(typeof(Adjacency)).Length;
	}

	private static Vector3 GetAdjacentDirection(Adjacency adjacency)
	{
		switch (adjacency)
		{
		case Adjacency.PositiveX:
			return Vector3.right;
		case Adjacency.PositiveY:
			return Vector3.up;
		case Adjacency.PositiveZ:
			return Vector3.forward;
		case Adjacency.NegativeX:
			return Vector3.left;
		case Adjacency.NegativeY:
			return Vector3.down;
		case Adjacency.NegativeZ:
			return Vector3.back;
		default:
			return Vector3.zero;
		}
	}

	private static Adjacency GetInverseAdjacency(Adjacency adjacency)
	{
		switch (adjacency)
		{
		case Adjacency.PositiveX:
			return Adjacency.NegativeX;
		case Adjacency.PositiveY:
			return Adjacency.NegativeY;
		case Adjacency.PositiveZ:
			return Adjacency.NegativeZ;
		case Adjacency.NegativeX:
			return Adjacency.PositiveX;
		case Adjacency.NegativeY:
			return Adjacency.PositiveY;
		case Adjacency.NegativeZ:
			return Adjacency.PositiveZ;
		default:
			return Adjacency.PositiveY;
		}
	}
	
	/// <summary>
	/// Marks a direction as already confirmed with the given neighbour, so a later GetAdjacentNode
	/// returns it without casting.
	/// </summary>
	private void ReciprocateAdjacency(Adjacency adjacency, TMCNavGridNode confirmedNode)
	{
		AdjacentNodeInfo adjacentNodeInfo = m_adjacentNodes[(int)adjacency];
		adjacentNodeInfo.m_raycastConfirmed = true;
		adjacentNodeInfo.m_adjacentNode = confirmedNode;
	}
	
	public TMCNavGridNode GetAdjacentNode(int i)
	{
		AdjacentNodeInfo adjacentNodeInfo = m_adjacentNodes[i];
		if (!adjacentNodeInfo.m_raycastConfirmed)
		{
			// We haven't tried to confirm this adjacency yet, so cast along the grid direction
			Vector3 adjacencyVector = GetAdjacentDirection((Adjacency)i);
			Vector3 attemptVector = m_gridNodePosition + TMCNavGrid.kGridSize*adjacencyVector;

			// The ray starts kRayFatness behind the node and runs kRayFatness + kGridSize with
			// radius kRayFatness; with 1 and 8 it spans from 1 unit behind to 8 units ahead, the
			// whole step.
			Ray ray = new Ray(m_gridNodePosition - kRayFatness*adjacencyVector, adjacencyVector);
			bool hit = Physics.SphereCast(ray, kRayFatness, kRayFatness + TMCNavGrid.kGridSize, WorldManager.s_terrainLayerMask);
			if (!hit)
			{
				// Node is confirmed, include it in adjacency network
				adjacentNodeInfo.m_adjacentNode = m_owningNavGrid.FindGridNode(attemptVector);
			}

			// Either way we attempted to cast a ray, so we don't need to do this again
			adjacentNodeInfo.m_raycastConfirmed = true;
		}
		// Null means blocked, and a blocked direction is never cast again, even if the terrain
		// changes later.
		return adjacentNodeInfo.m_adjacentNode;
	}

	private enum Adjacency
	{
		PositiveX,
		PositiveY,
		PositiveZ,
		NegativeX,
		NegativeY,
		NegativeZ,
	}
}
