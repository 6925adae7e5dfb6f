using System;
using System.Collections.Generic;
using UnityEngine;

public class PatrolRoute : MonoBehaviour
{
    //! This disambiguates paths for creatures to follow
    #region Inspector Tweakables
    [Tooltip("Must be listed in forward order. Make sure there are no gaps")]
    public List<GameObject> m_waypoints = new List<GameObject>();  // In forward order, like PatrolType.OneWay.
    [Tooltip("From how far away can this route be adopted?")]
    public float m_adoptionRange = 88888;
    [SerializeField]
    [Tooltip("How does this route get to its next waypoint?")]
    PatrolType m_patrolType;  // Describes how a patroller gets to its next waypoint
    [SerializeField]
    [Tooltip("If the player is closer to an alternative route, then creatures will favor the alternative over this")]
    List<PatrolRoute> m_alternativeRoutes = new List<PatrolRoute>();
    [Tooltip("If list is empty, then this route is considered a universal acceptor for these specific NPCs")]
    [SerializeField]
    List<GameObject> m_NPCFilters = new List<GameObject>();
    [SerializeField]
    [Tooltip("If list is empty, then this route is considered a universal acceptor for NPCs with these GroupIDs")]
    List<GroupID> m_GroupIDFilters = new List<GroupID>();
    [SerializeField]
    [Tooltip("If list is empty, then this route is considered a universal acceptor for holders of these Movements")]
    List<MovementData> m_MovementFilters = new List<MovementData>();
    [Tooltip("If list is empty, then this route is considered a universal acceptor for holders of these Actions")]
    [SerializeField]
    List<ActionData> m_ActionFilters = new List<ActionData>();
    [Tooltip("If list is empty, then this route is considered a universal acceptor for holders of these Specials")]
    [SerializeField]
    List<SpecialData> m_SpecialFilters = new List<SpecialData>();
    #endregion
    #region Iterators
    //* Declaring all iterators to streamline garbage collection
    [NonSerialized] List<GameObject>.Enumerator m_waypointsIterator;
    [NonSerialized] List<PatrolRoute>.Enumerator m_alternativeRoutesIterator;
    [NonSerialized] List<GroupID>.Enumerator m_GroupIDFiltersIterator;
    [NonSerialized] List<SpecialData>.Enumerator m_SpecialFiltersIterator;
    #endregion Iterators

    // NOTE: A route is taken out of consideration if it has no waypoints,
    // an empty waypoint slot or repeated waypoints
    [NonSerialized] bool m_gotErrors = false;
    [NonSerialized] bool m_isRelevantToPlayer = true;
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    void CheckForErrors()
    {
        int numWaypoints = m_waypoints.Count;
        if (numWaypoints > 0)
        {
            for (int i = 0; i < numWaypoints; ++i)
            {
                GameObject waypoint = m_waypoints[i];

                // Catch missing waypoint
                if (null == waypoint)
                {
                    Debug.LogWarning("PatrolRoute " + base.gameObject.name + " has an empty slot in its waypoint list", this);
                    m_gotErrors = true;
                    return;
                }

                // Warn about repeated waypoints
                for (int j = i + 1; j < numWaypoints; ++j)
                {
                    GameObject repeatedWaypoint = m_waypoints[j];
                    if (waypoint == repeatedWaypoint)
                    {
                        Debug.LogWarning("PatrolRoute " + base.gameObject.name + " has duplicate waypoints: " + repeatedWaypoint.name, this);
                        m_gotErrors = true;
                        return;
                    }
                }
            }
        }
        else
        {
            if (Application.loadedLevelName != "5-MenuScreenRedux")
            {
                Debug.LogWarning("PatrolRoute " + base.gameObject.name + " has no waypoints and therefore no reason to exist", this);
                m_gotErrors = true;
            }
        }
    }



    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    void Awake()
    {
    }

    void Start()
    {
        GlobalManagers.GetInstance().m_PatrolRouteManager.RegisterPatrolRoute(this);

    }

    void OnDestroy()
    {
        if (GlobalManagers.AreShuttingDown())
        {
            return;
        }
        else
        {
            GlobalManagers.GetInstance().m_PatrolRouteManager.DeRegisterPatrolRoute(this);
        }
    }


    void OnDisable()
    {
        m_isRelevantToPlayer = false;
    }

