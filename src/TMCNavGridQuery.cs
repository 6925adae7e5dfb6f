/*
 * Runs a best-first search across a nav grid a little at a time, so a route can be found over
 * several frames. The open list is kept sorted by estimated total cost, and each step expands its
 * cheapest node. A step stops early when a clear straight sweep to the destination exists. A query
 * ends as Success, Failed, TooManySteps or cancelled, and the callback fires once with the query's
 * own path list, which the next InitPathfindQuery clears. The step budget persists across queries:
 * it grows after each overrun and returns to base on success.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stepwise best-first route search over an TMCNavGrid. Call InitPathfindQuery, then
/// StepPathfindQuery once per step until it returns false. The result comes back through the
/// completion callback.
/// </summary>
public class TMCNavGridQuery {

    /// <summary>
    /// Search-tree entry for one grid node. It holds the cost paid so far, the heuristic estimate,
    /// their sum used for ordering, and a back link for rebuilding the path.
    /// </summary>
    private class QueryNode : System.IComparable<QueryNode> {

        public QueryNode ( TMCNavGridNode graphNode , float givenCost , float heuristicCost , QueryNode precedingNode ) {

            m_graphNode = graphNode;
            m_givenCost = givenCost;
            m_heuristicCost = heuristicCost;
            m_finalCost = givenCost + heuristicCost;
            m_precedingNode = precedingNode;
        }

        /// <summary>
        /// Orders by final cost only, so List.Sort puts the cheapest estimate at index 0.
        /// </summary>
        public int CompareTo(QueryNode other) {

            int compareResult = m_finalCost.CompareTo( other.m_finalCost );            

            return compareResult;
        }
        

        public readonly TMCNavGridNode             m_graphNode; 
        public QueryNode                    m_precedingNode;
        public float                        m_givenCost;
        public readonly float               m_heuristicCost;
        public float                        m_finalCost;
    }

    public enum PathfindQueryState {
        Uninitialized ,
        Searching ,
        Success ,
        Failed ,
        TooManySteps
    }


	public delegate void CompletionCallback(PathfindQueryState queryState, List<Vector3> pathResult);

    private const float kBaseMaxQuerySteps = 88f;

    private readonly CompletionCallback          m_completionCallback;
    private List<Vector3>           m_pathResult        = new List<Vector3>();

    private PathfindQueryState      m_queryState;
    private int                     m_numSteps;

    private Vector3                 m_startingPosition;
    private Vector3                 m_destinationPosition;

    /// <summary>
    /// Not reset by InitPathfindQuery; only a successful query brings it back to 88.
    /// </summary>
    private float                   m_maxQuerySteps = kBaseMaxQuerySteps;
    private List<QueryNode>         m_openList  = new List<QueryNode>();
    private List<QueryNode>         m_closedList    = new List<QueryNode>();

    private List<QueryNode>.Enumerator  m_queryNodeIterator;

    public TMCNavGridQuery(CompletionCallback completionCallback ) {

        m_completionCallback        = completionCallback;
    }

    public void InitPathfindQuery ( TMCNavGrid navGrid , Vector3 start , Vector3 destination ) {

        m_numSteps                  = 0;
        m_startingPosition          = start;
        m_destinationPosition       = destination;

        TMCNavGridNode startNode       = navGrid.GetNearestGridNode( start);

        m_queryState = PathfindQueryState.Searching;

        m_pathResult.Clear();
        m_openList.Clear();
        m_closedList.Clear();

        // The start node's heuristic uses a zero offset from the start, which Normalize leaves as
        // zero, so its estimate is the plain distance.
        var heuristicCost = CalculateHeuristicCost( startNode.GetGridNodePosition() );
        m_openList.Add( new QueryNode( startNode , 0f , heuristicCost , null ) );
    }
    
    public void CancelQuery () {

        if ( m_queryState == PathfindQueryState.Searching ) {

            m_queryState = PathfindQueryState.Uninitialized;
			m_completionCallback.Invoke( m_queryState , m_pathResult );            
        }
    }

    /// <summary>
    /// Scales the straight distance by how well the step from the start lines up with the remaining
    /// direction to the destination. For a distance of 10 this gives -70 when the two directions
    /// match, 10 when they are perpendicular, and 90 when they are opposite, so nodes heading
    /// toward the goal are strongly preferred.
    /// </summary>
    private float CalculateHeuristicCost(Vector3 nodePosition)
    {

		var directDistance = GetPathCost( nodePosition , m_destinationPosition );
                
		var vectorToDestination = m_destinationPosition - nodePosition;
		var vectorToCurrentNodeFromStart = nodePosition - m_startingPosition;
        
		vectorToCurrentNodeFromStart.Normalize();
		vectorToDestination.Normalize();

		var outOfWayness = Vector3.Dot( vectorToCurrentNodeFromStart , vectorToDestination );

		directDistance -= 8 * directDistance * outOfWayness;
		
        return directDistance;
    }

    /// <summary>
    /// Linear scan comparing grid nodes by reference; it uses the shared iterator field, so it must
    /// not run inside another loop over that field.
    /// </summary>
    private QueryNode FindInList(TMCNavGridNode nodeToFind, List<QueryNode> listToSearch) {
        
        m_queryNodeIterator = listToSearch.GetEnumerator();

        while ( m_queryNodeIterator.MoveNext() ) {
        
            QueryNode curQueryNode = m_queryNodeIterator.Current;
            
			if (curQueryNode.m_graphNode == nodeToFind) {
                
                return ( curQueryNode );
            }
        }

        return (null);
	}

    private float GetPathCost( Vector3 sourcePosition , Vector3 destinationPosition ) {

		var vectorBetweenNodes = destinationPosition - sourcePosition;
		return ( vectorBetweenNodes.magnitude );
	}

    private void BuildSolutionPath(QueryNode finalNode) {

		// Walks back links from the final node and inserts each position at the front, so the path
		// runs from the start node to finalNode.
		for ( QueryNode curNode = finalNode ; curNode != null ; curNode = curNode.m_precedingNode ) {
			m_pathResult.Insert(0, curNode.m_graphNode.GetGridNodePosition());
		}
	}

    public bool StepPathfindQuery ( TMCNavGrid navGrid ) {

		// Uninitialized, the enum's default, and any finished state return false without calling
		// the callback again.
		if ( m_queryState != PathfindQueryState.Searching ) {
			return ( false );
		}

		if (m_openList.Count == 0) {

			m_queryState = PathfindQueryState.Failed;
			m_completionCallback.Invoke( m_queryState , m_pathResult );            
			return ( false );
		}

		// Checked before expanding, so with the base budget of 88 the 89th expansion never
		// happens. The partial path leads to the middle entry of the sorted open list, e.g. index
		// 3 of 7. The budget then grows by 88 for the next query.
		if (m_numSteps > m_maxQuerySteps) {
			int halfNodeCount = m_openList.Count / 2;
			BuildSolutionPath(m_openList[halfNodeCount]);
			m_maxQuerySteps += kBaseMaxQuerySteps;
			
			m_queryState = PathfindQueryState.TooManySteps;
			m_completionCallback.Invoke( m_queryState , m_pathResult );
			return (false);
		}


		QueryNode curQueryNode = m_openList[0];
		m_openList.RemoveAt(0);
		m_closedList.Add(curQueryNode);

		TMCNavGridNode curNode = curQueryNode.m_graphNode;
		var curPosition = curNode.GetGridNodePosition();

		
		// Test for straight-line path
		var directionToDestination = m_destinationPosition - curPosition;
		var distanceToDestination = directionToDestination.magnitude;
		directionToDestination.Normalize();
		// The sweep starts one sphere radius behind the node, along the direction to the
		// destination, and covers the full distance to it.
		Ray directPathToDestination = new Ray( curPosition - TMCNavGridNode.kRayFatness * directionToDestination , directionToDestination );

		var canTakeDirectPath = ! Physics.SphereCast( directPathToDestination , TMCNavGridNode.kRayFatness , distanceToDestination , WorldManager.s_terrainLayerMask );
		if ( canTakeDirectPath ) {

			BuildSolutionPath(curQueryNode);
			// The destination itself is appended after the node chain, so the last leg is the
			// clear straight sweep just tested.
			m_pathResult.Add( m_destinationPosition );
			m_maxQuerySteps = kBaseMaxQuerySteps;

			m_queryState = PathfindQueryState.Success;
			m_completionCallback.Invoke( m_queryState , m_pathResult );
			return ( false );
		}


		var adjacentNodesCount = curNode.GetNumAdjacentNodes();
					
		bool hasQueryNodesChanged = false;

		for ( int curAdjacentNodeIndex = 0 ; curAdjacentNodeIndex < adjacentNodesCount ; curAdjacentNodeIndex ++ ) {

			var curGraphAdjacentNode = curNode.GetAdjacentNode(curAdjacentNodeIndex);

			if (curGraphAdjacentNode == null) {
				continue;
			}

			// Nodes already expanded are never reconsidered, even if a cheaper route to them turns
			// up later.
			if ( FindInList(curGraphAdjacentNode, m_closedList) != null) {
				continue;
			}

			var adjacentNodePosition = curGraphAdjacentNode.GetGridNodePosition();
			float cost = curQueryNode.m_givenCost + GetPathCost(curPosition, adjacentNodePosition);
			
			Debug.DrawLine( curPosition , adjacentNodePosition , Color.green );


			// Check for existing query nodes at that position in the tree
			QueryNode existingQueryNode = FindInList(curGraphAdjacentNode, m_openList);
			bool foundExistingQueryNode = ! ( null == existingQueryNode );
			if (foundExistingQueryNode) {
				

				if (cost < existingQueryNode.m_givenCost) {
					// Reached more cheaply through the current node, so reroute it
					existingQueryNode.m_givenCost    = cost;
					// Only the cost paid so far changes; the stored heuristic is kept, and the
					// list is re-sorted below.
					existingQueryNode.m_finalCost    = cost + existingQueryNode.m_heuristicCost;
					existingQueryNode.m_precedingNode         = curQueryNode;

					hasQueryNodesChanged = true;
				}
			} else {
				
				// Calculate heuristic cost
				var heuristicCost = CalculateHeuristicCost(adjacentNodePosition);
				
				// Construct new query node 
				QueryNode curChildQueryNode = new QueryNode(curGraphAdjacentNode, cost, heuristicCost, curQueryNode);
				m_openList.Add(curChildQueryNode);
				hasQueryNodesChanged = true;
			}
		}

		if ( hasQueryNodesChanged ) {
			
			// Added children, resort list
			m_openList.Sort();
		}

		// Counted only for steps that expand a node; the terminal branches above return before
		// this.
		m_numSteps++;

		return ( true );
	}

    /// <summary>
    /// While searching, labels every open node in the world with its sort index and final cost. It
    /// always returns the state name and steps used against the current budget.
    /// </summary>
    public string GetNavGridQueryDebugInfo() {

		if ( m_queryState == PathfindQueryState.Searching ) {

			m_queryNodeIterator = m_openList.GetEnumerator();
			int debugNodeCount = 0;
			while ( m_queryNodeIterator.MoveNext() ) {

				var nextNode = m_queryNodeIterator.Current;

				var debugLineToAsk = "[" + debugNodeCount.ToString() + "]" + nextNode.m_finalCost.ToString();
				++debugNodeCount;

				UtilityMethods.DrawTextInWorld( WorldManager.s_worldCamera , nextNode.m_graphNode.GetGridNodePosition() , debugLineToAsk , Color.green );
			}
		}

		var returnMessage =  m_queryState.ToString() + ": " + m_numSteps.ToString() + "/" + m_maxQuerySteps.ToString() + " steps";
		return ( returnMessage );
    }
}
