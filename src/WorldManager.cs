/*
 * Keeps the scene-wide registries of bodies, frobbables, projectiles and zap walls, and drives
 * their per-frame updates from one place. AwakenWorldManager fills the static player handles from
 * the "Player" object and the main camera, then scans the loaded objects to fill the registries.
 * After that, Register and UnRegister calls keep the lists in step. The Update, FixedUpdate and
 * LateUpdate passes walk the lists each frame, and the scan and damage methods query them for AI
 * targeting, player targeting and area damage. Save, PreLoad, Load and PostLoad persist the goal
 * text and the active projectiles. The static layer masks are built once from the Compose methods
 * at the end.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WorldManager
{
	#region Input/camera related statics
	
	// One might ask: Why are we punting player-related stuff to the global scope?
	// The reason is that there's no player-specific entity in this code base... the player is processed 
	// as an "NPC" so we need to use shared handles to reference stuff about the player during 
	// decision making etc.

	public static GameObject					s_PlayerObject				= null;
	public static BodyComponentPlayer			s_PlayerBody				= null;
	public static BrainComponentPlayer			s_PlayerBrain				= null;
	public static PlayerObjectScript			s_PlayerObjectScript        = null;
	public static PlayerInput					s_PlayerInputScript			= null;
	public static PlayerFunctions				s_PlayerFunctionsScript		= null;
	public static BehaviorInventoryPlayer		s_playerInventory			= null;


	/// <summary>
	/// Each mask comes from a Compose method that sets the bit of every listed layer and then
	/// inverts the result, so a raycast using it hits every layer except those listed; the redux
	/// placement mask is the one built the other way round.
	/// </summary>
	public static LayerMask s_terrainLayerMask = ComposeTerrainLayerMask();
	public static LayerMask s_reduxPlacementLayerMask = ComposeReduxPlacementLayerMask();
	public static LayerMask s_AIVisionLayerMask = ComposeAIVisionLayerMask();
	public static LayerMask s_waypointLayerMask = ComposeWaypointLayerMask();
	public static LayerMask s_attackLayerMask = ComposeAttackLayerMask();
	public static LayerMask s_attackLayerMaskIgnoreZapWall = ComposeAttackLayerMaskIgnoreZapWall();
	public static LayerMask s_playerSprayLayerMask = ComposePlayerSprayLayerMask();
	public static LayerMask s_playerVisionLayerMask = ComposePlayerVisionLayerMask();
	public static LayerMask s_hazardLayerMask = ComposeHazardLayerMask();
	public static LayerMask s_playerLOSLayerMask = ComposePlayerLOSLayerMask();
	public static LayerMask s_playerGhostedLOSLayerMask = ComposePlayerGhostedLOSLayerMask();
	/// <summary>
	/// These hold single layer indices from NameToLayer, stored through LayerMask's implicit int
	/// conversion, not bit masks; AwakenWorldManager passes s_ignoreRaycastLayer to
	/// IgnoreLayerCollision as an index in this way.
	/// </summary>
	public static LayerMask s_ghostLayer = LayerMask.NameToLayer("Ghost");
	public static LayerMask s_editorLayer = LayerMask.NameToLayer("EditorOnly");
	public static LayerMask s_ghostIgnoreRaycastLayer = LayerMask.NameToLayer("GhostIgnoreRaycast");
	public static LayerMask s_playerLayer = LayerMask.NameToLayer("Player");
	public static LayerMask s_playerGhostLayer = LayerMask.NameToLayer("PlayerGhost");
	public static LayerMask s_defaultLayer = LayerMask.NameToLayer("Default");
	public static LayerMask s_ignoreRaycastLayer = LayerMask.NameToLayer("Ignore Raycast");
	public static LayerMask s_zapWallLayer = LayerMask.NameToLayer("ZapWall");
	/// <summary>
	/// Static goal text; SetGoal overwrites it, and SaveGame and LoadGame write and read it under
	/// the key "m_CurrentGoalText".
	/// </summary>
	public static string m_CurrentGoalText = string.Empty;

	public static bool                          m_PlayerCursorLocked            = false;
	public static Camera					s_worldCamera						= null;

	public static bool							s_isWorldSimulationPaused			= false;
	#endregion

	/// <summary>
	/// m_RegisteredBodies is the master registry; RegisterBody also copies each body into the
	/// narrower lists below by its type, and UnRegisterBody removes it from the same lists, so a
	/// change to one method must be mirrored in the other.
	/// </summary>
	[System.NonSerialized] private List<BodyComponent> m_RegisteredBodies = new List<BodyComponent>();
	/// <summary>
	/// Each enumerator is fetched fresh from its list at the start of its loop; a List enumerator
	/// throws on MoveNext once its list has changed, so callbacks made inside these loops must not
	/// register or unregister entries in the list being walked.
	/// </summary>
	[System.NonSerialized] private List<BodyComponent>.Enumerator m_bodyEnumeratorUpdateWorldmanager;
	[System.NonSerialized] private List<BodyComponent>.Enumerator m_bodyEnumeratorScan;
	[System.NonSerialized] private List<BodyComponent>.Enumerator m_bodyEnumeratorDamage;
	[System.NonSerialized] private List<BodyComponent>.Enumerator m_bodyEnumeratorTrap;

	
	[System.NonSerialized] private List<FrobbableInterface>.Enumerator m_frobbablesEnumeratorScan;

	[System.NonSerialized] private List<BodyComponentStatic> m_RegisteredStaticBodies = new List<BodyComponentStatic>();
	[System.NonSerialized] private List<BodyComponentStatic>.Enumerator m_RegisteredStaticBodiesIterator;

	[System.NonSerialized] private List<BodyComponent> m_RegisteredBodiesForFixedUpdate = new List<BodyComponent>();
	[System.NonSerialized] private List<BodyComponent>.Enumerator m_RegisteredBodiesForFixedUpdateIterator;

	[System.NonSerialized] private List<BodyComponent> m_RegisteredBodiesForAIScanning = new List<BodyComponent>();

	[System.NonSerialized] private List<FrobbableInterface> m_RegisteredFrobbables = new List<FrobbableInterface>();

	[System.NonSerialized] private List<CommentaryObject> m_RegisteredCommentaryObjects = new List<CommentaryObject>();
	[System.NonSerialized] private List<CommentaryObject>.Enumerator m_RegisteredCommentaryObjectsIterator;

	[System.NonSerialized] private List<MaxBloodPickup> m_RegisteredLifeUpgrades = new List<MaxBloodPickup>();
	[System.NonSerialized] private List<MaxBloodPickup>.Enumerator m_RegisteredLifeUpgradesIterator;

	[System.NonSerialized] private List<TriggerVolumeTutorialText> m_RegisteredTutorialVolumes = new List<TriggerVolumeTutorialText>();

	[System.NonSerialized] private List<BehaviorComTampered> m_RegisteredTamperedBehaviors = new List<BehaviorComTampered>();
	[System.NonSerialized] private List<BehaviorComTampered>.Enumerator m_RegisteredTamperedBehaviorsIterator;

	public GameObject m_stolenEffect;

	/// <summary>
	/// RegisterZapWall guards this list against duplicates, and UpdateWorldManager ticks every
	/// entry on each unpaused frame after the projectiles.
	/// </summary>
	[HideInInspector] public List<ZapWall> m_ZapWallList = new List<ZapWall>();
	private List<ZapWall>.Enumerator m_ZapWallListIterator;

	/// <summary>
	/// The Induce methods set these flags, and UpdateWorldManager consumes them once the body
	/// updates of the next unpaused frame are done.
	/// </summary>
	private bool m_trapActivationCheck = false;
	private bool m_trapDeactivationCheck = false;

	/// <summary>
	/// Projectiles found inactive during the update are buffered in m_projectilesToRemove and
	/// removed after the walk, because removing them from m_activeProjectiles while it is being
	/// enumerated would throw.
	/// </summary>
	[System.NonSerialized] private List<TMCProjectile> m_activeProjectiles = new List<TMCProjectile>();
	[System.NonSerialized] private List<TMCProjectile> m_projectilesToRemove = new List<TMCProjectile>();
	[System.NonSerialized] private List<TMCProjectile>.Enumerator m_projectilesIterator;

	/// <summary>
	/// AwakenWorldManager creates this pool, and LoadGame pulls every restored projectile from it.
	/// </summary>
	[System.NonSerialized]
	public IPool<GameObject> m_parasiteProjectilePool = null;

	/// <summary>
	/// Must run before any update, scan or load, since those read the static player handles and the
	/// registries filled here; it also resets the pause flag and the trap flags and empties the
	/// projectile list.
	/// </summary>
	public void AwakenWorldManager()
	{
		s_isWorldSimulationPaused = false;

		// Grab player object etc.
		UtilityMethods.Assert( null == s_PlayerObject, "NPCManager is getting instantiated more than once. There can be only one.... NPCManager!", s_PlayerObject );
		// The preceding assert expects s_PlayerObject to still be null, so a second call without
		// clearing it trips that assert; the player is then found by the object name "Player".
		s_PlayerObject = GameObject.Find( "Player" );
		UtilityMethods.Assert( null != s_PlayerObject, "Player object not found. NPCs are gonna ignore the player and possibly be broken in strange ways", s_PlayerObject );
		s_PlayerBody = s_PlayerObject.GetComponent<BodyComponentPlayer>();
		s_PlayerBrain = s_PlayerObject.GetComponent<BrainComponentPlayer>();
		s_PlayerObjectScript = s_PlayerObject.GetComponent<PlayerObjectScript>();
		// PlayerFunctions and PlayerInput are read from the main camera's object rather than from
		// the player object, so both handles depend on Camera.main being set when this runs.
		s_worldCamera = Camera.main;
		s_PlayerFunctionsScript = s_worldCamera.GetComponent<PlayerFunctions>();
		s_PlayerInputScript = s_worldCamera.GetComponent<PlayerInput>();
		
		// Register all the currently known bodies
		TMC_UtilityFX.InitializeUtilityFX();
		// Runs a full garbage collection and blocks until pending finalizers finish, before the
		// resource-wide object scans below.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		// Bodies are registered first; the commentary and pickup scans then go through
		// RegisterFrobbable, which also assigns save/load IDs to those objects.
		RegisterAllKnownBodiesUponStartup();

		RegisterAllKnownCommentaryUponStartup();

		RegisterAllKnownMaxBloodPickupUponStartup();

		m_trapActivationCheck = false;
		m_trapDeactivationCheck = false;

		LayerMask pathMask = LayerMask.NameToLayer("PathMask");
		LayerMask spaceDungeonPathMask = LayerMask.NameToLayer("SpaceDungeonPathMask");
		// Turns off collisions between the two path layers, with themselves and with each other,
		// and between Ignore Raycast objects.
		Physics.IgnoreLayerCollision(pathMask, pathMask);
		Physics.IgnoreLayerCollision(spaceDungeonPathMask, spaceDungeonPathMask);
		Physics.IgnoreLayerCollision(pathMask, spaceDungeonPathMask);
		Physics.IgnoreLayerCollision(s_ignoreRaycastLayer, s_ignoreRaycastLayer);

		// The prefab is reached through a chain of global config references, so a missing link in
		// that chain throws a NullReferenceException here.
		m_parasiteProjectilePool = new GameObjectPool(GlobalManagers.GetInstance().m_globalInfoComponent.m_abilitiesConfigPrefab.m_parasiteProjectilePrefab.gameObject, 3);

		m_activeProjectiles.Clear();
	}

	public void RegisterProjectile(TMCProjectile projectile)
	{
		// Unlike the other Register methods, this one has no duplicate check, so a projectile
		// added twice is updated twice per frame.
		m_activeProjectiles.Add(projectile);
	}

	void RegisterAllKnownBodiesUponStartup()
	{
		SaveLoadManager saveLoadManager = GlobalManagers.GetInstance().m_SaveLoadManager;

		// FindObjectsOfTypeAll also returns inactive objects, prefabs and other assets, which is
		// why the hideFlags tests below are needed.
		BodyComponent[] basePrefabs = Resources.FindObjectsOfTypeAll(typeof(BodyComponent)) as BodyComponent[];
		int numBasePrefabs = basePrefabs.Length;
		for (int i = 0; i < numBasePrefabs; i++)
		{
			BodyComponent currentBody = basePrefabs[i];

			// Unity's bool conversion is false for destroyed objects as well as null ones, so both
			// are skipped.
			if( !currentBody ) { continue; }

			// these two extra checks mean an instance in a scene
			if (currentBody.transform.hideFlags != HideFlags.None) { continue; }

			GameObject currentGameObject = currentBody.gameObject;
			if( currentGameObject.hideFlags != HideFlags.None ) { continue; }
			// Bodies whose object the save manager reports as a known NPC prefab are left
			// unregistered.
			if (saveLoadManager.IsKnownNPCPrefab(currentGameObject)) { continue; }

			RegisterBody( currentBody );

			// The player body is registered like any other but gets no save/load IDs assigned
			// here.
			if( s_PlayerBody != currentBody )
			{
				saveLoadManager.AssignSaveLoadIDsToGameObject(currentGameObject);
			}
		}
	}


	/// <summary>
	/// Uses the same filter as the body scan, without the NPC prefab check, and hands each match to
	/// RegisterFrobbable.
	/// </summary>
	void RegisterAllKnownCommentaryUponStartup()
	{
		CommentaryObject[] basePrefabs = Resources.FindObjectsOfTypeAll(typeof(CommentaryObject)) as CommentaryObject[];
		int numBasePrefabs = basePrefabs.Length;
		for (int i = 0; i < numBasePrefabs; i++)
		{
			CommentaryObject currentObject = basePrefabs[i];
			
			if( !currentObject ) { continue; }
			
			// these two extra checks mean an instance in a scene
			if (currentObject.transform.hideFlags != HideFlags.None) { continue; }
			
			GameObject currentGameObject = currentObject.gameObject;
			if( currentGameObject.hideFlags != HideFlags.None ) { continue; }
			
			RegisterFrobbable( currentObject );
		}
	}

	/// <summary>
	/// Same scan as the commentary one, for life-upgrade pickups; RegisterFrobbable files each
	/// match in m_RegisteredLifeUpgrades.
	/// </summary>
	void RegisterAllKnownMaxBloodPickupUponStartup()
	{
		MaxBloodPickup[] basePrefabs = Resources.FindObjectsOfTypeAll(typeof(MaxBloodPickup)) as MaxBloodPickup[];
		int numBasePrefabs = basePrefabs.Length;
		for (int i = 0; i < numBasePrefabs; i++)
		{
			MaxBloodPickup currentObject = basePrefabs[i];
			
			if( !currentObject ) { continue; }
			
			// these two extra checks mean an instance in a scene
			if (currentObject.transform.hideFlags != HideFlags.None) { continue; }
			
			GameObject currentGameObject = currentObject.gameObject;
			if( currentGameObject.hideFlags != HideFlags.None ) { continue; }
			
			RegisterFrobbable( currentObject );
		}
	}

	/// <summary>
	/// Counts only active, non-frobbable master statics with positive max health that can be
	/// filled; a counted body is filled when it is not ghosted. Example: three such bodies with one
	/// ghosted give 2 filled out of 3.
	/// </summary>
	public void GetNumStaticMasterBodiesFilled(out int numStaticMasterBodiesFilled, out int totalFillableStaticMasterBodies)
	{
		totalFillableStaticMasterBodies = 0;
		numStaticMasterBodiesFilled = 0;

		m_RegisteredStaticBodiesIterator = m_RegisteredStaticBodies.GetEnumerator();
		while (m_RegisteredStaticBodiesIterator.MoveNext())
		{
			BodyComponentStatic nextStaticBody = m_RegisteredStaticBodiesIterator.Current;

			// activeSelf tests only the object's own flag, so a static body under an inactive
			// parent is still counted.
			if (!nextStaticBody.gameObject.activeSelf) { continue; }

			if (nextStaticBody.m_Frobbable) { continue; }

			if (nextStaticBody.IsMaster() && nextStaticBody.m_HealthMax > 0 && nextStaticBody.m_canBeFilled)
			{
				totalFillableStaticMasterBodies++;

				if (!nextStaticBody.IsGhosted())
				{
					numStaticMasterBodiesFilled++;
				}
			}
		}
	}

	/// <summary>
	/// An extracted item counts toward both acquired and total whatever its active state; an
	/// unextracted one counts toward the total only when active and contributing. Example: one
	/// extracted upgrade, one active contributing upgrade and one inactive upgrade give 1 of 2.
	/// </summary>
	public void GetNumStatUpgradesAndAudioLogs(out int numStatUpgradesAcquired, out int numStatUpgradesTotal, out int numAudioLogsAcquired, out int numAudioLogsTotal)
	{
		numStatUpgradesAcquired = 0;
		numStatUpgradesTotal = 0;
		numAudioLogsAcquired = 0;
		numAudioLogsTotal = 0;

		m_RegisteredTamperedBehaviorsIterator = m_RegisteredTamperedBehaviors.GetEnumerator();
		while (m_RegisteredTamperedBehaviorsIterator.MoveNext())
		{
			BehaviorComTampered nextTampered = m_RegisteredTamperedBehaviorsIterator.Current;

			if (nextTampered.HasStatUpgradeBeenExtracted()) 
			{ 
				numStatUpgradesAcquired = numStatUpgradesAcquired + 1; 
				numStatUpgradesTotal = numStatUpgradesTotal + 1;
			}
			// Don't include upgrades that are still hidden
			else if (nextTampered.gameObject.activeSelf && nextTampered.ContributesToStatUpgradeEconomy())
			{ 
				numStatUpgradesTotal = numStatUpgradesTotal + 1; 
			}

			if (nextTampered.HasAudioLogBeenExtracted()) 
			{ 
				numAudioLogsAcquired = numAudioLogsAcquired + 1; 
				numAudioLogsTotal = numAudioLogsTotal + 1;
			}
			// Don't include audio logs that are still hidden
			else if (nextTampered.gameObject.activeSelf && nextTampered.ContributesToAudioLogEconomy())
			{ 
				numAudioLogsTotal = numAudioLogsTotal + 1;  
			}
		}
	}


	public void RegisterBody( BodyComponent body )
	{
		// The duplicate check covers only the master list, so the sub-lists stay free of
		// duplicates only because every add goes through this guard.
		if( ! m_RegisteredBodies.Contains( body ) )
		{
			m_RegisteredBodies.Add( body );

			// The player joins the AI scanning list so that NPC enemy and ally scans consider it.
			if( body.IsPlayer() )
			{
				m_RegisteredBodiesForAIScanning.Add( body );
			}

			BodyComponentNPC bodyNPC = body as BodyComponentNPC;
			// NPCs go into both the AI scanning list and the fixed-update list.
			if( bodyNPC )
			{
				m_RegisteredBodiesForAIScanning.Add( bodyNPC );
				m_RegisteredBodiesForFixedUpdate.Add( bodyNPC );
			}

			BodyComponentStatic bodyStatic = body as BodyComponentStatic;
			if( bodyStatic )
			{
				m_RegisteredStaticBodies.Add( bodyStatic );
			}

			BodyComponentTampered bodyTampered = body as BodyComponentTampered;
			// Tampered bodies get fixed updates, and their tampered behavior, when present, joins
			// the list counted by GetNumStatUpgradesAndAudioLogs.
			if( bodyTampered )
			{
				m_RegisteredBodiesForFixedUpdate.Add( bodyTampered );
				
				BehaviorComTampered behaviorTampered = bodyTampered.GetComponent<BehaviorComTampered>();
				if( behaviorTampered )
				{
					m_RegisteredTamperedBehaviors.Add( behaviorTampered );
				}
			}
		}
	}

	/// <summary>
	/// There is no guard here; List.Remove does nothing for an absent item, so unregistering a body
	/// that was never registered has no effect.
	/// </summary>
	public void UnRegisterBody( BodyComponent body )
	{
		m_RegisteredBodies.Remove( body );

		if (body.IsPlayer())
		{
			m_RegisteredBodiesForAIScanning.Remove( body );
		}
		
		BodyComponentNPC bodyNPC = body as BodyComponentNPC;
		if( bodyNPC )
		{
			m_RegisteredBodiesForAIScanning.Remove( bodyNPC );
			m_RegisteredBodiesForFixedUpdate.Remove( bodyNPC );
		}

		BodyComponentStatic bodyStatic = body as BodyComponentStatic;
		if( bodyStatic )
		{
			m_RegisteredStaticBodies.Remove( bodyStatic );
		}

		// The tampered body was added to the FixedUpdate list at registration and is removed
		// from it here.
		BodyComponentTampered bodyTampered = body as BodyComponentTampered;
		if( bodyTampered )
		{
			m_RegisteredBodiesForFixedUpdate.Remove( bodyTampered );
			BehaviorComTampered behaviorTampered = bodyTampered.GetComponent<BehaviorComTampered>();
			if( behaviorTampered )
			{
				m_RegisteredTamperedBehaviors.Remove( behaviorTampered );
			}
		}
	}


	/// <summary>
	/// Updates every enabled body in an active hierarchy, even while paused, passing the pause flag
	/// through; trap checks, projectiles and zap walls run only on unpaused frames.
	/// </summary>
	public void UpdateWorldManager( float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused )
	{
		m_bodyEnumeratorUpdateWorldmanager = m_RegisteredBodies.GetEnumerator();
		while( m_bodyEnumeratorUpdateWorldmanager.MoveNext() )
		{
			BodyComponent body = m_bodyEnumeratorUpdateWorldmanager.Current;
			if( body.enabled && body.gameObject.activeInHierarchy )
			{
				body.UpdateBody( scaledDeltaSeconds, unscaledDeltaSeconds, isWorldPaused );
			}
		}

		// Returning here leaves any induced trap flags set, so those checks run on the first
		// unpaused frame.
		if( isWorldPaused )
		{
			return;
		}

		// All the updates in the world are done at this point
		// Now, figure out if we need to do any more trap activation checks:

		if( m_trapActivationCheck )
		{
			// The flag is cleared before the check, so a check induced during the callbacks stays
			// pending for the next frame instead of being lost.
			m_trapActivationCheck = false;
			CheckForTrapActivation();
		}

		if( m_trapDeactivationCheck )
		{
			m_trapDeactivationCheck = false;
			CheckForTrapDeactivation();
		}

		// Projectiles are ticked with scaled time only; an inactive one is buffered and not
		// ticked.
		m_projectilesIterator = m_activeProjectiles.GetEnumerator();
		while(m_projectilesIterator.MoveNext())
		{
			TMCProjectile projectile = m_projectilesIterator.Current;
			if(projectile.IsProjectileActive())
			{
				m_projectilesIterator.Current.UpdateProjectile(scaledDeltaSeconds);
			}
			else
			{
				m_projectilesToRemove.Add(projectile);
			}
		}

		// Buffered projectiles leave the active list first and then get their despawn callback;
		// the buffer is cleared afterwards so it starts empty next frame.
		m_projectilesIterator = m_projectilesToRemove.GetEnumerator();
		while(m_projectilesIterator.MoveNext())
		{
			TMCProjectile removeProjectile = m_projectilesIterator.Current;
			m_activeProjectiles.Remove(removeProjectile);
			removeProjectile.OnProjectileDespawn();
		}
		m_projectilesToRemove.Clear();

		m_ZapWallListIterator = m_ZapWallList.GetEnumerator();
		while (m_ZapWallListIterator.MoveNext()) { m_ZapWallListIterator.Current.UpdateZapWall(scaledDeltaSeconds); }
	}


	public void FixedUpdateWorldManager( float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused )
	{
		// While a mindspace transition is in progress the whole fixed pass is skipped, the player
		// included.
		if (s_PlayerFunctionsScript.m_mindspaceTransitionInProgress)
		{
			return;
		}

		// The player body is fixed-updated directly and first, without the enabled and active
		// checks applied to the list below.
		s_PlayerBody.FixedUpdateBody(scaledDeltaSeconds, unscaledDeltaSeconds, isWorldPaused);

		m_RegisteredBodiesForFixedUpdateIterator = m_RegisteredBodiesForFixedUpdate.GetEnumerator();
		while( m_RegisteredBodiesForFixedUpdateIterator.MoveNext() )
		{
			BodyComponent body = m_RegisteredBodiesForFixedUpdateIterator.Current;
			if( body.enabled && body.gameObject.activeInHierarchy )
			{
				body.FixedUpdateBody( scaledDeltaSeconds, unscaledDeltaSeconds, isWorldPaused );
			}
		}
	}


	/// <summary>
	/// Runs even while paused, like the body loop in UpdateWorldManager, and passes the flag
	/// through to each body.
	/// </summary>
	public void LateUpdateWorldManager( float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused )
	{
		m_bodyEnumeratorUpdateWorldmanager = m_RegisteredBodies.GetEnumerator();
		while( m_bodyEnumeratorUpdateWorldmanager.MoveNext() )
		{
			BodyComponent body = m_bodyEnumeratorUpdateWorldmanager.Current;
			if( body.enabled && body.gameObject.activeInHierarchy )
			{
				body.LateUpdateBody( scaledDeltaSeconds, unscaledDeltaSeconds, isWorldPaused );
			}
		}
	}

	public void RegisterFrobbable( FrobbableInterface frobbable )
	{
		// Every frobbable joins the general list once; commentary objects and life-upgrade pickups
		// are also filed into their own lists.
		if( !m_RegisteredFrobbables.Contains( frobbable ) )
		{
			m_RegisteredFrobbables.Add( frobbable );
		}

		CommentaryObject commentaryObject = frobbable as CommentaryObject;
		// A commentary object gets save/load IDs only on its first registration, and the early
		// return skips the pickup test.
		if( commentaryObject && ! m_RegisteredCommentaryObjects.Contains( commentaryObject ) )
		{
			m_RegisteredCommentaryObjects.Add(commentaryObject);
			GlobalManagers.GetInstance().m_SaveLoadManager.AssignSaveLoadIDsToGameObject(commentaryObject.gameObject);
			return;
		}

		MaxBloodPickup maxBloodPickup = frobbable as MaxBloodPickup;
		// Same one-time filing and save ID assignment for life-upgrade pickups.
		if( maxBloodPickup && ! m_RegisteredLifeUpgrades.Contains( maxBloodPickup) )
		{
			m_RegisteredLifeUpgrades.Add(maxBloodPickup);
			GlobalManagers.GetInstance().m_SaveLoadManager.AssignSaveLoadIDsToGameObject(maxBloodPickup.gameObject);
			return;
		}
	}

	/// <summary>
	/// Removes the frobbable from every list it could be in; absent entries are ignored by Remove.
	/// </summary>
	public void UnRegisterFrobbable( FrobbableInterface frobbable )
	{
		m_RegisteredFrobbables.Remove( frobbable );

		CommentaryObject commentaryObject = frobbable as CommentaryObject;
		if( commentaryObject )
		{
			m_RegisteredCommentaryObjects.Remove(commentaryObject);
		}

		MaxBloodPickup maxBloodPickup = frobbable as MaxBloodPickup;
		if( maxBloodPickup )
		{
			m_RegisteredLifeUpgrades.Remove(maxBloodPickup);
		}
	}

	/// <summary>
	/// Every registered pickup counts toward the total whatever its active state, and a used one
	/// counts as acquired. Example: four registered pickups with one used give 1 of 4.
	/// </summary>
	public void GetNumLifeUpgrades(out int numLifeUpgradesAcquired, out int totalLifeUpgrades)
	{
		numLifeUpgradesAcquired = 0;
		totalLifeUpgrades = 0;

		m_RegisteredLifeUpgradesIterator = m_RegisteredLifeUpgrades.GetEnumerator();
		while (m_RegisteredLifeUpgradesIterator.MoveNext())
		{
			MaxBloodPickup nextUpgrade = m_RegisteredLifeUpgradesIterator.Current;

			totalLifeUpgrades++;

			if (nextUpgrade.HasBeenUsed()) { numLifeUpgradesAcquired++; }
		}
	}

	public void GetNumCommentaries(out int numCommentariesAcquired, out int totalCommentaries, out int numDevNotesAcquired, out int totalDevNotes)
	{
		totalCommentaries = 0;
		numCommentariesAcquired = 0;
		totalDevNotes = 0;
		numDevNotesAcquired = 0;
		m_RegisteredCommentaryObjectsIterator = m_RegisteredCommentaryObjects.GetEnumerator();
		while (m_RegisteredCommentaryObjectsIterator.MoveNext())
		{
			CommentaryObject nextComm = m_RegisteredCommentaryObjectsIterator.Current;
			// The commentary test runs first, so an object that contributes to both economies is
			// counted only as a commentary.
			if (nextComm.ContributesToCommentaryEconomy()) 
			{
				totalCommentaries++;
				if (nextComm.HasBeenUsed())
				{
					numCommentariesAcquired++; 
				}
			}
			else if (nextComm.ContributesToDevNoteEconomy())
			{
				totalDevNotes++;
				if (nextComm.HasBeenUsed())
				{
					numDevNotesAcquired++; 
				}
			}
		}
	}

	public void RegisterTutorialVolume( TriggerVolumeTutorialText rTutorialVolume )
	{
		if( ! m_RegisteredTutorialVolumes.Contains( rTutorialVolume ) )
		{
			m_RegisteredTutorialVolumes.Add(rTutorialVolume);
		}
	}


	public void UnRegisterTutorialVolume( TriggerVolumeTutorialText rTutorialVolume )
	{
		m_RegisteredTutorialVolumes.Remove( rTutorialVolume );
	}

	/// <summary>
	/// Rejects a null candidate and the scanner's own object, then relies on the candidate's cached
	/// status from the previous frame; candidateTag stays null unless the result is true.
	/// </summary>
	public static bool IsSuitableTarget( BrainComponentAI selfBrain, BodyComponent rCandidateBody, out GroupID candidateTag )
	{
		candidateTag = null;
		
		// Nothing is not a suitable target
		if( null == rCandidateBody )
		{
			return false;
		}
		
		// We are not suitable targets for ourselves
		if( selfBrain.gameObject == rCandidateBody.gameObject )
		{
			return false;
		}

		bool suitableTarget = rCandidateBody.WasSuitableTargetLastFrame();
		if (suitableTarget)
		{
			candidateTag = rCandidateBody.GetSelfIdentifierFromBody();
		}
		
		return suitableTarget;
	}

	/// <summary>
	/// Decides whether the scanner should treat a candidate as an enemy, on behalf of
	/// relevantBehaviorComponent. After the basic target test, the checks run in order:
	/// NPC-specific loyalist and waypoint rules, a hero veto, the behavior's own enemy verdict, and
	/// finally whom the candidate's brain is fighting.
	/// </summary>
	public static bool IsSuitableEnemy( BrainComponentAI selfBrain, BodyComponent rCandidateBody, BehaviorComCreature relevantBehaviorComponent )
	{
		GroupID candidateGroupID = null;
		bool suitableTarget = IsSuitableTarget(selfBrain, rCandidateBody, out candidateGroupID);
		if (!suitableTarget)
		{
			return false;
		}
		
		BodyComponentNPC selfBody = selfBrain.m_body;
		
		BodyComponentNPC bodyNPC = rCandidateBody as BodyComponentNPC;
		
		BrainComponentAI targetBrain = null;
		bool entityIsEnemy = false;

		GroupID selfEnemyID = selfBody.GetSelfIdentifierFromBody();

		bool relevantHeroIsEnemy = false;
		// The ally body counts as the hero form when it is the player body or when its group ID
		// equals the relevant hero ID.
		BodyComponent currentRelevantBody = selfBrain.GetAllyBody();
		GroupID relevantHeroID = GroupID.GetRelevantHeroID();
		bool currentRelevantBodyHeroFormOfBody = (WorldManager.s_PlayerBody == currentRelevantBody) || ((currentRelevantBody != null) && (currentRelevantBody.GetSelfIdentifierFromBody() == relevantHeroID));

		if( null != bodyNPC )
		{
			// Assumes every NPC's behavior capabilities are a BehaviorComCreature, since
			// bodyBehavior is used without a null check.
			BehaviorComCreature bodyBehavior = bodyNPC.GetBehaviorCapabilities(true) as BehaviorComCreature;

			if( selfBrain.m_leaveLoyalistsAlone && bodyBehavior.IsAlly(selfEnemyID) )
			{
				return false;
			}

			// The return value of IsEnemy is stored as isRelevantHeroAlly and its out flag as
			// relevantHeroIsEnemy; the out flag feeds the veto and the hero branch further down.
			bool isRelevantHeroAlly = bodyBehavior.IsEnemy(relevantHeroID, out relevantHeroIsEnemy);
			if( isRelevantHeroAlly && currentRelevantBodyHeroFormOfBody )
			{
				// When that return is true, the ally body is in hero form and the brain warrants
				// waypoint defense against this NPC, the candidate is an enemy at once.
				if( selfBrain.WarrantsWaypointDefense(bodyNPC) )
				{
					return true;
				}
			}

			targetBrain = bodyNPC.GetBrain();
			bool ignoreMe;
			entityIsEnemy = bodyBehavior.IsEnemy(relevantBehaviorComponent.GetSelfIdentifierFromBehavior(), out ignoreMe);
		}

		bool pursuitBrainNotNull = (null != targetBrain);

		// When the ally body is in hero form and the candidate's out flag marked the hero, no
		// enemy is reported at all.
		if (currentRelevantBodyHeroFormOfBody && relevantHeroIsEnemy)
		{
			return false;
		}

		bool dummy; // for tamperedbehaviors
		// The out flag tells an explicit verdict apart from no verdict: a false return with the
		// flag set ends the test as not an enemy, while a false return without it falls through to
		// the pursuit checks.
		if (relevantBehaviorComponent.IsEnemy(candidateGroupID, out dummy))
		{
			return true;
		}
		else if (dummy)
		{
			return false; // explicit not-enemy
		}

		// It's ok if this is null, because we check to make sure that the target
		// has seen his enemy before considering him legit
		if( pursuitBrainNotNull )
		{
			BodyComponent pursuitBrainEnemy = targetBrain.GetEnemyBody();
			if( null != pursuitBrainEnemy )
			{
				// Explicitly not a suitable target if they're barely having a combat relationship
				float elapsedCombatTime = targetBrain.GetElapsedCombatTime();
				// A mobile scanner ignores fights younger than half a second. Example: a candidate
				// 0.3 s into combat is rejected unless the scanner itself is immobile.
				if( ! selfBody.IsImmobile() && 
				   elapsedCombatTime < 0.5f)
				{
					return false;
				}
				
				// If it is immobile (like a tank), only consider the turret of the immobile item and its target
				if( bodyNPC.IsImmobile() && !targetBrain.PosesGenuineThreatToEnemy() )
				{
					return false;
				}
				
				// This is self targeting the guy that is attacking us
				if( pursuitBrainEnemy == selfBody )
				{
					return true;
				}

				GroupID idFromBodyPursueTarget = pursuitBrainEnemy.GetSelfIdentifierFromBody();

				// if this body's pursuit target happens to be the owner, then it is explicitly an enemy
				if( pursuitBrainEnemy == currentRelevantBody )
				{
					return true;
				}

				// The candidate is an enemy when it pursues the scanner, the scanner's ally body,
				// or any body whose group the relevant behavior treats as an ally.
				if (relevantBehaviorComponent.IsAlly(idFromBodyPursueTarget))
				{
					return true;
				}

				BodyComponentNPC pursueTargetAsNPC = pursuitBrainEnemy as BodyComponentNPC;
				if( null != pursueTargetAsNPC )
				{
					BehaviorComponent pursueTargetBrainAsBehavior = pursueTargetAsNPC.GetBehaviorCapabilities(true);
					// The candidate is also an enemy when it pursues an NPC whose behavior is the
					// relevant one, or, with m_defendPets set, a creature that is allied to the
					// scanner's group.
					if( pursueTargetBrainAsBehavior == relevantBehaviorComponent )
					{
						return true;
					}
					else if (selfBrain.m_defendPets)
					{
						BehaviorComCreature pursueTargetBehaviorAsCreature = pursueTargetBrainAsBehavior as BehaviorComCreature;
						if (pursueTargetBehaviorAsCreature && pursueTargetBehaviorAsCreature.IsAlly(selfEnemyID))
						{
							return true;
						}
					}
				}

				// if this NPC is pursuing the hero and an enemy is pursuing the NPC,
				// the hero should help defend the NPC
				if (relevantHeroIsEnemy)
				{
					// With the out flag set, the candidate is an enemy when the relevant behavior
					// itself counts the hero as an enemy.
					bool dummyEnemyValueAtHonestAssessmentOfRelevantBodyIfRelevantHeroAlly;
					if (relevantBehaviorComponent.IsEnemy(relevantHeroID, out dummyEnemyValueAtHonestAssessmentOfRelevantBodyIfRelevantHeroAlly))
					{
						return true;
					}
				}
				else if (currentRelevantBodyHeroFormOfBody && (pursueTargetAsNPC != null))
				{
					// Otherwise, with the ally body in hero form, the candidate is an enemy when
					// the NPC it pursues has that same ally body.
					BrainComponentAI targetOfTargetBrain = pursueTargetAsNPC.GetBrain();
					BodyComponent rtaBodyOfTargetOfTarget = targetOfTargetBrain.GetAllyBody();
					
					// Is it owner we're currently thinking about?
					if( rtaBodyOfTargetOfTarget == currentRelevantBody )
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// An ally must pass the basic target test and belong to a group that the relevant behavior
	/// treats as an ally.
	/// </summary>
	public static bool IsSuitableAlly( BrainComponentAI selfBrain, BodyComponent rCandidateBody, BehaviorComCreature relevantBehaviorComponent )
	{
		GroupID candidateGroupID = null;
		bool suitableTarget = IsSuitableTarget(selfBrain, rCandidateBody, out candidateGroupID);

		suitableTarget = suitableTarget && (relevantBehaviorComponent.IsAlly(candidateGroupID));
		return suitableTarget;
	}
	

	/// <summary>
	/// Returns the nearest registered scanning body that is a suitable enemy and visible to the
	/// scanner, or null when none qualify.
	/// </summary>
	public BodyComponent ScanForEnemies( BehaviorComCreature relevantBehaviorComponent, BrainComponentAI scanningAI )
	{
		BodyComponent bestBodyComponent = null;
		float bestDistance = Mathf.Infinity;

		Vector3 thisPosition = scanningAI.gameObject.transform.position;

		m_bodyEnumeratorScan = m_RegisteredBodiesForAIScanning.GetEnumerator();
		while (m_bodyEnumeratorScan.MoveNext())
		{
			BodyComponent body = m_bodyEnumeratorScan.Current;

			GameObject candidateObject = body.gameObject;
			if( candidateObject == relevantBehaviorComponent.gameObject )
			{
				continue;
			}

			if( ! candidateObject.activeInHierarchy )
			{
				continue;
			}

			// Squared distances are compared, which keeps the ordering without a square root;
			// Infinity as the start lets the first candidate through.
			float distance = (body.transform.position - thisPosition).sqrMagnitude;
			// Only a strictly greater distance is rejected, so a later candidate at an equal
			// distance replaces the current best.
			if( distance > bestDistance )
			{
				continue;
			}

			// The distance test runs before the enemy logic and the visibility query, so farther
			// bodies never reach those calls.
			if( ! IsSuitableEnemy( scanningAI, body, relevantBehaviorComponent ) )
			{
				continue;
			}

			if( ! scanningAI.CanSeeBody( body ) )
			{
				continue;
			}

			bestBodyComponent = body;
			bestDistance = distance;
		}

		return bestBodyComponent;
	}


	/// <summary>
	/// Same nearest-candidate search as ScanForEnemies, but for allies and with CanSeeBody's second
	/// argument set to true.
	/// </summary>
	public BodyComponent ScanForAllies( BehaviorComCreature relevantBehaviorComponent, BrainComponentAI scanningAI )
	{
		BodyComponent bestBodyComponent = null;
		float bestDistance = Mathf.Infinity;

		Vector3 thisPosition = scanningAI.gameObject.transform.position;

		m_bodyEnumeratorScan = m_RegisteredBodiesForAIScanning.GetEnumerator();
		while (m_bodyEnumeratorScan.MoveNext())
		{
			BodyComponent body = m_bodyEnumeratorScan.Current;
			
			GameObject candidateObject = body.gameObject;
			if( candidateObject == relevantBehaviorComponent.gameObject )
			{
				continue;
			}
			
			if( ! candidateObject.activeInHierarchy )
			{
				continue;
			}
			
			float distance = (candidateObject.transform.position - thisPosition).sqrMagnitude;
			if( distance > bestDistance )
			{
				continue;
			}
			
			if( ! IsSuitableAlly( scanningAI, body, relevantBehaviorComponent ) )
			{
				continue;
			}

			// Only considering bodies that are visible to me
			if( ! scanningAI.CanSeeBody( body, true ) )
			{
				continue;
			}

			// Awesome high precedence rule: always pick the player if you see the body
			if( body == WorldManager.s_PlayerBody )
			{
				bestBodyComponent = body;
				break;
			}

			bestBodyComponent = body;
			bestDistance = distance;
		}

		return bestBodyComponent;
	}


	/// <summary>
	/// Picks the one body or frobbable the player is aiming at. The threshold starts at the game's
	/// targeting dot minimum, or 0.8 without a game, and rises to each accepted dot value, so a
	/// later candidate must be more centered on the camera's forward axis. Frobbables compete
	/// against that raised threshold and can displace a body.
	/// </summary>
	public void ScanForPlayerTargetedBodiesOrFrobbables( BrainComponentPlayer scanningPlayer, bool isPlayerGhosted, out BodyComponent targetedBody, out FrobbableInterface targetedFrobbable )
	{
		targetedBody = null;
		targetedFrobbable = null;

		TMCFinalShippingGame game = GlobalManagers.GetInstance().GetFinalShippingGame();
		float targetingDotMinimum = (null == game) ? 0.8f : game.GetTargetingDotMinimum();

		float retractedDepth = Mathf.Infinity;

		// While ghosted, the body line-of-sight test uses the ghosted mask, which, unlike the
		// normal one, does not exclude the Ghost layer.
		LayerMask losMask = isPlayerGhosted ? s_playerGhostedLOSLayerMask : s_playerLOSLayerMask;

		m_bodyEnumeratorScan = m_RegisteredBodies.GetEnumerator();
		while( m_bodyEnumeratorScan.MoveNext() )
		{
			BodyComponent body = m_bodyEnumeratorScan.Current;

			GameObject candidateObject = body.gameObject;
			if( ! candidateObject.activeInHierarchy )
			{
				continue;
			}

			if( s_PlayerBody == body )
			{
				continue;
			}

			if(!body.enabled)
			{
				continue;
			}

			if(!body.HasBodyStarted())
			{
				continue;
			}

			// The camera visibility requirement is waived while the debug console's step-mode
			// movement flag is set.
			if( ! body.IsBodyVisibleToAnyCamera() && !DebugConsoleScript.s_playerIsMovingAroundDuringStepMode )
			{
				continue;
			}

			if( body == scanningPlayer.m_playerBody.GetCarriedCreature() )
			{
				continue;
			}

			if( ! scanningPlayer.CanSeeBody( body ) )
			{
				continue;
			}

			float thisRetractedDepth;
			float dotProduct = UtilityMethods.RetractedDotProduct( s_worldCamera.transform, body.GetFillDrainFocalPoint(), 0.5f, out thisRetractedDepth );
			// Example: with a threshold of 0.8, a body at 0.85 is accepted and raises the
			// threshold to 0.85; a later body at 0.82 is then ignored.
			if( dotProduct > targetingDotMinimum )
			{
				bool hasClearLineOfSight = false;

				BrainComponentAI brainAI = body.GetComponent<BrainComponentAI>();

				// An active AI whose mental target is the player and who can see it counts as in
				// clear sight without a raycast, unless the debug ninja flag is set.
				if(null != brainAI && brainAI.IsBrainActive() && !DebugConsoleScript.s_playerIsANinja)
				{
					// we have a fast check to see if this was my target!  No need to raycast in this case!
					hasClearLineOfSight = (s_PlayerObject == brainAI.GetMentalTarget()) && brainAI.CanSeeCurrentTarget();
				}

				if(!hasClearLineOfSight)
				{
					RaycastHit cast;
					hasClearLineOfSight = UtilityMethods.HasClearLineFromSelfToBody( s_PlayerBody, body, out cast, false, losMask );
				}

				if( hasClearLineOfSight )
				{
					// retractedDepth keeps the depth of the chosen body, and the frobbable pass
					// compares against it.
					targetingDotMinimum = dotProduct;
					retractedDepth = thisRetractedDepth;
					targetedBody = body;
				}
			}
		}

		m_frobbablesEnumeratorScan = m_RegisteredFrobbables.GetEnumerator();
		while( m_frobbablesEnumeratorScan.MoveNext() )
		{
			FrobbableInterface candidateFrobbable = m_frobbablesEnumeratorScan.Current;
			GameObject candidateObject = candidateFrobbable.GetOwningObject();

			if( ! candidateFrobbable.CanBeFrobbed( WorldManager.s_PlayerBody ) )
			{
				continue;
			}

			// Frobbables the player is not able to see are skipped.
			if( ! scanningPlayer.CanSeeObject( candidateObject ) )
			{
				continue;
			}

			// The frobbable's distance is measured from the camera position, while the body's
			// depth came from RetractedDotProduct.
			Vector3 retractedDirection = candidateObject.transform.position - s_worldCamera.transform.position;
			// A frobbable closer than the body clears the body before the dot and line tests run;
			// with targetedBody then null, later frobbables skip this depth comparison.
			if( null != targetedBody )
			{
				// A frobbable closer than the targeted body replaces it
				if( retractedDirection.magnitude < retractedDepth )
				{
					targetedBody = null;
				}
				else
				{
					continue;
				}
			}

			retractedDirection.Normalize();
			
			float dotProduct = Vector3.Dot( s_worldCamera.transform.forward, retractedDirection );
			if( dotProduct > targetingDotMinimum )
			{
				RaycastHit cast;
				// Frobbables are checked for line of sight with the spray mask, not the LOS masks
				// used for bodies.
				if(UtilityMethods.HasClearLineFromSelfToTarget( s_PlayerBody, candidateObject, false, out cast, false, s_playerSprayLayerMask) )
				{
					targetingDotMinimum = dotProduct;
					targetedFrobbable = candidateFrobbable;
				}
			}
		}
	}

	public string GetDebugInfoForWorldManager()
	{
		string debugString = "=== WorldManager ===\n";
		debugString += "\tSim Paused: " + s_isWorldSimulationPaused + "\n";
		debugString += "\tRegistered Bodies: " + m_RegisteredBodies.Count + "\n";

		return debugString;
	}


	public void InduceTrapActivationCheck()
	{
		// This is only an induce as the check could happen potentially in the middle of an update loop
		m_trapActivationCheck = true;
	}
	
	/// <summary>
	/// Sets the flag for a deferred pass, in the same way as the activation flag.
	/// </summary>
	public void InduceTrapDeactivationCheck()
	{
		m_trapDeactivationCheck = true;
	}

	/// <summary>
	/// Calls every registered body without the enabled or active test used by the update loops.
	/// </summary>
	void CheckForTrapActivation()
	{
		m_bodyEnumeratorTrap = m_RegisteredBodies.GetEnumerator();
		while( m_bodyEnumeratorTrap.MoveNext() )
		{
			BodyComponent body = m_bodyEnumeratorTrap.Current;
			body.OnTrapActivation();
		}
	}
	
	
	void CheckForTrapDeactivation()
	{
		m_bodyEnumeratorTrap = m_RegisteredBodies.GetEnumerator();
		while( m_bodyEnumeratorTrap.MoveNext() )
		{
			BodyComponent body = m_bodyEnumeratorTrap.Current;
			body.OnTrapDeactivation();
		}
	}

	/// <summary>
	/// Hit selection is left entirely to attackAction.WillActionHit; impulseRadius is read only
	/// when scaleWithDistance is set.
	/// </summary>
	public void DamageAllBodiesWithinRange(ActionAbility attackAction, int damageAmount, BodyComponentNPC perpetrator, DamageType damageType, float impulseStrengthPointBlank, float impulseDurationPointBlank, float impulseRadius, bool scaleWithDistance)
	{
		m_bodyEnumeratorDamage = m_RegisteredBodies.GetEnumerator();

		Vector3 perpetratorColliderCenter = perpetrator.GetColliderCenter();

		while (m_bodyEnumeratorDamage.MoveNext())
		{
			BodyComponent body = m_bodyEnumeratorDamage.Current;

			if (null == body)
			{
				continue;
			}

			if (body == perpetrator)
			{
				continue;
			}

			if (!body.gameObject.activeInHierarchy)
			{
				continue;
			}

			if (attackAction.WillActionHit(body, true))
			{
				Vector3 explosionImpulseVector = Vector3.zero;
				float impulseTime = impulseDurationPointBlank;

				// With zero or negative strength the impulse stays zero, but the full duration is
				// still passed on.
				if (impulseStrengthPointBlank > 0)
				{
					explosionImpulseVector = body.GetColliderCenter() - perpetratorColliderCenter;
					float distance = explosionImpulseVector.magnitude;
					explosionImpulseVector.Normalize();
					if (scaleWithDistance)
					{
                        // Scale falls linearly from 1 at the center to 0 at the radius and is
                        // clamped at 0 beyond it. Example: radius 10 and distance 4 give 0.6, so
                        // strength 20 becomes 12 and duration 0.5 becomes 0.3.
                        float impulseRatioScale = Mathf.Max(0, 1 - distance / impulseRadius);
						explosionImpulseVector *= impulseStrengthPointBlank * impulseRatioScale;
						impulseTime *= impulseRatioScale;
					}
					else
					{
						explosionImpulseVector *= impulseStrengthPointBlank;
					}
				}

				body.TakeDamage(damageAmount, perpetrator, damageType, explosionImpulseVector, impulseTime);
			}
		}
	}

	/// <summary>
	/// Hits every other active registered body whose collider center lies within radius of the
	/// perpetrator's; the impulse always scales down with distance.
	/// </summary>
	public void DamageAllBodiesWithinRadius( BodyComponent perpetrator, float radius, int damageAmount, DamageType damageType, float impulseStrengthPointBlank, float impulseDurationPointBlank )
	{
		m_bodyEnumeratorDamage = m_RegisteredBodies.GetEnumerator();
		
		Vector3 perpetratorColliderCenter = perpetrator.GetColliderCenter();

		// perpetratorNPC is null when the perpetrator is not an NPC, and that null is what
		// TakeDamage receives.
		BodyComponentNPC perpetratorNPC = perpetrator as BodyComponentNPC;
		
		while( m_bodyEnumeratorDamage.MoveNext() )
		{
			BodyComponent body = m_bodyEnumeratorDamage.Current;
			
			if( null == body )
			{
				continue;
			}
			
			if( body == perpetrator )
			{
				continue;
			}
			
			if( ! body.gameObject.activeInHierarchy )
			{
				continue;
			}
			
			Vector3 bodyColliderCenter = body.GetColliderCenter();
			
			// Comparing squared values avoids a square root. Example: radius 3 admits any squared
			// distance up to 9.
			if(( perpetratorColliderCenter - bodyColliderCenter ).sqrMagnitude > radius * radius )
			{
				continue;
			}

			Vector3 explosionImpulseVector = Vector3.zero;
			float impulseTime = impulseDurationPointBlank;
			if (impulseStrengthPointBlank > 0)
			{
				explosionImpulseVector = body.GetColliderCenter() - perpetratorColliderCenter;
				float distance = explosionImpulseVector.magnitude;
				explosionImpulseVector.Normalize();
                // Inside the radius, the ratio lies between 0 and 1. Example: radius 5 and
                // distance 2 give 0.6, so a strength of 10 pushes with 6 for 0.6 of the duration.
                float impulseRatioScale = Mathf.Max(0, 1 - distance / radius);
				explosionImpulseVector *= impulseStrengthPointBlank * impulseRatioScale;
				impulseTime *= impulseRatioScale;
			}

			body.TakeDamage( damageAmount, perpetratorNPC, damageType, explosionImpulseVector, impulseTime );
		}
	}

	public void RegisterZapWall(ZapWall zapper)
	{
		if(!m_ZapWallList.Contains(zapper))
		{
			m_ZapWallList.Add(zapper);
		}
	}


	public static void SetGoal(string goalText)
	{
		m_CurrentGoalText = goalText;
	}

	/// <summary>
	/// Shared static scratch list; SaveGame clears and refills it on every save.
	/// </summary>
	static List<string> s_stringList = new List<string>();
	static List<string>.Enumerator s_stringListIterator;

	/// <summary>
	/// Each active projectile saves itself under its own key, and the key list is written last so
	/// LoadGame can find them.
	/// </summary>
	public void SaveGame(ES2Writer activeWriter)
	{
		//current goal
		activeWriter.Write(m_CurrentGoalText, "m_CurrentGoalText");
		
		m_projectilesIterator = m_activeProjectiles.GetEnumerator();
        s_stringList.Clear();
		TMCProjectile projectile;
		int projectileID = 0;
		while (m_projectilesIterator.MoveNext())
		{
			projectile = m_projectilesIterator.Current;

			// Keys are numbered in list order: three projectiles become "Projectile0",
			// "Projectile1" and "Projectile2".
			string saveString = "Projectile" + projectileID.ToString();
			projectileID++;

			s_stringList.Add(saveString);
			projectile.SaveComponent(activeWriter, saveString);
		}
		activeWriter.Write(s_stringList, "activeProjectileList");
	}

	/// <summary>
	/// Part of the load sequence PreLoadGame, LoadGame, PostLoadGame; it despawns and drops every
	/// current projectile so loaded ones do not stack on top of them.
	/// </summary>
	public void PreLoadGame()
	{
		m_projectilesIterator = m_activeProjectiles.GetEnumerator();
		while (m_projectilesIterator.MoveNext())
		{
			TMCProjectile projectile = m_projectilesIterator.Current;
			projectile.OnProjectileDespawn();
		}

		m_activeProjectiles.Clear();
	}
	
	/// <summary>
	/// Every saved key is restored as a parasite spore taken from the pool, whatever type was saved
	/// under it.
	/// </summary>
	public void LoadGame(ES2Reader activeReader)
	{
		//current goal
		m_CurrentGoalText = activeReader.Read<string>("m_CurrentGoalText");

		List<string> projectilesList = activeReader.ReadList<string>("activeProjectileList");
		s_stringListIterator = projectilesList.GetEnumerator();
		while (s_stringListIterator.MoveNext())
		{
			string tag = s_stringListIterator.Current;

			GameObject projectileInstance = m_parasiteProjectilePool.Get();

			TMCProjectileParasiteSpore parasiteProj = projectileInstance.GetComponent<TMCProjectileParasiteSpore>();

			// PreLoadComponent runs before the data is read, and registering afterwards makes the
			// projectile part of the active list ticked by updates.
			parasiteProj.PreLoadComponent();
			parasiteProj.LoadComponent(activeReader, tag);

			RegisterProjectile(parasiteProj);
		}
	}

	/// <summary>
	/// Runs after LoadGame, once every projectile is registered, so each one can finish loading in
	/// PostLoadComponent.
	/// </summary>
	public void PostLoadGame()
	{
		m_projectilesIterator = m_activeProjectiles.GetEnumerator();
		while (m_projectilesIterator.MoveNext())
		{
			m_projectilesIterator.Current.PostLoadComponent();
		}
	}

	/// <summary>
	/// NameToLayer returns -1 for a missing layer, and &amp; 31 maps that to bit 31. The first line
	/// has no &amp; 31 but gives the same bit, since C# keeps only the low five bits of an int
	/// shift count.
	/// </summary>
	public static LayerMask ComposeTerrainLayerMask()
	{
		LayerMask pMask = 1<<LayerMask.NameToLayer("Player");
		pMask |= 1<<(LayerMask.NameToLayer("Ghost") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("PlayerGhost") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("GhostIgnoreRaycast") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("Ignore Raycast") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("PathMask") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("SpaceDungeonPathMask") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("EditorOnly") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("PlayerOnlyCollision") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("VisBlocker") & 31);
		// After inversion the terrain mask hits everything except player, ghost, ignore-raycast,
		// path, editor, player-only and vis-blocker layers.
		pMask = ~pMask;
		
		return pMask;
	}

	/// <summary>
	/// The only include-only mask: it hits the ReduxPlacement layer and nothing else.
	/// </summary>
	public static LayerMask ComposeReduxPlacementLayerMask()
	{
		LayerMask pMask = 1 << LayerMask.NameToLayer("ReduxPlacement");
		return pMask;
	}

	/// <summary>
	/// Matches the terrain mask except that both path layers stay hittable.
	/// </summary>
	public static LayerMask ComposePlayerSprayLayerMask()
	{
		LayerMask pMask = 1<<LayerMask.NameToLayer("Player");
		pMask |= 1<<(LayerMask.NameToLayer("Ghost") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("PlayerGhost") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("GhostIgnoreRaycast") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("Ignore Raycast") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("EditorOnly") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("PlayerOnlyCollision") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("VisBlocker") & 31);
		pMask = ~pMask;

		return pMask;
	}

	/// <summary>
	/// Unlike the spray mask, this one keeps the Ghost layer hittable but excludes ZapWall.
	/// </summary>
	public static LayerMask ComposePlayerVisionLayerMask()
	{
		LayerMask pMask = 1<<LayerMask.NameToLayer("Player");
		pMask |= 1<<(LayerMask.NameToLayer("ZapWall") & 31); //Dont raycast zapWall when spraying to avoid targeting one when thats not desired
		pMask |= 1<<(LayerMask.NameToLayer("PlayerGhost") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("GhostIgnoreRaycast") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("Ignore Raycast") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("EditorOnly") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("PlayerOnlyCollision") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("VisBlocker") & 31);
		pMask = ~pMask;

		return pMask;
	}

	/// <summary>
	/// Player and VisBlocker stay visible to AI, while zap walls, ghosts, BloodAdded and
	/// player-only collision are see-through.
	/// </summary>
	public static LayerMask ComposeAIVisionLayerMask()
	{
		LayerMask pMask = 1<<LayerMask.NameToLayer("ZapWall");
		pMask |= 1<<(LayerMask.NameToLayer("Ghost") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("PlayerGhost") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("GhostIgnoreRaycast") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("Ignore Raycast") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("EditorOnly") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("BloodAdded") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("PlayerOnlyCollision") & 31);
		pMask = ~pMask;

		return pMask;
	}

	/// <summary>
	/// Same exclusions as the player LOS mask except VisBlocker, which stays hittable here.
	/// </summary>
	public static LayerMask ComposeWaypointLayerMask()
	{
		LayerMask pMask = 1<<LayerMask.NameToLayer("Player");
		pMask |= 1<<(LayerMask.NameToLayer("ZapWall") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("Ghost") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("PlayerGhost") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("GhostIgnoreRaycast") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("Ignore Raycast") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("PathMask") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("SpaceDungeonPathMask") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("EditorOnly") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("BloodAdded") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("PlayerOnlyCollision") & 31);
		pMask = ~pMask;

		return pMask;
	}	

	/// <summary>
	/// The widest exclusion set, adding VisBlocker to the waypoint set;
	/// ScanForPlayerTargetedBodiesOrFrobbables uses it when the player is not ghosted.
	/// </summary>
	public static LayerMask ComposePlayerLOSLayerMask()
	{
		LayerMask pMask = 1<<LayerMask.NameToLayer("Player");
		pMask |= 1<<(LayerMask.NameToLayer("ZapWall") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("Ghost") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("PlayerGhost") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("GhostIgnoreRaycast") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("Ignore Raycast") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("PathMask") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("SpaceDungeonPathMask") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("EditorOnly") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("BloodAdded") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("PlayerOnlyCollision") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("VisBlocker") & 31);
		pMask = ~pMask;
		
		return pMask;
	}

	/// <summary>
	/// Identical to the player LOS mask except that the Ghost layer stays hittable.
	/// </summary>
	public static LayerMask ComposePlayerGhostedLOSLayerMask()
	{
		LayerMask pMask = 1<<LayerMask.NameToLayer("Player");
		pMask |= 1<<(LayerMask.NameToLayer("ZapWall") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("PlayerGhost") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("GhostIgnoreRaycast") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("Ignore Raycast") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("PathMask") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("SpaceDungeonPathMask") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("EditorOnly") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("BloodAdded") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("PlayerOnlyCollision") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("VisBlocker") & 31);
		pMask = ~pMask;

		return pMask;
	}

	/// <summary>
	/// Player and ZapWall both stay hittable by attacks under this mask.
	/// </summary>
	public static LayerMask ComposeAttackLayerMask()
	{
		LayerMask pMask = 1<<LayerMask.NameToLayer("Ghost");
		pMask |= 1<<(LayerMask.NameToLayer("GhostIgnoreRaycast") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("Ignore Raycast") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("PlayerOnlyCollision") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("PlayerGhost") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("EditorOnly") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("BloodAdded") & 31);
		pMask = ~pMask;

		return pMask;
	}

	/// <summary>
	/// Same as the attack mask with ZapWall added to the excluded layers.
	/// </summary>
	public static LayerMask ComposeAttackLayerMaskIgnoreZapWall()
	{
		LayerMask pMask = 1 << LayerMask.NameToLayer("Ghost");
		pMask |= 1 << (LayerMask.NameToLayer("ZapWall") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("PlayerGhost") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("Ignore Raycast") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("GhostIgnoreRaycast") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("PlayerOnlyCollision") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("EditorOnly") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("BloodAdded") & 31);
		pMask = ~pMask;

		return pMask;
	}

	/// <summary>
	/// Differs from the terrain mask in keeping Ignore Raycast hittable and in excluding
	/// BloodAdded.
	/// </summary>
	public static LayerMask ComposeHazardLayerMask()
	{
		LayerMask pMask = 1<<LayerMask.NameToLayer("Player");
		pMask |= 1<<(LayerMask.NameToLayer("Ghost") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("PlayerGhost") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("GhostIgnoreRaycast") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("PathMask") & 31);
		pMask |= 1<<(LayerMask.NameToLayer("SpaceDungeonPathMask") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("EditorOnly") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("PlayerOnlyCollision") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("BloodAdded") & 31);
		pMask |= 1 << (LayerMask.NameToLayer("VisBlocker") & 31);
		pMask = ~pMask;

		return pMask;
	}
}