    public void CheckForRelevanceToPlayer()
    {
        m_isRelevantToPlayer = true;

        // Stop doing this if there are no alternatives
        if (m_alternativeRoutes.Count == 0)
        {
            return;
        }

        Vector3 playerPosition = WorldManager.s_PlayerBody.transform.position;
        float sqrDistanceToPlayer = (playerPosition - this.transform.position).sqrMagnitude;

        m_alternativeRoutesIterator = m_alternativeRoutes.GetEnumerator();
        while (m_alternativeRoutesIterator.MoveNext())
        {
            PatrolRoute possibleAlternative = m_alternativeRoutesIterator.Current;
            if (!possibleAlternative.gameObject.activeInHierarchy)
            {
                continue;
            }

            float distanceToAlternative = (possibleAlternative.transform.position - playerPosition).sqrMagnitude;
            if (distanceToAlternative < sqrDistanceToPlayer)
            {
                m_isRelevantToPlayer = false;
                break;
            }
        }
    }

    public bool IsRelevantToPlayer()
    {
        return m_isRelevantToPlayer;
    }

    public bool IsCompatibleWithThisRoute(BodyComponentNPC npc)
    {
        // NOTE: Routes with errors are never adopted
        if (m_gotErrors)
        {
            return false;
        }

        // NOTE: This route isn't deemed relevant
        if (!m_isRelevantToPlayer)
        {
            return false;
        }

        // NOTE: We want compatible paths for the given NPC
        Vector3 npcPosition = npc.transform.position;        
        float distanceToRoute = (npcPosition - this.transform.position).sqrMagnitude;
        if (distanceToRoute > (m_adoptionRange * m_adoptionRange))
        {
            return false;
        }

        // Test if filters apply to this NPC
        if (m_NPCFilters.Count > 0 && !m_NPCFilters.Contains(npc.gameObject))
        {            
            return false;
        }

        BehaviorComCreature creatureBehaviorCapabilities = npc.GetBehaviorCapabilities(true) as BehaviorComCreature;

        // NOTE: Test whether or not this patrol accepts the given GroupID
        if (m_GroupIDFilters.Count > 0)
        {

            GroupID GroupIDFromBrain = npc.GetSelfIdentifierFromBody();

            bool foundCompatibleGroupID = false;

            m_GroupIDFiltersIterator = m_GroupIDFilters.GetEnumerator();
            while (m_GroupIDFiltersIterator.MoveNext())
            {
                GroupID specifiedGroup = m_GroupIDFiltersIterator.Current;
                if (null == specifiedGroup)
                {
#if UNITY_EDITOR
                    CheckForErrors();
#endif
                    continue;
                }

                if (specifiedGroup.IsCandidateWithinThisGroup(GroupIDFromBrain))
                {
                    foundCompatibleGroupID = true;
                    break;
                }
            }

            if (false == foundCompatibleGroupID)
            {
                return false;
            }
        }

        // Test whether or not this patrol accepts the given Movement
        if (m_MovementFilters.Count > 0)
        {
            if ((null == creatureBehaviorCapabilities.m_movementData) || !m_MovementFilters.Contains(creatureBehaviorCapabilities.m_movementData))
            {
                return false;
            }
        }

        // Test whether or not this patrol accepts the given Action
        if (m_ActionFilters.Count > 0)
        {
            if ((null == creatureBehaviorCapabilities.m_actionData) || !m_ActionFilters.Contains(creatureBehaviorCapabilities.m_actionData))
            {
                return false;
            }
        }

        // Test whether or not this patrol accepts the given Specials
        if (m_SpecialFilters.Count > 0)
        {
            bool foundCompatibleSpecial = false;

            m_SpecialFiltersIterator = m_SpecialFilters.GetEnumerator();
            while (m_SpecialFiltersIterator.MoveNext())
            {
                if (true == creatureBehaviorCapabilities.HasSpecial(m_SpecialFiltersIterator.Current))
                {
                    foundCompatibleSpecial = true;
                    break;
                }
            }

            if (!foundCompatibleSpecial)
            {
                return false;
            }
        }

        // For flyers we do not need a real "path to your destination"
        if (!npc.CanFly())
        {
            if (m_waypoints.Count == 0 || !UtilityMethods.CanPathAlongGround(npc.GetBrain(), m_waypoints[0].transform.position))
            {
                return false;
            }
        }

        return true;
    }

    public GameObject GetClosestWaypoint(BodyComponentNPC npc, out float distanceFromWaypoint)
    {
        Vector3 npcPosition = npc.transform.position;
        GameObject closestWaypoint = null;
        distanceFromWaypoint = Mathf.Infinity;
        m_waypointsIterator = m_waypoints.GetEnumerator();
        while (m_waypointsIterator.MoveNext())
        {
            GameObject waypoint = m_waypointsIterator.Current;
            if (null == waypoint)
            {
#if UNITY_EDITOR
                CheckForErrors();
#endif
                continue;
            }

            float distanceFromThisWaypoint = (waypoint.transform.position - npcPosition).magnitude;
            if (distanceFromThisWaypoint < distanceFromWaypoint)
            {
                closestWaypoint = waypoint;
                distanceFromWaypoint = distanceFromThisWaypoint;
            }
        }

        return closestWaypoint;
    }

