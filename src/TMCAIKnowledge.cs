/*
 * Tracks an AI brain's nearby points of interest by measuring A* path lengths to them, one path
 * query at a time. AcknowledgePOI starts a query or queues the point, and POIQueryCallback records
 * the length. On each call, ThinkAboutKnowledge sends the closest usable point to the brain when
 * out of combat, then handles one queued point or re-checks one tracked point. InitKnowledge must
 * run first to set the brain and, when tracking is on, add the Seeker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

[System.Serializable]
public class TMCAIKnowledge
{
	[System.NonSerialized]
	private BrainComponentAI m_owningBrain;

	[System.NonSerialized]
	private Dictionary<TMCPointOfInterest, float> m_poiDistances = new Dictionary<TMCPointOfInterest, float>();
	// Done this way for load / save sorting things out
	private Dictionary<TMCPointOfInterest, float>.Enumerator m_poiDistancesIterator;

	// Done this way for load / save sorting things out
	private List<TMCPointOfInterest> m_trackedPOI = new List<TMCPointOfInterest>();
	/// <summary>
	/// Persistent cursor over m_trackedPOI. Every add or remove replaces it, because a List
	/// enumerator stops working once the list changes.
	/// </summary>
	private List<TMCPointOfInterest>.Enumerator m_trackedPOIIterator;

	[System.NonSerialized]
	private Queue<TMCPointOfInterest> m_poiAwaitingAcknowledgement = new Queue<TMCPointOfInterest>();

	[System.NonSerialized]
	private Seeker m_aStarSeeker;

	/// <summary>
	/// Point whose path query is in flight. While it is non-null, no new query starts until
	/// POIQueryCallback clears it.
	/// </summary>
	[System.NonSerialized]
	private TMCPointOfInterest m_pathQueryPOI;

	[Tooltip("You want this to be true for Old Pro in Redux")]
	[SerializeField]
	private bool m_trackPointsOfInterest = false;
	
	public void InitKnowledge( BrainComponentAI owningBrain )
	{
		m_owningBrain = owningBrain;
		
		if( m_trackPointsOfInterest )
		{
			// SkinnedMesh for animation events
			SkinnedMeshRenderer skinnedMesh = m_owningBrain.GetComponentInChildren<SkinnedMeshRenderer>();
			
			m_aStarSeeker = skinnedMesh.gameObject.AddComponent<Seeker>();
			m_aStarSeeker.startEndModifier.exactStartPoint = StartEndModifier.Exactness.SnapToNode;
			m_aStarSeeker.startEndModifier.exactEndPoint = StartEndModifier.Exactness.SnapToNode;
			
			m_aStarSeeker.saveGetNearestHints = true;
		}
	}
	
	public void ResetKnowledge()
	{
		if( m_trackPointsOfInterest )
		{
			// Of course this is a little overkill, but... eh
			m_poiDistances.Clear();
			
			m_poiAwaitingAcknowledgement.Clear();
			
			m_trackedPOI.Clear();
			m_trackedPOIIterator = m_trackedPOI.GetEnumerator();
		}
	}
	
	public void ThinkAboutKnowledge()
	{
		if( !m_trackPointsOfInterest )
		{
			return;
		}
		
		if( !m_owningBrain.IsInCombat() )
		{
			TMCPointOfInterest bestPoi = GetClosestRelevantPOI();
			
			if( bestPoi )
			{
				m_owningBrain.ReceiveBrainStim( new BrainStimPointOfInterest( bestPoi ) );
			}
		}
		
		// Only one query runs at a time, so nothing below starts while one is outstanding.
		if( null != m_pathQueryPOI )
		{
			return;
		}

		TMCPointOfInterest poi;

		// Queued acknowledgements take priority and are handled one per call. A point that can no
		// longer be frobbed is dropped without a query.
		if( m_poiAwaitingAcknowledgement.Count > 0 )
		{
			poi = m_poiAwaitingAcknowledgement.Dequeue();

			if( poi.CanBeFrobbed( m_owningBrain.m_body ) )
			{
				QueryPathDistanceToPOI( poi );
			}
			
			return;
		}

		if( !m_owningBrain.m_body.IsHorizontallyStill() )
		{
			GlobalManagers.GetInstance().m_NPCManager.EvaluatePointsOfInterest( m_owningBrain );
		}
		
		// Round-robin over tracked points, one per call. Points outside their broadcast radius
		// (compared squared, so radius 5 is checked against 25) or no longer frobbable are
		// dropped, and that drop restarts the cursor. Other points get a fresh path query.
		if( m_trackedPOIIterator.MoveNext() )
		{
			poi = m_trackedPOIIterator.Current;
			
			float distToPOI = ( poi.transform.position - m_owningBrain.transform.position ).sqrMagnitude;
			
			if( ( distToPOI > UtilityMethods.Square( poi.m_broadcastRadius ) ) || !poi.CanBeFrobbed( m_owningBrain.m_body ) )
			{
				UnRegisterTrackedPOI( poi );
			}
			else
			{
				QueryPathDistanceToPOI( poi );
			}
		}
		else
		{
			m_trackedPOIIterator = m_trackedPOI.GetEnumerator();
		}
	}

	/// <summary>
	/// Duplicates are ignored, so m_poiDistances never receives a second entry for the same point.
	/// </summary>
	void RegisterTrackedPOI( TMCPointOfInterest poi, float totalDistance )
	{
		if( m_trackedPOI.Contains( poi ) )
		{
			return;
		}
		
		m_poiDistances.Add( poi, totalDistance );
		
		m_trackedPOI.Add( poi );
		
		m_trackedPOIIterator = m_trackedPOI.GetEnumerator();
	}
	
	void UnRegisterTrackedPOI( TMCPointOfInterest poi )
	{
		m_poiDistances.Remove( poi );
		
		m_trackedPOI.Remove( poi );
		
		m_trackedPOIIterator = m_trackedPOI.GetEnumerator();
	}

	/// <summary>
	/// Picks the smallest recorded path length among frobbable points, skipping health points when
	/// health is full. Failed paths store infinity and never beat the starting infinity under the
	/// strict comparison. Returns null when no point qualifies.
	/// </summary>
	TMCPointOfInterest GetClosestRelevantPOI()
	{
		TMCPointOfInterest retVal = null;
		
		bool fullHealth = ( m_owningBrain.m_body.GetCurrentHealth() == m_owningBrain.m_body.GetMaxHealth() );
		
		float bestDistance = float.PositiveInfinity;

		m_poiDistancesIterator = m_poiDistances.GetEnumerator();

		while( m_poiDistancesIterator.MoveNext() )
		{
			TMCPointOfInterest poi = m_poiDistancesIterator.Current.Key;
			
			if( !poi.CanBeFrobbed( m_owningBrain.m_body ) )
			{
				continue;
			}
			
			if( fullHealth && poi.m_isHealth )
			{
				continue;
			}
			
			float poiDistance = m_poiDistancesIterator.Current.Value;
			
			if( poiDistance < bestDistance )
			{
				bestDistance = poiDistance;
				retVal = poi;
			}
		}
		
		return retVal;
	}
	
	/// <summary>
	/// Ignores points that are unusable, already queued, already measured or currently being
	/// measured.
	/// </summary>
	public void AcknowledgePOI( TMCPointOfInterest poi )
	{
		if( !poi.CanBeFrobbed( m_owningBrain.m_body ) )
		{
			return;
		}
		
		if( m_poiAwaitingAcknowledgement.Contains( poi ) )
		{
			return;
		}
		
		if( m_poiDistances.ContainsKey( poi ) )
		{
			return;
		}
		
		if( poi == m_pathQueryPOI )
		{
			return;
		}
		
		if( null == m_pathQueryPOI )
		{
			QueryPathDistanceToPOI( poi );
		}
		else
		{
			m_poiAwaitingAcknowledgement.Enqueue( poi );
		}
	}

	void QueryPathDistanceToPOI( TMCPointOfInterest poi )
	{
		m_pathQueryPOI = poi;
		
		m_aStarSeeker.StartPath( m_owningBrain.transform.position, poi.transform.position, POIQueryCallback );
	}
	
	void POIQueryCallback( Path p )
	{
		// Ignores a callback that arrives with no query pending.
		if( null == m_pathQueryPOI )
		{
			return;
		}
		
		// A failed path stores infinity, so the point stays tracked but is never chosen as
		// closest.
		float totalDistance = p.error ? float.PositiveInfinity : p.GetTotalLength();
		
		if( m_poiDistances.ContainsKey( m_pathQueryPOI ) )
		{
			m_poiDistances[ m_pathQueryPOI ] = totalDistance;
		}
		else
		{
			RegisterTrackedPOI( m_pathQueryPOI, totalDistance );
		}
		
		m_pathQueryPOI = null;
	}

	/// <summary>
	/// With tracking off, returns the squared straight-line distance to the body's collider centre
	/// rather than a path length. With tracking on, returns the stored path length, or infinity for
	/// points never measured.
	/// </summary>
	public float GetLastKnownPathingDistanceFromPOI( TMCPointOfInterest poi )
	{
		if( !m_trackPointsOfInterest )
		{
			return ( poi.transform.position - m_owningBrain.m_body.GetColliderCenter() ).sqrMagnitude;
		}

		float result;
		bool getResult = m_poiDistances.TryGetValue( poi, out result );

		if( !getResult )
		{
			return float.PositiveInfinity;
		}

		return result;
	}
}
