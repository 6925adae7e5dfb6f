/*
 * Keeps a registry of NPC bodies and runs shared queries over it: stimulus broadcasts, ally
 * targeting and summoning, chain-fill scans, perception sweeps, bulk teardown and save/load of
 * runtime-spawned creatures. AwakenNPCManager has to run first, because it builds the waypoint
 * pool that the apple methods pass to the AllyRoute. UpdateNPCManager is the per-frame driver:
 * each call lets one registered brain think, advances nav grid queries and retires a far waypoint.
 * Bodies, points of interest, teleporters, formations and group-think owners each live in their
 * own collection, filled by paired register and unregister calls, and the loops walk them through
 * enumerator fields kept on the instance. Around a load, PreLoadGame clears creatures that have no
 * save ID, LoadGame recreates them from the save and PostLoadGame finishes them, so the three must
 * run in that order.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class NPCManager
{
	
    //Public Fields
    [Tooltip("Maximum number of waypoints the player can place")]
    public int m_maxAllyWaypoints = 3;
    /// <summary>
    /// ScanForApple also adds this to a brain's sight distance to get the radius in which it can
    /// find a waypoint.
    /// </summary>
    [Tooltip("How far away a player can place ally waypoints")]
    public float m_allyWaypointPlacementRange = 50f;
    public LineRenderer m_allyWaypointBeam;
    [Tooltip("This is an object attached to anyone infected with parasite")]
    public GameObject m_parasiteAttachment;
    public LineRenderer m_groupThinkBeam;
    //Private Fields
    [SerializeField] private GameObject          m_allyWaypointPrefab = null;
    /// <summary>
    /// PruneFarAllyWaypoints compares the squared distance to the player against the square of this
    /// value.
    /// </summary>
    [Tooltip("Waypoints will disappear if the player gets this far away from them")]
    [SerializeField] private float               m_allyWaypointExpirationRange = 60f;
	/// <summary>
	/// Round-robin cursor for UpdateNPCManager. It is replaced whenever the body list changes,
	/// because a List enumerator throws on MoveNext once its list has been modified.
	/// </summary>
	[System.NonSerialized] private List<BodyComponentNPC>.Enumerator m_npcIterator;
    [System.NonSerialized] private List<BodyComponentNPC> m_RegisteredNPCBodies = new List<BodyComponentNPC>();
	[System.NonSerialized] private Dictionary<GroupIDCreature, BehaviorComCreature>.Enumerator m_GroupThinkOwnersIterator;
    /// <summary>
    /// Maps a creature group ID to the behavior that owns that group's group think. Keys are
    /// unique, so each ID has at most one owner.
    /// </summary>
    [System.NonSerialized] private Dictionary<GroupIDCreature, BehaviorComCreature> m_GroupThinkOwners = new Dictionary<GroupIDCreature, BehaviorComCreature>();
	[System.NonSerialized] private List<TMCPointOfInterest>.Enumerator m_pointOfInterestIterator;
	[System.NonSerialized] private List<TMCPointOfInterest> m_pointOfInterestList = new List<TMCPointOfInterest>();
	/// <summary>
	/// Maps each formation target object to the brains formed up on it. A list stays in the map
	/// even after its last brain is removed.
	/// </summary>
	[System.NonSerialized] private Dictionary<GameObject,List<BrainComponentAI>> m_trackedFormations = new Dictionary<GameObject, List<BrainComponentAI>>();
	[System.NonSerialized] private List<SpecialAttributeTeleportOther>.Enumerator m_trackedTeleportersIterator;
	/// <summary>
	/// Registration order decides which teleporter CheckForTeleporterAcquisition tries first.
	/// </summary>
	[System.NonSerialized] private List<SpecialAttributeTeleportOther> m_trackedTeleporters = new List<SpecialAttributeTeleportOther>();
    /// <summary>
    /// Each loop keeps its enumerator in a field. Several methods below share
    /// m_npcBodyEnumeratorResetCreatures.
    /// </summary>
    private List<BodyComponentNPC>.Enumerator m_npcBodyEnumeratorBroadcast;
    private List<BodyComponentNPC>.Enumerator m_npcBodyEnumeratorRefreshGroupThink;
    private List<BodyComponentNPC>.Enumerator m_npcBodyEnumeratorResetCreatures;
    private List<GroupIDCreature>.Enumerator m_creatureIDIterator;
    /// <summary>
    /// Created in AwakenNPCManager with m_maxAllyWaypoints as its size argument. Every waypoint
    /// method hands it to m_allyRoute.
    /// </summary>
    [System.NonSerialized] private IPool<GameObject> m_applePool;
    private List<BodyComponentNPC>.Enumerator m_npcBodyEnumerator;
    private List<BodyComponentNPC>.Enumerator m_npcBodyEnumeratorSaveLoad;
	/// <summary>
	/// Its queries are advanced once per UpdateNPCManager call that has a non-zero step.
	/// </summary>
	[HideInInspector] public TMCNavGrid m_navGrid = new TMCNavGrid();
	[System.NonSerialized] private AllyRoute m_allyRoute = new AllyRoute();
    [Tooltip("This is the prefab of the worm that gets dynamically spawned int he world as an active creature")]
    [SerializeField] private GameObject m_parasitePrefab = null;

    //Statically Allocated Objects
    private static Dictionary<int, Transform>.Enumerator s_dictionaryIntTransformIterator;
	
    //Public Methods
	public void            AwakenNPCManager()
    {
        // Must run before SpawnApple, RecallAllApples or UpdateNPCManager, since each of them
        // reaches the route through this pool.
        m_applePool = new GameObjectPool(m_allyWaypointPrefab, m_maxAllyWaypoints, null);
        m_npcIterator = m_RegisteredNPCBodies.GetEnumerator();
    }
    public void            RegisterNPCBody(BodyComponentNPC rNPCBody)
    {
        // The Contains check keeps out duplicates, so a body registered twice still gets one think
        // turn per cycle.
        if (!m_RegisteredNPCBodies.Contains(rNPCBody))
        {
            m_RegisteredNPCBodies.Add(rNPCBody);
            // Restarting the cursor makes the next UpdateNPCManager call begin again from the
            // first body.
            m_npcIterator = m_RegisteredNPCBodies.GetEnumerator();
        }
    }
    public void            UnRegisterNPCBody(BodyComponentNPC rNPCBody)
    {
        m_RegisteredNPCBodies.Remove(rNPCBody);
        m_npcIterator = m_RegisteredNPCBodies.GetEnumerator();
        
        // Only the body's own behavior (argument false) is checked. A body with no creature
        // behavior or no self ID cannot be a group-think owner, so nothing more is undone.
        BehaviorComCreature rBehavior = rNPCBody.GetBehaviorCapabilities(false) as BehaviorComCreature;
        if (null == rBehavior)
        {
            return;
        }
        
        GroupID rGroupID = rBehavior.GetSelfIdentifierFromBehavior();
        if (null == rGroupID)
        {
            return;
        }
        
        // The group entry is removed only if this exact behavior is the stored owner.
        ConfirmAndUnRegisterGroupThinkOwner(rBehavior);
    }
	
	public void            RegisterPointOfInterest(TMCPointOfInterest poi)
	{
		if (!m_pointOfInterestList.Contains(poi))
		{
			m_pointOfInterestList.Add(poi);
		}
	}
	public void            UnregisterPointOfInterest(TMCPointOfInterest poi)
	{
		m_pointOfInterestList.Remove(poi);
	}
	public void            EvaluatePointsOfInterest(BrainComponentAI aiBrain)
	{
		m_pointOfInterestIterator = m_pointOfInterestList.GetEnumerator();
		
		while(m_pointOfInterestIterator.MoveNext())
		{
			TMCPointOfInterest rPOI = m_pointOfInterestIterator.Current;
			
			// Disabled points, and points whose object is inactive in the hierarchy, stay
			// registered but are skipped. They are evaluated again once they are re-enabled.
			if (!rPOI.enabled)
			{
				continue;
			}
			
			if (!rPOI.gameObject.activeInHierarchy)
			{
				continue;
			}
			
			rPOI.EvaluateBrain(aiBrain);
		}
		
	}
	
	public void            StartTrackingFormation(BrainComponentAI aiBrain, GameObject formationTarget)
	{
		// A null target is ignored, since Dictionary throws on a null key.
		if (null == formationTarget)
		{
			return;
		}
		
		List<BrainComponentAI> rFormation;
		// The first brain to join a target creates that target's list.
		if (!m_trackedFormations.TryGetValue(formationTarget, out rFormation))
		{
			rFormation = new List<BrainComponentAI>();
			m_trackedFormations.Add(formationTarget, rFormation);
		}
		
		if (!rFormation.Contains(aiBrain))
		{
			rFormation.Add(aiBrain);
		}
	}
	public void            StopTrackingFormation(BrainComponentAI aiBrain, GameObject formationTarget)
	{
		if (null == formationTarget)
		{
			// With no target to look up, the map is passed to StripKeysWithNullValues and no brain
			// is removed.
			m_trackedFormations.StripKeysWithNullValues();
			return;
		}
		
		List<BrainComponentAI> rFormation;
		if (m_trackedFormations.TryGetValue(formationTarget, out rFormation))
		{
			// Removing the last brain leaves an empty list under the target rather than deleting
			// the entry.
			rFormation.Remove(aiBrain);
		}
	}
	
	public void            RegisterTeleporter(SpecialAttributeTeleportOther teleporter)
	{
		if (!m_trackedTeleporters.Contains(teleporter))
		{
			m_trackedTeleporters.Add(teleporter);
		}
	}
	public void            UnregisterTeleporter(SpecialAttributeTeleportOther teleporter)
	{
		m_trackedTeleporters.Remove(teleporter);
	}
	public SpecialAttributeTeleportOther FindClosestTeleporter(SpecialAttributeTeleportOther teleporter)
	{
		// Starting at infinity lets the first active candidate always win. The result stays null
		// when no other active teleporter is registered.
		float        closestPartnerDistanceSq = float.PositiveInfinity;
		SpecialAttributeTeleportOther rBestSister = null;
		Vector3      vSelfPos = teleporter.GetOwningBody().transform.position;
		
		m_trackedTeleportersIterator = m_trackedTeleporters.GetEnumerator();
		while(m_trackedTeleportersIterator.MoveNext())
		{
			SpecialAttributeTeleportOther rCurrentSister = m_trackedTeleportersIterator.Current;
			// The asking teleporter is skipped so it never pairs with itself.
			if (rCurrentSister == teleporter)
			{
				continue;
			}
			
			if (!rCurrentSister.ShouldTeleporterBeActive())
			{
				continue;
			}
			
			BodyComponentNPC rUs = rCurrentSister.GetOwningBody();
			
			// Squared distances rank candidates in the same order as real distances, without a
			// square root.
			float currentDistSq = (vSelfPos - rUs.transform.position).sqrMagnitude;
			if (currentDistSq < closestPartnerDistanceSq)
			{
				closestPartnerDistanceSq = currentDistSq;
				rBestSister = rCurrentSister;
			}
		}
		
		return rBestSister;
	}
	public void            NotifyAllTeleportersOfTeleportedBody(BodyComponent teleportedBody)
	{
		// Every active teleporter is told, not only the one the body arrived through.
		m_trackedTeleportersIterator = m_trackedTeleporters.GetEnumerator();
		
		while(m_trackedTeleportersIterator.MoveNext())
		{
			SpecialAttributeTeleportOther rTeleporter = m_trackedTeleportersIterator.Current;
			
			if (!rTeleporter.ShouldTeleporterBeActive())
			{
				continue;
			}
			
			rTeleporter.OnTeleportReception(teleportedBody);
		}
	}
	public void            CheckForTeleporterAcquisition(BodyComponent body)
	{
		// A body already held by a teleporter is left alone, so a second teleporter cannot claim
		// it.
		if (body.GetAffectingTeleporter() != null)
		{
			return;
		}
		
		m_trackedTeleportersIterator = m_trackedTeleporters.GetEnumerator();
		
		while(m_trackedTeleportersIterator.MoveNext())
		{
			SpecialAttributeTeleportOther rTeleporter = m_trackedTeleportersIterator.Current;
			
			// The first teleporter, in registration order, that accepts the body claims it, and
			// the search stops.
			if (rTeleporter.AttemptBodyAcquisition(body))
			{
				break;
			}
		}
	}

	public void            GetFormationParticipants(out List<BrainComponentAI> formationOfBrains, GameObject formationTarget)
	{
		if (null == formationTarget)
		{
			m_trackedFormations.StripKeysWithNullValues();
			formationOfBrains = null;
			return;
		}
		
		// The out list is the same List object stored in the map, so any change the caller makes
		// to it changes the tracked formation.
		if (m_trackedFormations.TryGetValue(formationTarget, out formationOfBrains))
		{
			return;
		}
		
		formationOfBrains = null;
	}

    public void            BroadcastBrainStimToAllNPCs(BodyComponentNPC speakingCreatureBody, BrainStim stim, Vector3 broadcastCenter, float broadcastDistance = -1f, bool requireLineOfSight = false)
    {
        // rSelfBehavior is kept only when the speaker is not itself driven by group think and its
        // own behavior is a registered group-think owner. Otherwise it stays null and no listener
        // gets the group-think bypass.
        BehaviorComCreature rSelfBehavior = null;
        if ( (null != speakingCreatureBody) && !speakingCreatureBody.IsBeingControlledByGroupThink() )
        {
            rSelfBehavior = speakingCreatureBody.GetBehaviorCapabilities(false) as BehaviorComCreature;
            if ( (null != rSelfBehavior) && !m_GroupThinkOwners.ContainsValue(rSelfBehavior) )
            {
                rSelfBehavior = null;
            }
        }
        
        m_npcBodyEnumeratorBroadcast = m_RegisteredNPCBodies.GetEnumerator();
        
        while(m_npcBodyEnumeratorBroadcast.MoveNext())
        {
            BodyComponentNPC rRegisteredNPCBody = m_npcBodyEnumeratorBroadcast.Current;
            
            // The speaker never hears its own stimulus.
            if (speakingCreatureBody == rRegisteredNPCBody)
            {
                continue;
            }
            
            // A listener whose effective behavior (argument true) is the speaker's owner behavior
            // is one of its group-think subjects. Such a listener skips the range test below.
            bool groupThinkState = (null != rSelfBehavior) && (rRegisteredNPCBody.GetBehaviorCapabilities(true) == rSelfBehavior);
            
            // Range applies only for a positive distance, so the default of -1 reaches every
            // registered NPC. Example: a distance of 10 gives a limit of 100 on the squared head
            // offset, so a listener 12 units away (144) is skipped.
            if (!groupThinkState && broadcastDistance > 0f)
            {
                Vector3 focalPointToListener = rRegisteredNPCBody.GetHeadPosition() - broadcastCenter;
                if (focalPointToListener.sqrMagnitude > UtilityMethods.Square(broadcastDistance) )
                {
                    continue;
                }
            }
            
            // Bodies with no brain, or with an inactive brain, cannot take the stimulus.
            BrainComponentAI rListenerBrain = rRegisteredNPCBody.GetBrain();
            if (null == rListenerBrain)
            {
                continue;
            }
            
            if (!rListenerBrain.IsBrainActive())
            {
                continue;
            }
            
            if (requireLineOfSight)
            {
                RaycastHit hitInfo;
                Vector3 vDirToListener = rRegisteredNPCBody.GetHeadPosition() - broadcastCenter;
                // Any terrain hit on the segment from the broadcast center to the listener's head
                // blocks delivery, and other layers do not block. Group-think subjects are tested
                // here as well.
                if (Physics.Raycast(broadcastCenter, vDirToListener, out hitInfo, vDirToListener.magnitude, (int)WorldManager.s_terrainLayerMask))
                {
                    continue;
                }
            }
            
            rListenerBrain.ReceiveBrainStim(stim);
        }
        
    }
	public bool ConfirmAndRegisterGroupThinkOwner(BehaviorComCreature owner)
	{
		GroupIDCreature ownerGroupID = owner.GetSelfIdentifierFromBehavior() as GroupIDCreature;
		// Returns false when the ID already has an owner, even when that owner is this same
		// behavior, and leaves the existing entry in place.
		bool wasAdded = !m_GroupThinkOwners.ContainsKey(ownerGroupID);
		
		if (wasAdded)
		{
			m_GroupThinkOwners.Add(ownerGroupID, owner);
		}
		return wasAdded;
	}
	public bool ConfirmAndUnRegisterGroupThinkOwner(BehaviorComCreature owner)
	{
		GroupIDCreature ownerGroupID = owner.GetSelfIdentifierFromBehavior() as GroupIDCreature;
		BehaviorComCreature rStoredCreature = null;
		bool wasRemoved = false;
		
		if (m_GroupThinkOwners.TryGetValue(ownerGroupID, out rStoredCreature))
		{
			// Only the stored owner can remove itself, so a different behavior with the same group
			// ID cannot evict it. In that case the method returns false.
			wasRemoved = (rStoredCreature == owner);
			
			if (wasRemoved)
			{
				m_GroupThinkOwners.Remove(ownerGroupID);
			}
		}
		return wasRemoved;
	}
	public BehaviorComCreature GetAliveAndWellGroupThinkOwner(GroupIDCreature groupTag)
	{
		BehaviorComCreature rMasterIdentity = null;
		
		if (null != groupTag)
		{
			BehaviorComCreature rGoodCandidate = null;
			bool hasFoundCandidate = m_GroupThinkOwners.TryGetValue(groupTag, out rGoodCandidate);
			
			// When the group has its own entry, only that owner is considered. If its body was not
			// alive and well last frame, the result is null and the extra masters are not tried.
			if (hasFoundCandidate)
			{
                BodyComponent candidateBody = rGoodCandidate.GetOwningBody();
				if (null != candidateBody && candidateBody.WasAliveAndWellLastFrame())
				{
					rMasterIdentity = rGoodCandidate;
				}
			}
			else
			{
				// Fallback used only when the group has no direct entry. Extra masters are tried
				// in list order, and the first one with a registered owner whose body was alive
				// and well last frame is returned.
				m_creatureIDIterator = groupTag.m_extraGroupThinkMasters.GetEnumerator();
				while(m_creatureIDIterator.MoveNext())
				{
					hasFoundCandidate = m_GroupThinkOwners.TryGetValue(m_creatureIDIterator.Current, out rGoodCandidate);
					if (hasFoundCandidate)
					{
						BodyComponent candidateBody = rGoodCandidate.GetOwningBody();
						if (null != candidateBody && candidateBody.WasAliveAndWellLastFrame())
						{
							rMasterIdentity = rGoodCandidate;
							break;
						}
					}
				}
			}
		}
		
		return rMasterIdentity;
	}
	public void RefreshGroupThinkSubjects(BodyComponentNPC owningBody)
    {
        // The owner's own behavior (argument false) is compared with each other body's effective
        // behavior (argument true). Only bodies currently borrowing this behavior are refreshed.
        BehaviorComponent rBehavior = owningBody.GetBehaviorCapabilities(false);
        
        m_npcBodyEnumeratorRefreshGroupThink = m_RegisteredNPCBodies.GetEnumerator();
        while(m_npcBodyEnumeratorRefreshGroupThink.MoveNext())
        {
            BodyComponentNPC rRegisteredNPCBody = m_npcBodyEnumeratorRefreshGroupThink.Current;
            
            if (owningBody == rRegisteredNPCBody)
            {
                continue;
            }
            
            BehaviorComponent behaviorComponent = rRegisteredNPCBody.GetBehaviorCapabilities(true);
            if (rBehavior == behaviorComponent )
            {
                rRegisteredNPCBody.InduceBehaviorRefresh();
            }
        }
    }
	public string GetDebugInfoForNPCManager()
    {
        string myString = "=== NPCManager ===\n";
        myString += "\tRegistered NPCBodies: " + m_RegisteredNPCBodies.Count.ToString() + "\n";
        
        myString += "\tGroupThink Broadcasters: ";
        // The owner section lists each owner behavior's name on its own line, or reads None when
        // no group-think owner is registered.
        if (m_GroupThinkOwners.Count > 0)
        {
            myString += "\n";

			m_GroupThinkOwnersIterator = m_GroupThinkOwners.GetEnumerator();
			while(m_GroupThinkOwnersIterator.MoveNext())
			{
				BehaviorComponent ownerBehavior = m_GroupThinkOwnersIterator.Current.Value;
                myString += "\t\t" + ownerBehavior.name + "\n";
            }
        }
        else
        {
            myString += "None\n";
        }
        
        return myString;
    }

    public void SpawnParasite(BodyComponentNPC hostCreature)
    {
        GlobalManagers gmInstance = GlobalManagers.GetInstance();
        LifePoolManager lfpManager = gmInstance.m_LifePoolManager;
        BodyComponentNPC bcnpcParasite = m_parasitePrefab.GetComponent<BodyComponentNPC>();
        
		// The prefab's maximum health must fit within the collective life reserve. If it does not,
		// spawning is refused with a 3.5 second status message and nothing is created.
		if (bcnpcParasite.GetMaxHealth() > lfpManager.GetCollectiveLifeReserve())
		{
			gmInstance.m_screenManager.SetStatusMsg(TMCStrings.LIFERESERVEDEPLETED_SPAWNABORTED, 3.5f, hostCreature.gameObject);
			return;
		}
        
        //Instantiate parasite
		GameObject newParasite = Object.Instantiate(m_parasitePrefab, hostCreature.m_bodySockets.m_parasiteAttachmentPoint.position, 
            hostCreature.m_bodySockets.m_parasiteAttachmentPoint.rotation) as GameObject;
        
        //Pseudo save/load worm to account for it having no UID
        TMCSaveLoadGuaranteeComponent saveLoadGuarantee = newParasite.GetComponent<TMCSaveLoadGuaranteeComponent>();
        if (saveLoadGuarantee)
        {
            saveLoadGuarantee.m_uniqueID = -1;
        }
        
        //Apply Rodot
        bcnpcParasite = newParasite.GetComponent<BodyComponentNPC>();
        // The parasite is launched 3 units along the host's up direction and 5 along its backward
        // direction, with 0.5 as the motor's last argument. The reserve is then drained by the
        // spawned body's current health, whereas the gate above used the prefab's maximum health.
        bcnpcParasite.ApplyVelocityMotor(hostCreature.gameObject, 3f * hostCreature.transform.up - 5f * hostCreature.transform.forward, 0.5f);
        
        //Drain
		lfpManager.RemoveCollectiveLifeReserve(bcnpcParasite.GetCurrentHealth());
    }

    public AllyWaypoint        SpawnApple(Vector3 position, Quaternion rotation, BoxCollider boxCollider)
    {
        // The route places the new waypoint using an object taken through m_applePool.
        AllyWaypoint newWaypoint = m_allyRoute.AddWaypoint(m_applePool, position, rotation, boxCollider);
        // The recall-waypoint tutorial is offered on every placement.
        GlobalManagers.GetInstance().m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.RecallWaypoint, null, null);
        return newWaypoint;
    }
    public AllyWaypoint        GetTargetedApple(Vector3 position, Vector3 direction)
    {
        // AllyRoute.SelectWaypoint decides which waypoint counts as targeted along the given
        // position and direction.
        AllyWaypoint rWaypoint = m_allyRoute.SelectWaypoint(position, direction);
        return rWaypoint;
    }
    public void                RecallAllApples()
    {
        // Every waypoint on the route is handed back through the pool.
        m_allyRoute.RemoveAllWaypoints(m_applePool);
    }
    public AllyWaypoint        ScanForApple(BrainComponentAI scanningBrain)
    {
        float distanceToClosestWaypointSq = 0f;
        AllyWaypoint closestWaypoint = m_allyRoute.FindClosestWaypoint(scanningBrain.transform.position, out distanceToClosestWaypointSq);
        
        // A waypoint is found only within the brain's sight distance plus the placement range.
        // Example: sight 30 and range 50 give a limit of 80, so a waypoint 90 units away (8100 >
        // 6400) is ignored and null is returned.
        if ( (null != closestWaypoint) && ( distanceToClosestWaypointSq > UtilityMethods.Square(scanningBrain.m_sightDistance + m_allyWaypointPlacementRange) ) )
        {
            closestWaypoint = null;
        }
        
        return closestWaypoint;
    }
    
    private void               PruneFarAllyWaypoints()
    {
        Vector3 playerPos = WorldManager.s_PlayerBody.transform.position;
        float distanceToFarthestWaypointSq = 0f;
        AllyWaypoint farthestWaypoint = m_allyRoute.FindFarthestWaypoint(playerPos, out distanceToFarthestWaypointSq);
        
        if (null != farthestWaypoint)
        {
            float maxAllowedDistSq = m_allyWaypointExpirationRange * m_allyWaypointExpirationRange;
            // Only the single farthest waypoint is removed per call, so several out-of-range
            // waypoints are retired one per update. With the default of 60, a waypoint more than
            // 60 units from the player (3600 squared) expires.
            if (maxAllowedDistSq < distanceToFarthestWaypointSq)
            {
                m_allyRoute.RemoveWaypoint(m_applePool, farthestWaypoint);
            }
        }
    }

    public void ResetLivingCreatures()
    {
        m_npcBodyEnumeratorResetCreatures = m_RegisteredNPCBodies.GetEnumerator();
        
        while(m_npcBodyEnumeratorResetCreatures.MoveNext())
        {
            BodyComponentNPC currentNPC = m_npcBodyEnumeratorResetCreatures.Current;
			
			// Inactive or disabled NPCs are skipped and keep whatever state they had.
			if (!currentNPC.gameObject.activeInHierarchy)
			{
				continue;
			}
			
			if (!currentNPC.enabled)
			{
				continue;
			}
			
            currentNPC.OnPlayerReset();
        }
    }
    
    public void ChooseTargetableAlly(out BodyComponentNPC bestAlly, List<BodyComponentNPC> cycledAllyHistory)
    {
        Vector3 vPlayerCameraPosition = WorldManager.s_worldCamera.transform.position;
        Vector3 vPlayerCameraForward = WorldManager.s_worldCamera.transform.forward;
        BodyComponentPlayer player = WorldManager.s_PlayerBody;
        // A ghosted player uses a different line-of-sight mask in the visibility test below.
        LayerMask rLOSLayerMask = player.IsGhosted() ? WorldManager.s_playerGhostedLOSLayerMask : WorldManager.s_playerLOSLayerMask;
        
        // Dot products of unit vectors run from -1 to 1, so starting at -1 lets any direction
        // qualify. The winner is the ally nearest the camera's center line. Example: an ally
        // straight ahead scores 1 and beats one 60 degrees off, which scores 0.5.
        float bestDotProduct = -1f;
        bestAlly = null;
        
        m_npcBodyEnumeratorResetCreatures = m_RegisteredNPCBodies.GetEnumerator();
        
        while(m_npcBodyEnumeratorResetCreatures.MoveNext())
        {
            BodyComponentNPC currentNPC = m_npcBodyEnumeratorResetCreatures.Current;
            if (currentNPC.IsBeingControlledByGroupThink())
            {
                continue;
            }
            
            // Allies already in the cycle history are passed over, so repeated calls step through
            // different allies.
            if (cycledAllyHistory.Contains(currentNPC))
            {
                continue;
            }
            
            float dotProduct = Vector3.Dot( (currentNPC.GetFillDrainFocalPoint() - vPlayerCameraPosition).normalized, vPlayerCameraForward);
            // Candidates worse than the current best are dropped before the costlier inspection
            // and raycast tests. An equal score replaces the earlier ally.
            if (dotProduct < bestDotProduct)
            {
                continue;
            }
            
            if ( !currentNPC.CanBeInspected(vPlayerCameraPosition) )
            {
                continue;
            }
            
            RaycastHit hitInfo;
            BehaviorComCreature behavior = currentNPC.GetBehaviorCapabilities(true) as BehaviorComCreature;
            if (null == behavior)
            {
                continue;
            }
            
            if (!behavior.IsAlly(GroupID.ThePlayerID))
            {
                continue;
            }
            
            // The line-of-sight raycast runs last, only for allies that could still win.
            if (!UtilityMethods.HasClearLineFromSelfToBody(player, currentNPC, out hitInfo, false, rLOSLayerMask))
            {
            	continue;
            }
            
            // bestAlly stays null when no registered NPC passes every test.
            bestAlly = currentNPC;
            bestDotProduct = dotProduct;
        }   
    }
    public bool HasMultipleTargetableAllies()
    {
        Vector3 vPlayerCameraPosition = WorldManager.s_worldCamera.transform.position;
        BodyComponentPlayer player = WorldManager.s_PlayerBody;
        LayerMask rLOSLayerMask = player.IsGhosted() ? WorldManager.s_playerGhostedLOSLayerMask : WorldManager.s_playerLOSLayerMask;
        
        m_npcBodyEnumeratorResetCreatures = m_RegisteredNPCBodies.GetEnumerator();
        // Uses the same filters as ChooseTargetableAlly except the view-direction and history
        // tests, and returns as soon as a second ally passes.
        int numAlliesFound = 0;
        
        while(m_npcBodyEnumeratorResetCreatures.MoveNext())
        {
            BodyComponentNPC currentNPC = m_npcBodyEnumeratorResetCreatures.Current;
            
            if (currentNPC.IsBeingControlledByGroupThink())
            {
                continue;
            }
            
            if ( !currentNPC.CanBeInspected(vPlayerCameraPosition) )
            {
                continue;
            }
            
	        RaycastHit hitInfo;
            BehaviorComCreature behavior = currentNPC.GetBehaviorCapabilities(true) as BehaviorComCreature;
            if (null == behavior)
            {
                continue;
            }
            
            if (!behavior.IsAlly(GroupID.ThePlayerID))
            {
                continue;
            }
            
            if (!UtilityMethods.HasClearLineFromSelfToBody(player, currentNPC, out hitInfo, false, rLOSLayerMask))
            {
            	continue;
            }
            
            ++numAlliesFound;
            if (numAlliesFound > 1)
            {
                return true;
            }
        }
        
        return false;
    }
    public void SummonAllOwnedAllies()
    {
		GlobalManagers gmInstance = GlobalManagers.GetInstance();
		// The tutorial timer is reset even when the summon is refused because the player is not
		// alive and well.
		gmInstance.m_TutorialManager.ResetTimeOfLastPresentation(TutorialEnum.SummonAllAllies);

        if (!WorldManager.s_PlayerBody.WasAliveAndWellLastFrame())
        {
            return;
        }
        
        bool atLeastOneAllySummoned = false;
        
        m_npcBodyEnumeratorResetCreatures = m_RegisteredNPCBodies.GetEnumerator();
        // Every summoned ally is brought to the player's collider center. Only the launch
        // direction differs between them.
        Vector3 vSummonPosition = WorldManager.s_PlayerBody.GetColliderCenter();
        Vector3 vSummonForward = WorldManager.s_PlayerBody.transform.forward;
        while(m_npcBodyEnumeratorResetCreatures.MoveNext())
        {
            BodyComponentNPC currentNPC = m_npcBodyEnumeratorResetCreatures.Current;

			if (!currentNPC.gameObject.activeInHierarchy)
			{
				continue;
			}

			if (!currentNPC.enabled)
			{
				continue;
			}

			// Immobile, unmarked, carried, ridden and not-safely-summonable NPCs stay where they
			// are. Of the rest, only player allies pass the behavior check below.
			if (currentNPC.m_alwaysImmobile)
			{
				continue;
			}
			
            if (!currentNPC.HasBeenMarkedByPlayer())
            {
                continue;
            }
            
            if (currentNPC.IsBeingCarried())
            {
                continue;
            }
            
            if (currentNPC.IsBeingRiddenLikeAPonyByThePlayer())
            {
                continue;
            }
            
            if (!currentNPC.CanBeSafelySummoned())
            {
                continue;
            }
            
            BehaviorComCreature rCreatureBehavior = currentNPC.GetBehaviorCapabilities(true) as BehaviorComCreature;

            if ( (null != rCreatureBehavior) && rCreatureBehavior.IsAlly(GroupID.ThePlayerID) )
            {
                atLeastOneAllySummoned = true;
                
                // Each ally arrives facing opposite the current summon direction.
                currentNPC.TeleportBody(vSummonPosition,
                    Quaternion.LookRotation( -vSummonForward), true, true);
                
                BrainComponentAI allyBrain = currentNPC.GetBrain();
                if (allyBrain)
                {
                    allyBrain.ResetBrain(true);
                }
                
                // The ally is pushed along the summon direction at 8, with 0.8 as the motor's last
                // argument. It is then given movement potential equal to its radius plus a random
                // 2.5 to 3.
                currentNPC.ApplyVelocityMotor(WorldManager.s_PlayerObject, vSummonForward * 8f, 0.8f);
                currentNPC.InjectMovementPotential(currentNPC.GetEffectiveRadius() + Random.Range(2.5f, 3f) );
                
                // Random.Range with int arguments excludes the upper bound, so the summon
                // direction turns by 90 to 269 degrees about the vertical. Each later ally is
                // launched in a different direction from the one before it.
                Quaternion rRotation = Quaternion.AngleAxis(Random.Range(90, 270), Vector3.up );
                vSummonForward = rRotation * vSummonForward;
            }
        }
        
        //if no allies, provide status message.
        if (!atLeastOneAllySummoned)
        {
            // Shown for 2.5 seconds when the loop summoned nobody, which includes the case where
            // no NPC is registered.
            gmInstance.m_screenManager.SetStatusMsg(TMCStrings.NO_ALLIES_TO_SUMMON, 2.5f, null);
        }
    }
    
    public BodyComponentNPC      ScanForChainFillableAlly()
    {
        m_npcBodyEnumeratorResetCreatures = m_RegisteredNPCBodies.GetEnumerator();
        BodyComponentNPC bestChainableCompanion = null;
        // Scoring matches ChooseTargetableAlly: the eligible ally nearest the camera's center line
        // wins. Null is returned when none qualifies.
        float bestDotProduct = -1f;
        float dotProductChecker;
        
        BrainComponentPlayer playerBrain = WorldManager.s_PlayerBrain;
        BodyComponentPlayer playerBody = WorldManager.s_PlayerBody;
        Vector3 cameraPosition = WorldManager.s_worldCamera.transform.position;
        Vector3 cameraDirection = WorldManager.s_worldCamera.transform.forward;
        
        while(m_npcBodyEnumeratorResetCreatures.MoveNext())
        {
            BodyComponentNPC currentNPC = m_npcBodyEnumeratorResetCreatures.Current;
			
			if (!currentNPC.gameObject.activeInHierarchy)
			{
				continue;
			}
			
			if (!currentNPC.enabled)
			{
				continue;
			}

			if (currentNPC.m_alwaysImmobile)
			{
				continue;
			}
			
            // The creature the player is carrying cannot be chain-filled.
            if (currentNPC == playerBody.GetCarriedCreature())
            {
                continue;
            }
            
            bool isCompanionChainable;
            
            //only attempt fill on those visible to the camera. seems to make most sense.
            if (!currentNPC.IsBodyVisibleToAnyCamera())
            {
                continue;
            }
                
            // CanStartFill's chainable out value is not used here; only its return value decides.
            if (!currentNPC.CanStartFill(out isCompanionChainable))
            {
                continue;
            }
            
			dotProductChecker = Vector3.Dot( (currentNPC.GetFillDrainFocalPoint() - cameraPosition).normalized, cameraDirection);
			
			if (dotProductChecker < bestDotProduct)
			{
				continue;
			}
			
            BehaviorComCreature companionBehaviorComponent = currentNPC.GetBehaviorCapabilities(true) as BehaviorComCreature;
			// We only want to chain allies
            if (!companionBehaviorComponent.IsAlly(GroupID.ThePlayerID) )
            {
                continue;
            }
            
			// And we've got to have clear line to it
            if (!playerBrain.CanSeeBody(currentNPC, true))
            {
                continue;
            }
            
            // This is reached only after every filter has passed, so the score is the best among
            // eligible allies so far.
            bestDotProduct = dotProductChecker;
            bestChainableCompanion = currentNPC;
        }
        
        return bestChainableCompanion;
    }
    
	public void        DestroyOffscreenAI()
	{
		SaveLoadManager saveLoadManager = GlobalManagers.GetInstance().m_SaveLoadManager;
		
		m_npcBodyEnumerator = m_RegisteredNPCBodies.GetEnumerator();
		
		while(m_npcBodyEnumerator.MoveNext())
		{
			BodyComponentNPC rBody = m_npcBodyEnumerator.Current;
			
			// Only NPCs that no camera can see are removed.
			if (rBody.IsBodyVisibleToAnyCamera())
			{
				continue;
			}
			
			// Each object is pruned from the save manager before Object.Destroy is called. Unity
			// applies Object.Destroy at the end of the frame, not during this loop.
			saveLoadManager.PruneGameObject(rBody.gameObject);
            Object.Destroy(rBody.gameObject);
		}
		
	}
	public void        DestroyNonSelectedAI(BodyComponent selectedBody)
	{
		SaveLoadManager saveLoadManager = GlobalManagers.GetInstance().m_SaveLoadManager;
		
		m_npcBodyEnumerator = m_RegisteredNPCBodies.GetEnumerator();
		
		while(m_npcBodyEnumerator.MoveNext())
		{
			BodyComponentNPC rBody = m_npcBodyEnumerator.Current;
			
			// Every registered NPC except the selected body is pruned and destroyed.
			if (selectedBody == rBody)
			{
				continue;
			}
			
			saveLoadManager.PruneGameObject(rBody.gameObject);
            Object.Destroy(rBody.gameObject);
		}
		
	}
    public void        DestroyStrayReduxCreatures(BodyComponentNPC demoHero)
    {
		SaveLoadManager saveLoadManager = GlobalManagers.GetInstance().m_SaveLoadManager;
		
		m_npcBodyEnumerator = m_RegisteredNPCBodies.GetEnumerator();
		
		while(m_npcBodyEnumerator.MoveNext())
		{
			BodyComponentNPC rBody = m_npcBodyEnumerator.Current;
			
            if (rBody == demoHero)
            {
                continue;
            }

			// NPCs owned by a level spawner are kept, as is demoHero, so only spawner-less NPCs
			// are removed.
			if (null != rBody.m_owningLevelSpawner)
			{
				continue;
			}
			
			saveLoadManager.PruneGameObject(rBody.gameObject);
            Object.Destroy(rBody.gameObject);
		}
    }
	
    public void UpdateNPCManager(float deltaSeconds)
    {
        // A step below float.Epsilon skips everything, including nav grid updates and waypoint
        // pruning.
        if (deltaSeconds < float.Epsilon)
        {
            return;
        }
        // One brain thinks per call. When the cursor runs off the end it is restarted, and no
        // brain thinks on that call. Example: with 3 bodies, calls 1 to 3 think for bodies 1 to 3,
        // call 4 restarts, and call 5 thinks for body 1 again, so each brain thinks once every 4
        // calls.
        if (m_npcIterator.MoveNext() )
        {
            BodyComponentNPC rBody = m_npcIterator.Current;
            // Null, disabled or inactive bodies still use up their turn.
            if ( (null != rBody) && rBody.enabled && rBody.gameObject.activeInHierarchy)
            {
    		    BrainComponentAI currentNPCBrain = rBody.GetBrain();
                if ( (null != currentNPCBrain) && currentNPCBrain.IsBrainActive() )
                {
                    currentNPCBrain.InduceThink();
                }
            }
        }
		else
		{
            m_npcIterator = m_RegisteredNPCBodies.GetEnumerator();
		}
        
		m_navGrid.UpdateQueries();
		
		// Runs on every update with a non-zero step and removes at most one waypoint.
		PruneFarAllyWaypoints();
    }
    
	public void GetNumNonspawnedCreaturesMarked(out int numNonspawnedCreaturesMarked, out int totalNonspawnedCreatures)
    {
        numNonspawnedCreaturesMarked = 0;
        totalNonspawnedCreatures = 0;
        SaveLoadManager saveLoadManager = GlobalManagers.GetInstance().m_SaveLoadManager;
        
        m_npcBodyEnumeratorSaveLoad = m_RegisteredNPCBodies.GetEnumerator();
        
        while(m_npcBodyEnumeratorSaveLoad.MoveNext())
        {
            BodyComponentNPC currentNPC = m_npcBodyEnumeratorSaveLoad.Current;
			
			string currentNPCID = saveLoadManager.GetIDFromGameObject(currentNPC.gameObject);
			// NPCs whose save ID has positive length are counted as non-spawned. The rest are left
			// out of both counts.
			bool isNonSpawnedObject = currentNPCID.Length > 0;
			
			if (isNonSpawnedObject)
			{
				totalNonspawnedCreatures += 1;
				
	            if (currentNPC.HasBeenMarkedByPlayer())
	            {
	                numNonspawnedCreaturesMarked += 1;
	            }
			}
        }
    }
	
	public void ScanForAnyBodyToPerceive(BrainComponentAI scanningAI)
	{
		m_npcBodyEnumerator = m_RegisteredNPCBodies.GetEnumerator();
		while(m_npcBodyEnumerator.MoveNext())
		{
			BodyComponentNPC rBody = m_npcBodyEnumerator.Current;
			
			if (!rBody.WasAliveAndWellLastFrame())
			{
				continue;
			}
			
            if (!scanningAI.CanSeeBody(rBody, true))
            {
                continue;
            }
			
			scanningAI.OnCreaturePerceived(rBody);
		}
	}
	
	public void SaveGame(ES2Writer activeWriter)
	{		
		SaveLoadManager saveLoadManager = GlobalManagers.GetInstance().m_SaveLoadManager;
		
		// The dictionary is reused across saves, so it is cleared before collecting.
		s_spawnedWormsToSave.Clear();
		
		m_npcBodyEnumeratorSaveLoad = m_RegisteredNPCBodies.GetEnumerator();
		while(m_npcBodyEnumeratorSaveLoad.MoveNext())
		{
			BodyComponentNPC currentNPC = m_npcBodyEnumeratorSaveLoad.Current;
			
			string currentSpawnerID = saveLoadManager.GetIDFromGameObject(currentNPC.gameObject);
			// Only NPCs without a save ID are written here, each under a tag built from its
			// instance ID.
			bool isNonSpawnedObject = currentSpawnerID.Length > 0;
			
			if (!isNonSpawnedObject)
			{
                int objectID = currentNPC.GetInstanceID();
                currentNPC.SaveComponent(activeWriter, "SpawnedWorm"+objectID.ToString());
                // The same instance ID keys the transform entry, which is how LoadGame pairs each
                // saved transform with its component data. Unity instance IDs are not stable
                // across sessions, but they only need to match within one save.
                s_spawnedWormsToSave.Add(objectID, currentNPC.transform);
			}
		}
		
		//Prefab spawners aren't referred to elsewhere in the GameObject graph so this dictionary has to be manually saved here.
		activeWriter.Write(s_spawnedWormsToSave, "spawnedWorms");
	}
	
	public void PreLoadGame()
	{
		SaveLoadManager saveLoadManager = GlobalManagers.GetInstance().m_SaveLoadManager;
		
		m_npcBodyEnumeratorSaveLoad = m_RegisteredNPCBodies.GetEnumerator();
		while(m_npcBodyEnumeratorSaveLoad.MoveNext())
		{
			BodyComponentNPC currentNPC = m_npcBodyEnumeratorSaveLoad.Current;
			
			string currentSpawnerID = saveLoadManager.GetIDFromGameObject(currentNPC.gameObject);
			bool isNonSpawnedObject = currentSpawnerID.Length > 0;
			
			if (!isNonSpawnedObject)
			{
				// NPCs without a save ID are destroyed before loading because LoadGame recreates
				// them from the save. Skipping this would leave duplicates.
				Object.Destroy(currentNPC.gameObject);
			}
		}
	}
	
	public void LoadGame(ES2Reader activeReader)
	{
        // Saves without the spawnedWorms tag go through the legacy path instead.
        if (!activeReader.TagExists("spawnedWorms"))
        {
            AttemptToRecoverLegacySpawnedWorms(activeReader);
            return;
        }
		
		Dictionary<int, Transform> spawnedWorms = activeReader.ReadDictionary<int, Transform>("spawnedWorms");
		
		s_dictionaryIntTransformIterator = spawnedWorms.GetEnumerator();
		while(s_dictionaryIntTransformIterator.MoveNext())
		{
			KeyValuePair<int, Transform> spawnerPair = s_dictionaryIntTransformIterator.Current;
            
            // Each entry recreates the parasite prefab at the saved position and rotation. It then
            // loads its state from the tag built from the same key SaveGame used.
            GameObject workingClone = Object.Instantiate(m_parasitePrefab, spawnerPair.Value.position, spawnerPair.Value.rotation) as GameObject;
            if (workingClone)
            {
                BodyComponentNPC bodyDetector = workingClone.GetComponent<BodyComponentNPC>();
                // PreLoadComponent runs before LoadComponent on each new body.
                bodyDetector.PreLoadComponent();
                string spawnedFrontTag = "SpawnedWorm" + spawnerPair.Key.ToString();
                bodyDetector.LoadComponent(activeReader, spawnedFrontTag);
            }
		}
	}
    
    public void AttemptToRecoverLegacySpawnedWorms(ES2Reader activeReader)
    {
        // With neither tag present, no creatures are restored.
        if (!activeReader.TagExists("prefabSpawners"))
        {
            return;
        }
        
        Dictionary<int, string> spawnedWorms = activeReader.ReadDictionary<int, string>("prefabSpawners");
        Dictionary<int, string>.Enumerator iterator = spawnedWorms.GetEnumerator();
        while(iterator.MoveNext())
        {
            KeyValuePair<int, string> spawnerPair = iterator.Current;
            
            // Legacy entries hold only string values, so clones are created at the prefab's
            // default transform. They read from tags prefixed SpawnedBody rather than SpawnedWorm.
            GameObject workingClone = Object.Instantiate(m_parasitePrefab) as GameObject;
            
            if (workingClone)
            {
                BodyComponentNPC bodyDetector = workingClone.GetComponent<BodyComponentNPC>();
                bodyDetector.PreLoadComponent();
                string spawnedFrontTag = "SpawnedBody" + spawnerPair.Key.ToString();
                bodyDetector.LoadComponent(activeReader, spawnedFrontTag);
            }
        }
    }
	
	public void PostLoadGame()
	{
		GlobalManagers gmInstance = GlobalManagers.GetInstance();
		SaveLoadManager saveLoadManager = gmInstance.m_SaveLoadManager;
		
		m_npcBodyEnumeratorSaveLoad = m_RegisteredNPCBodies.GetEnumerator();
		while(m_npcBodyEnumeratorSaveLoad.MoveNext())
		{
			BodyComponentNPC currentNPC = m_npcBodyEnumeratorSaveLoad.Current;
			
			string currentSpawnerID = saveLoadManager.GetIDFromGameObject(currentNPC.gameObject);
			bool isNonSpawnedObject = currentSpawnerID.Length > 0;
			
			// Only NPCs without a save ID get PostLoadComponent here.
			if (!isNonSpawnedObject)
			{
				currentNPC.PostLoadComponent();
			}
		}
		
		MapManager mapManager = gmInstance.m_MapManager;
		// The map's edited-body list is rebuilt from scratch from every registered NPC that can be
		// summoned from the map, whether or not it has a save ID.
		MapManager.m_EditedBodies.Clear();
		m_npcBodyEnumeratorSaveLoad = m_RegisteredNPCBodies.GetEnumerator();
		while(m_npcBodyEnumeratorSaveLoad.MoveNext())
		{
			BodyComponentNPC currentNPC = m_npcBodyEnumeratorSaveLoad.Current;
			
			if (!currentNPC.CanBeSummonedFromMap())
			{
				continue;
			}
			
			mapManager.AddEditedNPC(currentNPC);
		}
	}
	
	//Statically Allocated Objects
    public static float kGroupThinkArcHeight = 40f;
    
    //pseudo-static/allocation
    private Dictionary<int, Transform> s_spawnedWormsToSave = new Dictionary<int, Transform>();
    
}