    public GameObject GetNextWaypoint(GameObject currentWaypoint, ref bool bBackTracking)
    {
        // Assume nothing exists
        GameObject returnedWaypoint = null;

        int indexOfCallingWaypoint = 0;
        m_waypointsIterator = m_waypoints.GetEnumerator();
        while (m_waypointsIterator.MoveNext())
        {
            GameObject waypoint = m_waypointsIterator.Current;
            if (waypoint == currentWaypoint)
            {
                break;
            }

            indexOfCallingWaypoint++;
        }

        if (indexOfCallingWaypoint < m_waypoints.Count)
        {
            switch (m_patrolType)
            {
                // Example: First --> Second --> Third --> First
                case PatrolType.Loop:
                    {
                        indexOfCallingWaypoint = (1 + indexOfCallingWaypoint) % m_waypoints.Count;
                    }
                    break;

                // Example: First --> Second --> Third --> Second --> First --> Second
                case PatrolType.PingPong:
                    {
                        if (bBackTracking)
                        {
                            --indexOfCallingWaypoint;
                            if (indexOfCallingWaypoint < 0)
                            {
                                bBackTracking = false;
                                indexOfCallingWaypoint = Math.Min(1, m_waypoints.Count - 1);
                            }
                        }
                        else
                        {
                            ++indexOfCallingWaypoint;
                            if (indexOfCallingWaypoint >= m_waypoints.Count)
                            {
                                indexOfCallingWaypoint = Math.Max(0, m_waypoints.Count - 2);
                                bBackTracking = true;
                            }
                        }
                    }
                    break;

                // Example: First --> Second --> Third
                case PatrolType.OneWay:
                    {
                        indexOfCallingWaypoint = Math.Min(1 + indexOfCallingWaypoint, m_waypoints.Count - 1);
                    }
                    break;

                case PatrolType.Random:
                    {
                        int randomWaypointIndex = UnityEngine.Random.Range(0, m_waypoints.Count - 1);
                        if (randomWaypointIndex == indexOfCallingWaypoint)
                        {
                            randomWaypointIndex = (1 + randomWaypointIndex) % m_waypoints.Count;
                        }
                        indexOfCallingWaypoint = randomWaypointIndex;
                    }
                    break;
            }

            returnedWaypoint = m_waypoints[indexOfCallingWaypoint];
        }
        else
        {
            Debug.LogError("Somehow, waypoint" + currentWaypoint.ToString() + "got passed in that does not exist on this route: " + base.gameObject.ToString(), base.gameObject);
        }

        return returnedWaypoint;
    }

    public void SetupForRedux(BodyComponentNPC spawnedOwningCreature)
    {
        m_NPCFilters.Add(spawnedOwningCreature.gameObject);
        m_patrolType = PatrolType.PingPong;
    }

    public bool IsPatrolLoopOpen()
    {
        return !(PatrolType.Loop == m_patrolType);
    }

    public void CloseTheLoopForRedux()
    {
        if (m_waypoints.Count < 3)
        {
            return;
        }
        
        m_patrolType = PatrolType.Loop;
    }

    public void OpenTheLoopForRedux()
    {
        m_patrolType = PatrolType.PingPong;
    }

    public ReduxWaypoint GetLastReduxWaypoint()
    {
        int numWaypoints = m_waypoints.Count;
        UtilityMethods.Assert(numWaypoints > 0, "You promised me that Redux patrols would never be empty, Robin!", base.gameObject);

        GameObject lastWaypoint = m_waypoints[numWaypoints - 1];
        return lastWaypoint.GetComponent<ReduxWaypoint>();
    }

    public ReduxWaypoint AddReduxWaypointToEnd(IPool<GameObject> reduxWaypointPool, LineRenderer beamPrefab, Vector3 waypointPosition, Quaternion waypointRotation)
    {
        GameObject newWaypoint = reduxWaypointPool.Get();
        newWaypoint.transform.SetParent(this.transform);

        ReduxWaypoint reduxWaypoint = newWaypoint.GetComponent<ReduxWaypoint>();
        reduxWaypoint.OnAdd(this, waypointPosition, waypointRotation, beamPrefab);

        m_waypoints.Add(newWaypoint);

        return reduxWaypoint;
    }

