/*
 * Keeps a duplicate-free list of patrol routes, finds the nearest route an NPC can use, and
 * spreads player-relevance checks across calls by examining one route per update.
 */
using UnityEngine;
using System.Collections.Generic;

public class PatrolRouteManager
{
	List<PatrolRoute>.Enumerator m_patrolRoutesNearestRouteIterator;
	List<PatrolRoute>.Enumerator m_patrolRoutesUpdateIterator;

	[SerializeField]
	List<PatrolRoute> m_patrolRoutes = new List<PatrolRoute>();

	public PatrolRouteManager()
	{
		m_patrolRoutesUpdateIterator = m_patrolRoutes.GetEnumerator();
	}
	public void RegisterPatrolRoute(PatrolRoute pr)
	{
		if(!m_patrolRoutes.Contains(pr))
		{
			m_patrolRoutes.Add(pr);
			// A List enumerator taken before Add would throw on its next MoveNext, so a fresh one
			// restarts the update cycle from the first route.
			m_patrolRoutesUpdateIterator = m_patrolRoutes.GetEnumerator();
		}
	}
	public void DeRegisterPatrolRoute(PatrolRoute pr)
	{
		if(m_patrolRoutes.Contains(pr))
		{
			m_patrolRoutes.Remove(pr);
			m_patrolRoutesUpdateIterator = m_patrolRoutes.GetEnumerator();
		}
	}
	/// <summary>
	/// Returns null with a null waypoint when no route is compatible; on equal distances the
	/// earlier-registered route wins because the comparison is strict.
	/// </summary>
	public PatrolRoute GetNearestCompatibleRoute(BodyComponentNPC npc, out GameObject closestWaypoint)
	{
		PatrolRoute returnRoute = null;
		closestWaypoint = null;
		float smallestDistance = float.PositiveInfinity;
		m_patrolRoutesNearestRouteIterator = m_patrolRoutes.GetEnumerator();
		while(m_patrolRoutesNearestRouteIterator.MoveNext())
		{
			PatrolRoute candidateRoute = m_patrolRoutesNearestRouteIterator.Current;
			if(candidateRoute.IsCompatibleWithThisRoute(npc))
			{
				float candidateDistance;
				GameObject closest = candidateRoute.GetClosestWaypoint(npc,out candidateDistance);
				if(candidateDistance < smallestDistance)
				{
					returnRoute = candidateRoute;
					closestWaypoint = closest;
					smallestDistance = candidateDistance;
				}
			}
		}
		return returnRoute;
	}
	public void UpdatePatrolRouteManager()
	{
		if(m_patrolRoutesUpdateIterator.MoveNext())
		{
			PatrolRoute curRoute = m_patrolRoutesUpdateIterator.Current;
			if(curRoute.gameObject.activeInHierarchy)
			{
				curRoute.CheckForRelevanceToPlayer();
			}
		}
		else
		{
			// Reaching the end only resets the cycle, so this call checks no route.
			m_patrolRoutesUpdateIterator = m_patrolRoutes.GetEnumerator();
		}
	}
}
