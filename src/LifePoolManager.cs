/*
 * Keeps the scene's traps, its life wells and one shared integer life reserve, and owns the pools
 * of decal, splatter, blocker and grid objects used to show traps. AwakenLifePools must run first,
 * since it creates the pools, spawns the sweeper object and caches the player script;
 * StartLifePools then registers the wells found in the loaded scene. AddTrap and RemoveTrap keep
 * the trap list and each trap's pooled grid object in step, and the query methods scan that list.
 * UpdateLifePoolManager runs each frame to move the sweeper, fire a delayed trap deactivation
 * check and refresh wells. Saving writes traps as parallel lists, and loading rebuilds them
 * through AddTrap after PreLoadGame has removed the existing ones.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LifePoolManager
{
    public const float kAllowedDistanceBetweenLifeGlobules = 0.75f;
    
	/// <summary>
	/// Starts at 1. AddCollectiveLifeReserve clamps it at zero and RemoveCollectiveLifeReserve
	/// never takes more than is held, while StartLifePools and LoadGame assign it directly.
	/// </summary>
	int m_collectiveLifeReserve = 1;
	/// <summary>
	/// Countdown in seconds that only runs while m_needToCheckForTrapDeactivation is set, and is
	/// reset to 0.5 each time it fires in UpdateLifePoolManager.
	/// </summary>
	float m_trapDeactivationCheckTimer = 0.5f;
    /// <summary>
    /// Enumerators are kept as fields and reset with GetEnumerator at the start of each loop;
    /// GetTargetedTrap and GetNearestTrap share the Targeted one.
    /// </summary>
    List<TrapObject>.Enumerator m_trapObjectsEnumeratorShouldBeTrapped;
    List<TrapObject>.Enumerator m_trapObjectsEnumeratorRepulsion;
    List<TrapObject>.Enumerator m_trapObjectsEnumeratorBlocked;
    List<TrapObject>.Enumerator m_trapObjectsEnumeratorTargeted;

    [SerializeField]
    private GameObject m_lifeDecalPrefab = null;
    [SerializeField]
    private GameObject m_splatterDecalPrefab = null;
    [SerializeField]
    private GameObject m_lifeCleanerPrefab = null;
    [SerializeField]
    private GameObject m_lifeBlockerPrefab = null;
    [SerializeField]
    private GameObject m_gridPrefab = null;
    [SerializeField]
    private GameObject m_energyWallPrefab = null;
    
    List<TrapObject> m_trapObjects = new List<TrapObject>();			// all active traps in current scene 
    List<TrapObject> m_trapSnapshot = new List<TrapObject>();			// temp collection to hold current traps when we iterate through them to remove them
	
    bool m_needToCheckForTrapDeactivation = false;
    [HideInInspector]
    public bool m_FirstTrapHasOccurred = false;

	List<TrapObject>.Enumerator m_trapObjectsIterator;

    [HideInInspector]
    public List<WellObjectScript> m_LifeWells = new List<WellObjectScript>();		// collection of all life wells for current scene
    List<WellObjectScript>.Enumerator m_LifeWellsIterator;
    /// <summary>
    /// Spawned once in AwakenLifePools; UpdateLifePoolManager moves it to each queued cleanup
    /// position in turn.
    /// </summary>
    GameObject m_NavMeshSweeper = null;
    [HideInInspector]
    public List<Vector3> m_CleanupPositions = new List<Vector3>();
    
    WellObjectScript m_CurrentWell;		// if there is a current well, it is stored here - if the player maintains proximity to a well, that can be considered their "current well"

	PlayerObjectScript m_PlayerScript;

    /// <summary>
    /// Recomputed on every UpdateLifePoolManager call; it is true when there are no visible wells
    /// at all, because 0 equals 0.
    /// </summary>
    bool m_areAllVisibleWellsActive = false;

    [HideInInspector]
    public IPool<GameObject> m_GridPool;

    [HideInInspector]
    public IPool<GameObject> m_DecalPool;

    [HideInInspector]
    public IPool<GameObject> m_SplatterPool;
    [HideInInspector]
    public IPool<GameObject> m_BloodDecorationPool;
    
    [HideInInspector]
    public IPool<GameObject> m_BlockerPool;

    //------This is for intializing and laying down pools right at the start of the game
    public void AwakenLifePools()
    {

        // Grid objects are taken one per trap in AddTrap, so that pool is sized 32 while the
        // others are sized 128; the blood decoration pool is built from the energy wall prefab.
        m_DecalPool = new GameObjectPool(m_lifeDecalPrefab,128);
        m_SplatterPool = new GameObjectPool(m_splatterDecalPrefab,128);
        m_BloodDecorationPool = new GameObjectPool(m_energyWallPrefab,128);
        m_BlockerPool = new GameObjectPool(m_lifeBlockerPrefab, 128);
        m_GridPool = new GameObjectPool(m_gridPrefab, 32);


        m_NavMeshSweeper = UnityEngine.Object.Instantiate(m_lifeCleanerPrefab,Vector3.zero,Quaternion.identity) as GameObject;
        // Requires a scene object named "Player" carrying PlayerObjectScript; SetCurrentWell and
        // PreLoadGame write to this cached script.
        m_PlayerScript = GameObject.Find("Player").GetComponent<PlayerObjectScript>();
        BloodDecals.InitializeDecals();
    }

    public void StartLifePools()
    {
        RegisterAllKnownWellsUponStartup();

        // For this body the starting reserve of 1 is replaced by 888.
        if (WorldManager.s_PlayerBody.IsSkyBastard())
        {
            m_collectiveLifeReserve = 888;
        }
    }


    private void RegisterAllKnownWellsUponStartup()
    {
        // Unity's FindObjectsOfTypeAll also returns assets and hidden objects, not only scene
        // instances, which is why the hideFlags checks below skip anything whose transform or
        // GameObject has flags set.
        WellObjectScript[] allWells = Resources.FindObjectsOfTypeAll(typeof(WellObjectScript)) as WellObjectScript[];

        for (int i = 0; i < allWells.Length; ++i)
        {
            WellObjectScript well = allWells[i];

            // Unity's bool conversion is false for destroyed objects as well as null ones.
            if (!well)
                continue;

            // filter out the prefabs
            if (well.transform.hideFlags != HideFlags.None)
                continue;

            GameObject wellGameObject = well.gameObject;
            if (wellGameObject.hideFlags != HideFlags.None)
                continue;

            RegisterWell(well);
        }
    }

    /// <summary>
    /// Keeps the manager and the player script pointing at the same well.
    /// </summary>
    public void SetCurrentWell(WellObjectScript well)
    {
        m_CurrentWell = well;
        m_PlayerScript.CurrentWell = well;
    }


	/// <summary>
	/// A negative amount subtracts and the result is clamped at zero: a reserve of 3 plus -5 gives
	/// 0.
	/// </summary>
	public void AddCollectiveLifeReserve( int lifeAmount )
	{
		m_collectiveLifeReserve += lifeAmount;
		if(m_collectiveLifeReserve < 0)
		{
			m_collectiveLifeReserve = 0;
		}
	}
	/// <summary>
	/// Returns what was actually removed: with a reserve of 3, a request for 5 removes 3 and
	/// returns 3. A negative request passes through Min unchanged, so -2 raises the reserve to 5
	/// and returns -2.
	/// </summary>
	public int RemoveCollectiveLifeReserve( int lifeAmount )
	{
		int leftOverAmount = Mathf.Min(m_collectiveLifeReserve,lifeAmount);
		m_collectiveLifeReserve -= leftOverAmount;
		
		return leftOverAmount;
	}
	public int GetCollectiveLifeReserve()
	{
		return m_collectiveLifeReserve;
	}

    /// <summary>
    /// Both conditions come from state: the flag from the last UpdateLifePoolManager, the reserve
    /// from the current value.
    /// </summary>
    public bool IsLifeReserveEffectivelyDepleted()
    {
        return m_areAllVisibleWellsActive && 0 == m_collectiveLifeReserve;
    }

    /// <summary>
    /// The trap joins the list before its pooled grid object is set up, and OnTrapAdd runs last
    /// with the grid object already attached. For a radius of 2.3, GridBounds and GridFalloff
    /// become 3 and m_FalloffDistace becomes 1.15. LoadGame passes a null trapAdder.
    /// </summary>
    public TrapObject AddTrap( PlayerObjectScript trapAdder, Vector3 trapPos, Vector3 averageNormal, Vector3 exactNormal, float trapRadius, int trapHealth )
    {
        TrapObject trap = new TrapObject(trapPos,averageNormal,exactNormal,trapRadius,trapHealth);
        m_trapObjects.Add(trap);              

        GameObject pooledTrapDecal = m_GridPool.Get();
        pooledTrapDecal.transform.position  = trapPos;

        DynamicGridMesh gridScript = pooledTrapDecal.GetComponent<DynamicGridMesh>();
        BloodPlaced bloodPlaced = pooledTrapDecal.GetComponent<BloodPlaced>();
        bloodPlaced.SpawnTrapDecal(trapPos,averageNormal,trapRadius);
        gridScript.GridBounds = Mathf.Ceil(trapRadius);
        gridScript.GridFalloff = Mathf.Ceil(trapRadius);
        gridScript.m_FalloffDistace = trapRadius * 0.5f;
        
        trap.m_GridObject = pooledTrapDecal;

        gridScript.GridGrowIn(trapRadius, trapPos);
        

        trap.OnTrapAdd(this,trapAdder);

        return trap;
    }

    /// <summary>
    /// Mirrors AddTrap: the trap leaves the list, is notified with the remover (null from
    /// SendAllLifeToWell and PreLoadGame), then its grid object is closed using the grid pool and
    /// its hole closed. List.Remove silently returns false for a trap not in the list, and the
    /// remaining steps still run.
    /// </summary>
    public void RemoveTrap( TrapObject trap, PlayerObjectScript trapRemover )
    {
        m_trapObjects.Remove(trap);       
        trap.OnTrapRemove(this,trapRemover);

        DynamicGridMesh trapGridMesh = trap.m_GridObject.GetComponent<DynamicGridMesh>();
        BloodPlaced bloodPlaced = trap.m_GridObject.GetComponent<BloodPlaced>();
        trapGridMesh.CloseTrap(m_GridPool);
        bloodPlaced.CloseHole();
        
    }

    /// <summary>
    /// Returns true at the first trap that holds the feet or the head in range and has no terrain
    /// between its surface and the body center; an empty trap list gives false.
    /// </summary>
    public bool ShouldBeTrapped( BodyComponent body )
    {
        Vector3 bodyTopPosition = body.GetBodyHeadTopPosition();
        Vector3 bodyCenterPosition = body.GetColliderCenter();
        Vector3 bodyBottomPosition = body.GetBodyFeetPosition();

        m_trapObjectsEnumeratorShouldBeTrapped = m_trapObjects.GetEnumerator();
		while( m_trapObjectsEnumeratorShouldBeTrapped.MoveNext() )
        {
            TrapObject trap = m_trapObjectsEnumeratorShouldBeTrapped.Current;

            // first check, Trapping is confirmed if either the body bottom or top are within the trap volume
            if (trap.IsWithinTrapRange(bodyBottomPosition) || trap.IsWithinTrapRange(bodyTopPosition))
            {
                // second check, if there is a direct trap to center of mass, then match is confirmed
                RaycastHit rch;
                // The 0.01 offset along the exact normal keeps the ray's start off the surface the
                // trap lies on.
                Vector3 trapPosition = trap.m_TrapLocation + trap.m_exactNormal * 0.01f;       // set trap position just slightly above trap surface
                Vector3 centerVector = bodyCenterPosition - trapPosition;

                // The ray length is the distance to the body center, so terrain beyond the body
                // does not count.
                if (!Physics.Raycast(trapPosition, centerVector, out rch, centerVector.magnitude, WorldManager.s_terrainLayerMask))
                {
                    return true;
                }
            }
        }

        return false;
    }
    
    /// <summary>
    /// Wells not flagged visible on the map are left out of both counts.
    /// </summary>
    public void GetNumActiveWells( out int numActiveWells, out int numWellsTotal )
    {
        numActiveWells = 0;
        numWellsTotal = 0;

		m_LifeWellsIterator = m_LifeWells.GetEnumerator();
		while(m_LifeWellsIterator.MoveNext())
		{
			WellObjectScript well = m_LifeWellsIterator.Current;

            if (!well.m_VisibleOnMap)
                continue;

            ++numWellsTotal;

            if (well.bWellActive)
                ++numActiveWells;
        }
    }
    
    /// <summary>
    /// Activates every registered well, hidden ones included.
    /// </summary>
    public void ActivateAllWells()
    {
		m_LifeWellsIterator = m_LifeWells.GetEnumerator();
		while(m_LifeWellsIterator.MoveNext())
		{
			WellObjectScript well = m_LifeWellsIterator.Current;
            well.ActivateWell();
        }
    }

    /// <summary>
    /// Duplicates are ignored, so save/load IDs are assigned once per well.
    /// </summary>
    public void RegisterWell( WellObjectScript well )
    {
        if(!m_LifeWells.Contains(well))
        {
            m_LifeWells.Add(well);

            //tell SaveLoadManager about this game object so we can save its trigger state
            GlobalManagers.GetInstance().m_SaveLoadManager.AssignSaveLoadIDsToGameObject(well.gameObject);
        }
    }

	public void SendAllLifeToWell()
    {
        // RemoveTrap removes from m_trapObjects, and changing a List while enumerating it throws
        // InvalidOperationException, so removal walks a copy instead.
        GatherSnapshotOfAllTraps(ref m_trapSnapshot);
		
		m_trapObjectsIterator = m_trapSnapshot.GetEnumerator();
		while(m_trapObjectsIterator.MoveNext())
		{
			RemoveTrap(m_trapObjectsIterator.Current, null);
		}
		
		m_trapObjects.Clear();

        // if we don't have a current well, bail out
        if (null == m_CurrentWell)
            return;
    }

    public bool HasRecallableTraps()
    {
        return m_trapObjects.Count > 0;
    }
    
    public void RecallAllTraps(bool doLifeSurge)
    {
        GatherSnapshotOfAllTraps(ref m_trapSnapshot);

		m_trapObjectsIterator = m_trapSnapshot.GetEnumerator();

        // The surge happens only when exactly one trap exists; with two traps both are removed and
        // no surge is sent. The surge uses the trap's location and health before it is removed.
        doLifeSurge &= (1 == m_trapSnapshot.Count);
        if (doLifeSurge)
        {
            TrapObject trapSource = m_trapSnapshot[0];
            WorldManager.s_PlayerFunctionsScript.BloodLine.BloodLineOn(trapSource.m_TrapLocation);
            WorldManager.s_PlayerFunctionsScript.BloodLine.SendLifeSurge(trapSource.m_TrapHealth, false);            
        }
        
		while(m_trapObjectsIterator.MoveNext())
		{
			// Unlike SendAllLifeToWell and PreLoadGame, the player script is passed as remover
			// here.
			RemoveTrap(m_trapObjectsIterator.Current, m_PlayerScript);
		}
		
		m_trapObjects.Clear();
    }
    /// <summary>
    /// Has no effect when there is no current well.
    /// </summary>
    public void SendDamageToWell(int DamageAmount)
    {
        if (null != m_CurrentWell)
        {
            m_CurrentWell.AddBlood(DamageAmount);
            m_CurrentWell.CheckLife();
        }
    }

    /// <summary>
    /// Only the current well is ever considered. It is returned when the camera looks toward its
    /// focal point within the 0.95 tolerance, the point lies in front of the camera, the well can
    /// start a drain or a fill, and the player has a clear line to it; otherwise null.
    /// </summary>
    public WellObjectScript ScanForWells( BodyComponentPlayer scanningPlayerBody )
    {        
        if (null == m_CurrentWell)
            return null;

        const float kDotProductTolerance = 0.95f;
        float squaredDistance;
        Vector3 wellFocalPosition = m_CurrentWell.GetFillDrainFocalPoint();
        float resultVal = UtilityMethods.RetractedDotProduct(WorldManager.s_worldCamera.transform, wellFocalPosition, 0.5f, out squaredDistance);

        // if the dot product between the vector from the camera to target object and the camera's look vector is less than some tolerance then return false
        if (resultVal < kDotProductTolerance )
            return null;

        Vector3 screenCoordinates = WorldManager.s_worldCamera.WorldToScreenPoint(wellFocalPosition);

        // A negative screen z means the point is behind the camera.
        if (screenCoordinates.z < 0f)
            return null;
        
        // confirm that well is currently in a state that can accommodate drain or fill operation
        Vector3 currentCameraPosition = WorldManager.s_worldCamera.transform.position;
        bool bNeedsToFill;
        // Because of short-circuiting, CanStartFill is called only when CanStartDrain is false;
        // null results only when neither is possible.
        if (!m_CurrentWell.CanStartDrain(currentCameraPosition) && !m_CurrentWell.CanStartFill(out bNeedsToFill))
        {
            return null;
        }

        RaycastHit rch;
        bool hasClearLine = UtilityMethods.HasClearLineFromSelfToTarget(scanningPlayerBody, m_CurrentWell.gameObject, false, out rch, false, WorldManager.s_playerSprayLayerMask );

        if( !hasClearLine )
            return null;

        return m_CurrentWell;
    }
  
    /// <summary>
    /// Only traps whose range contains the point compete, and the closest by squared distance to
    /// the trap location wins; null when none contain it. Squared distances keep the same order as
    /// real ones without a square root.
    /// </summary>
    public TrapObject GetTargetedTrap( Vector3 raycastHitLocation )
    {
        TrapObject nearestTrap = null;
        float minDist = float.PositiveInfinity;

        m_trapObjectsEnumeratorTargeted = m_trapObjects.GetEnumerator();
        while (m_trapObjectsEnumeratorTargeted.MoveNext())
        {
            TrapObject trap = m_trapObjectsEnumeratorTargeted.Current;

            if (!trap.IsWithinTrapRange(raycastHitLocation))
                continue;

            float dist = (raycastHitLocation - trap.m_TrapLocation).sqrMagnitude;

            if (dist < minDist)
            {
                nearestTrap = trap;
                minDist = dist;
            }
        }

        return nearestTrap;
    }

    /// <summary>
    /// No range check here, so any trap can win; null only for an empty list, and on a tie the
    /// first trap found is kept because of the strict comparison.
    /// </summary>
    public TrapObject GetNearestTrap( Vector3 location )
    {
        TrapObject nearestTrap = null;
        float minDist = float.PositiveInfinity;

        m_trapObjectsEnumeratorTargeted = m_trapObjects.GetEnumerator();
        while (m_trapObjectsEnumeratorTargeted.MoveNext())
        {
            TrapObject trap = m_trapObjectsEnumeratorTargeted.Current;
            
            float dist = (location - trap.m_TrapLocation).sqrMagnitude;

            if (dist < minDist)
            {
                nearestTrap = trap;
                minDist = dist;
            }
        }

        return nearestTrap;
    }

    /// <summary>
    /// Stops at the first trap the helper reports as crossed by the segment from the trap's
    /// location and radius.
    /// </summary>
    public bool IsBlockedByTrap( Vector3 from, Vector3 to )
    {
        bool ret = false;

        m_trapObjectsEnumeratorBlocked = m_trapObjects.GetEnumerator();
        while (m_trapObjectsEnumeratorBlocked.MoveNext())
        {
            TrapObject trap = m_trapObjectsEnumeratorBlocked.Current;

            if (UtilityMethods.DoesLineIntersectSphereApproximation(from, to, trap.m_TrapLocation, trap.m_TrapRadius))
            {
                ret = true;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns the single strongest horizontal push from any trap, not a sum. With trap radius 2
    /// and aura 0.5, the aura is raised to 1, the effective radius is 3, and a source 1.8 away is
    /// pushed with strength 1.2.
    /// </summary>
    public Vector3 CalculateRepulsionFromTraps( Vector3 sourceLocation, float repulsionAura )
    {
        repulsionAura = Mathf.Max(repulsionAura, 1f);

        Vector3 ret = Vector3.zero;

        m_trapObjectsEnumeratorRepulsion = m_trapObjects.GetEnumerator();
        while (m_trapObjectsEnumeratorRepulsion.MoveNext())
        {
            TrapObject trap = m_trapObjectsEnumeratorRepulsion.Current;

            RaycastHit rch;            
            Vector3 trapPosition = trap.m_TrapLocation + trap.m_exactNormal;       // set trap position just slightly above trap surface
            Vector3 df = (sourceLocation - trapPosition);
            float dfm = df.magnitude;
            float effectiveRadius = trap.m_TrapRadius + repulsionAura;
            // The distance is taken before y is zeroed, so it includes height while the push
            // direction stays horizontal; a source straight above the point flattens to zero and
            // Normalize leaves it zero, so no push results.
            df.y = 0f;

            if (dfm < effectiveRadius)
            {
                df.Normalize();
                float resultIntensity = effectiveRadius - dfm;
                Vector3 repulsion = resultIntensity * df;

                // as a second pass, we should raycast to make sure that we have clear line of sight
                if (repulsion.sqrMagnitude > ret.sqrMagnitude)
                {
                    bool rchResult = Physics.Raycast(trapPosition, df, out rch, dfm, WorldManager.s_attackLayerMaskIgnoreZapWall);

                    if (!rchResult)
                    {
                        ret = repulsion;
                    }
                }
            }
            
        }

        return ret;
    }

    /// <summary>
    /// Overwrites the caller's list with the current traps in list order.
    /// </summary>
    public void GatherSnapshotOfAllTraps( ref List<TrapObject> snapShot )
    {
        snapShot.Clear();
        
		m_trapObjectsIterator = m_trapObjects.GetEnumerator();
		while(m_trapObjectsIterator.MoveNext())
		{
            snapShot.Add(m_trapObjectsIterator.Current);
        }        
    }

    public void UpdateLifePoolManager( float deltaSeconds )
    {
        // service our nav mesh updates
        int numNavUpdates = m_CleanupPositions.Count;
        // One queued cleanup position is serviced per call, so three queued positions take three
        // frames.
        if (numNavUpdates > 0)
        {
            // move the refresh manager to this point, which will trigger the recalc
            Vector3 movementPosition = m_CleanupPositions[0];
            m_NavMeshSweeper.transform.position = movementPosition;
            m_CleanupPositions.RemoveAt(0);
        }

        if (m_needToCheckForTrapDeactivation)
        {
            m_trapDeactivationCheckTimer -= deltaSeconds;
            if (m_trapDeactivationCheckTimer < 0f)
            {
                m_trapDeactivationCheckTimer = 0.5f;
                m_needToCheckForTrapDeactivation = false;

                // should only do this under circumstances where we have a trap removal operation in progress say, from a liferain, for instance
                GlobalManagers.GetInstance().m_WorldManager.InduceTrapDeactivationCheck();
            }
        }
        
        int totalVisible = 0;
        int totalActiveAndVisible = 0;
		m_LifeWellsIterator = m_LifeWells.GetEnumerator();
		while(m_LifeWellsIterator.MoveNext())
		{
			WellObjectScript well = m_LifeWellsIterator.Current;

            if (!well.m_VisibleOnMap)
                continue;

            ++totalVisible;

            if (!well.bWellActive)
                continue;

            ++totalActiveAndVisible;
			// Only wells that are both visible and active receive the reserve value.
			well.UpdateVisibleLife(deltaSeconds,m_collectiveLifeReserve);				
		}

        // Visible but inactive wells make this false.
        m_areAllVisibleWellsActive = totalVisible == totalActiveAndVisible;
    }

    public string GetDebugInfoForLifePoolManager()
    {
        string ret = "=== LifePoolManager ===\n";

        ret += "\tLifeReserve: " + m_collectiveLifeReserve.ToString() + "\n";

        if (null == m_CurrentWell)
        {
            ret += "\tNo Current Well\n";
        }
        else
        {
            // Each branch ends the line with a newline after the area description or the hidden
            // marker.
            ret += "\tCurrentWell: " + m_CurrentWell.name;
            if (m_CurrentWell.m_VisibleOnMap)
                ret += " (" + m_CurrentWell.m_areaDescription + ")\n";
            else
                ret += " (Hidden From Map)\n";
        }

        return ret;
    }

    private static string CreateLifePoolSaveTag(string propertyName)
    {
        // Tags look like "LifePoolManager.numTraps".
        string outputString = "LifePoolManager." + propertyName;
        return (outputString);
    }

    public void SaveGame( ES2Writer activeWriter )
    {
        SaveLoadManager slm = GlobalManagers.GetInstance().m_SaveLoadManager;

        activeWriter.Write(m_collectiveLifeReserve, CreateLifePoolSaveTag("m_collectiveLife"));

        // Five parallel lists where index i in each belongs to the same trap; LoadGame relies on
        // that matching order.
        List<Vector3> trapPositions = new List<Vector3>();
        List<Vector3> trapAverageNormals = new List<Vector3>();
        List<Vector3> trapExactNormals = new List<Vector3>();
        List<float> trapRadii = new List<float>();
        List<int> trapHealth = new List<int>();

        int numTraps = m_trapObjects.Count;
		m_trapObjectsIterator = m_trapObjects.GetEnumerator();
		while( m_trapObjectsIterator.MoveNext() )
		{
			TrapObject trap = m_trapObjectsIterator.Current;

            trapPositions.Add(trap.m_TrapLocation);
            trapAverageNormals.Add(trap.m_averageNormal);
            trapExactNormals.Add(trap.m_exactNormal);
            trapRadii.Add(trap.m_TrapRadius);
            trapHealth.Add(trap.m_TrapHealth);
		}

        activeWriter.Write(trapPositions, CreateLifePoolSaveTag("trapPositions"));
        activeWriter.Write(trapAverageNormals, CreateLifePoolSaveTag("trapAverageNormals"));
        activeWriter.Write(trapExactNormals, CreateLifePoolSaveTag("trapExactNormals"));
        activeWriter.Write(trapRadii, CreateLifePoolSaveTag("trapRadii"));
        activeWriter.Write(trapHealth, CreateLifePoolSaveTag("trapHealth"));
        activeWriter.Write(numTraps, CreateLifePoolSaveTag("numTraps"));

        // Stays empty when there is no current well, which LoadGame reads as no well to restore.
        string currentWellIDString = string.Empty;
        if (null != m_CurrentWell)
        {
            currentWellIDString = slm.GetIDFromGameObject(m_CurrentWell.gameObject);
        }
        activeWriter.Write(currentWellIDString, CreateLifePoolSaveTag("currentWellID"));

        activeWriter.Write(m_FirstTrapHasOccurred, CreateLifePoolSaveTag("m_FirstTrapHasOccurred"));
    }

    /// <summary>
    /// Must run before LoadGame so the scene's traps and their grid objects are closed before the
    /// saved traps are added, and the current well is cleared on both manager and player.
    /// </summary>
    public void PreLoadGame()
    {
        // Loading a level where the game already exists, we need to make sure that the state is set up properly first
        // so first we should remove all traps to reset the LifePoolManager state before loading to a save game
        GatherSnapshotOfAllTraps(ref m_trapSnapshot);

        m_trapObjectsIterator = m_trapSnapshot.GetEnumerator();

        while (m_trapObjectsIterator.MoveNext())
        {
            RemoveTrap(m_trapObjectsIterator.Current, null);
        }

        m_trapObjects.Clear();

        m_CurrentWell = null;
        m_PlayerScript.CurrentWell = null;
    }

    public void LoadGame( ES2Reader activeReader )
    {        
        SaveLoadManager slm = GlobalManagers.GetInstance().m_SaveLoadManager;

        List<Vector3> trapPositions= activeReader.ReadList<Vector3>(CreateLifePoolSaveTag("trapPositions"));
        List<Vector3> trapAverageNormals = activeReader.ReadList<Vector3>(CreateLifePoolSaveTag("trapAverageNormals"));
        List<Vector3> trapExactNormals = activeReader.ReadList<Vector3>(CreateLifePoolSaveTag("trapExactNormals"));
        List<float> trapRadii = activeReader.ReadList<float>(CreateLifePoolSaveTag("trapRadii"));
        List<int> trapHealth = activeReader.ReadList<int>(CreateLifePoolSaveTag("trapHealth"));
        // numTraps is only logged; the rebuild loop follows the length of trapPositions and
        // indexes the other lists with the same index.
        int numTraps = activeReader.Read<int>(CreateLifePoolSaveTag("numTraps"));
        Debug.Log(numTraps);
        // The trap list is replaced with a fresh list before AddTrap appends the restored traps.
        m_trapObjects = new List<TrapObject>(32);
        for (int i = 0; i < trapPositions.Count; ++i )
        {
            AddTrap(null, trapPositions[i], trapAverageNormals[i], trapExactNormals[i], trapRadii[i], trapHealth[i]);
        }

        // Read after the traps are rebuilt, so it overwrites whatever value was held.
        m_collectiveLifeReserve = activeReader.Read<int>(CreateLifePoolSaveTag("m_collectiveLife"));

        string currentWellIDString = activeReader.Read<string>(CreateLifePoolSaveTag("currentWellID"));

        // The current well is restored only when the ID is non-empty and resolves to an existing
        // object.
        if (currentWellIDString.Length > 0)
        {
            GameObject currentWellObject = slm.GetGameObjectFromID(currentWellIDString);
            if (null != currentWellObject)
            {
                SetCurrentWell(currentWellObject.GetComponent<WellObjectScript>());
            }
        }

        m_FirstTrapHasOccurred = activeReader.Read<bool>(CreateLifePoolSaveTag("m_FirstTrapHasOccurred"));
    }

    /// <summary>
    /// Call after LoadGame, which is what sets the current well checked here.
    /// </summary>
    public void PostLoadGame()
    {
        if( null != m_CurrentWell )
        {
            // deferred this so that well bodycomps are constructed first and the warp-in effect is initiated
            m_CurrentWell.CheckLife();
        }
    }
}