    public ReduxWaypoint RemoveLastReduxWaypoint(IPool<GameObject> reduxWaypointPool)
    {
        int numWaypoints = m_waypoints.Count;
        UtilityMethods.Assert(numWaypoints > 0, "You promised me that Redux patrols would never be empty, Robin!", base.gameObject);

        if (numWaypoints > 1)
        {
            GameObject waypointToRemove = m_waypoints[numWaypoints - 1];

            m_waypoints.Remove(waypointToRemove);
            ReduxWaypoint reduxToRemove = waypointToRemove.GetComponent<ReduxWaypoint>();
            reduxToRemove.OnRemoval();
            reduxWaypointPool.Return(waypointToRemove);

            waypointToRemove = m_waypoints[numWaypoints - 2];
            return waypointToRemove.GetComponent<ReduxWaypoint>();
        }
        else
        {
            return m_waypoints[0].GetComponent<ReduxWaypoint>();
        }
    }

    public void ClearReduxRoute(IPool<GameObject> reduxWaypointPool)
    {
        m_waypointsIterator = m_waypoints.GetEnumerator();
        while (m_waypointsIterator.MoveNext())
        {
            ReduxWaypoint reduxWaypoint = m_waypointsIterator.Current.GetComponent<ReduxWaypoint>();
            reduxWaypoint.OnRemoval();
            reduxWaypointPool.Return(reduxWaypoint.gameObject);
        }

        m_waypoints.Clear();
    }
    public void ShowReduxConnections()
    {
        m_waypointsIterator = m_waypoints.GetEnumerator();
        while (m_waypointsIterator.MoveNext())
        {
            m_waypointsIterator.Current.GetComponent<ReduxWaypoint>().ShowWaypoint();
        }
    }

    public void HideReduxConnections()
    {
        m_waypointsIterator = m_waypoints.GetEnumerator();
        while (m_waypointsIterator.MoveNext())
        {
            m_waypointsIterator.Current.GetComponent<ReduxWaypoint>().HideWaypoint();
        }
    }

    public void MakeConnectionsActive()
    {
        m_waypointsIterator = m_waypoints.GetEnumerator();
        while (m_waypointsIterator.MoveNext())
        {
            m_waypointsIterator.Current.GetComponent<ReduxWaypoint>().MakeWaypointActive();
        }
    }

    public void MakeConnectionsDormant()
    {
        m_waypointsIterator = m_waypoints.GetEnumerator();
        while (m_waypointsIterator.MoveNext())
        {
            m_waypointsIterator.Current.GetComponent<ReduxWaypoint>().MakeWaypointDormant();
        }
    }

    // ******************** SAVE DATA Code ********************************
    protected static string CreateSaveTag(string savedInstanceID, string propertyName)
    {
        string uniqueSaveTag = savedInstanceID + ".Patrol." + propertyName;
        return uniqueSaveTag;
    }

    static List<Transform> s_scratchTransforms = new List<Transform>();
    public void SaveForRedux(ES2Writer activeWriter, string savedInstanceID)
    {
        activeWriter.Write<PatrolType>(m_patrolType, CreateSaveTag(savedInstanceID, "m_patrolType"));

        s_scratchTransforms.Clear();
        m_waypointsIterator = m_waypoints.GetEnumerator();
        while (m_waypointsIterator.MoveNext())
        {
            s_scratchTransforms.Add(m_waypointsIterator.Current.transform);
        }
        activeWriter.Write<Transform>(s_scratchTransforms, CreateSaveTag(savedInstanceID, "m_waypoints"));
    }

    public void PreLoadForRedux(IPool<GameObject> reduxWaypointPool)
    {
        ClearReduxRoute(reduxWaypointPool);
    }

    static List<Transform>.Enumerator s_scratchTransformsIterator;
    public void LoadForRedux(ES2Reader activeReader, string savedInstanceID, IPool<GameObject> reduxWaypointPool, LineRenderer beamPrefab)
    {
        UtilityMethods.SafeRead<PatrolType>(ref m_patrolType, activeReader, CreateSaveTag(savedInstanceID, "m_patrolType"));

        string saveTag = CreateSaveTag(savedInstanceID, "m_waypoints");
        if (activeReader.TagExists(saveTag))
        {
            List<Transform> transferData = activeReader.ReadList<Transform>(saveTag);

            s_scratchTransformsIterator = transferData.GetEnumerator();
            ReduxWaypoint newlyAdded = null;
            ReduxWaypoint priorToNewlyAdded = null;
            while (s_scratchTransformsIterator.MoveNext())
            {
                Transform wayPointTransform = s_scratchTransformsIterator.Current;
                newlyAdded = AddReduxWaypointToEnd(reduxWaypointPool, beamPrefab, wayPointTransform.position, wayPointTransform.rotation);

                if (null != priorToNewlyAdded)
                {
                    priorToNewlyAdded.UpdateVisibleBeam(newlyAdded.transform.position);
                }
                priorToNewlyAdded = newlyAdded;
            }

            if (null != newlyAdded && !IsPatrolLoopOpen())
            {
                newlyAdded.UpdateVisibleBeam(this.transform.position);
            }
        }
    }

    public void PostLoadForRedux() { }
}
