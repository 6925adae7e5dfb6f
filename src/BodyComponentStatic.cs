using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A fixed world piece whose energy (health) is shared by its co-parents and child slaves; zero
/// energy means ghosted, any energy means filled.
/// </summary>
public class BodyComponentStatic : BodyComponent
{
	/// <summary>
	/// Steps of a drain or fill that is spread over frames; a drain runs DrainingCoParents to
	/// HidingFillActives, a fill runs FillingCoParents to ShowingFillActives, and both end AtRest.
	/// </summary>
	enum AmortizedDependencyState
	{
		AtRest,
		DrainingCoParents,
		DrainingSlaves,
		ShowingGhostActives,
		HidingFillActives,
		FillingCoParents,
		FillingSlaves,
		HidingGhostActives,
		ShowingFillActives,
	}

	private const float kImpulseDuration = 0.5f;		// It looks like we're not using impulse durations to make characters fly.
														// There are other things pushing players in that case
	[SerializeField] private List<BodyComponentStatic> m_coParents = new List<BodyComponentStatic>();	// This is for lifedrain. Use this for lifedrainpoints, gate capsules, healthobjects, and other cases where
																										// the 3D model of a static object is in pieces & the health is shared
																										// The master asks the coparents to do the work.
	[SerializeField] private List<GameObject> m_activeOnlyWhenGhosted = new List<GameObject>();			// OneTimeReward within a DrainablePlatform
	[SerializeField] private List<GameObject> m_activeOnlyWhenFilled = new List<GameObject>();				// Gem Platforms used by Canip
	public bool m_canBeFilled = true;																		// false if you've hacked and set the health to 0 via console commands
																											// He lied! I use it to determine if an object is part of the puzzle. e.g. no fill if w/in tetrahedron

	[System.NonSerialized] private BodyComponentStatic m_masterCoParent = null;							// Assigned at runtime
	[System.NonSerialized] private BodyComponentStatic m_masterParent = null;							// Assigned at runtime. Use this if you have a gameobject with a static body on several child gameobjects, where
																										// riddling every gameobject with a static body is redundant and wasteful computation
	[System.NonSerialized] private bool m_wasGhostedDuringPreviousSave = false;

	[SerializeField] private BodyStateStaticIdle m_bodyStateIdle = new BodyStateStaticIdle();
	[SerializeField] private BodyStateGhosted m_bodyStateGhosted = new BodyStateGhosted();

	/// <summary>
	/// Starts with a request for the idle state, so a body is idle until something asks for
	/// ghosted.
	/// </summary>
	[System.NonSerialized] private BodyFSM m_staticBodyFSM = new BodyFSM(new BodyStateStaticIdle.Request());
	[System.NonSerialized] private List<BodyComponentStatic> m_slaveStaticBodies = new List<BodyComponentStatic>();
	private AmortizedDependencyState m_amortizedDependencyState = AmortizedDependencyState.AtRest;
	/// <summary>
	/// Shared by the co-parent and slave steps; BecomeGhosted and BecomeFilled reset it to the
	/// start of m_coParents, so a new request restarts the sequence from the first co-parent.
	/// </summary>
	private List<BodyComponentStatic>.Enumerator m_staticBodyIterator;
	private List<GameObject>.Enumerator m_gameObjectIterator;
	/// <summary>
	/// Holds a copy of the non-null entries only, so the per-frame steps see no null entries from
	/// the prepared list.
	/// </summary>
	private List<GameObject> m_gameObjectsToIterateOn = new List<GameObject>();
	/// <summary>
	/// Remembered so the co-parents and slaves drained on later frames use the same speed as the
	/// master.
	/// </summary>
	private bool m_instantDrainRequested = false;
	private bool m_fillTransitionsToIdle = false;

	[Tooltip("Localized tag that represents reticle text that appears when human player is about to frob this thing. Defaults to 'Use' if blank")]
	[SerializeField] private string m_localizedTagForUseReticle = string.Empty;

	/// <summary>
	/// Static and so shared by every instance; it is only read inside
	/// RegisterDependenciesWithWorldManager and is never held across frames.
	/// </summary>
	static private List<GameObject>.Enumerator s_gameObjectEnumerator;
	private List<GameObject>.Enumerator m_preparationEnumerator;
	private List<BodyComponentStatic>.Enumerator m_bodyEnumerator;

	#region Startup / Load
	//
	//	Scene loading, Rig attachment, ect
	//
	#region Execution Order
	public BodyComponentStatic() : base() { }

	public override GroupID GetSelfIdentifierFromBody()
	{
		return null;
	}

	public override bool ShouldDisplayName()
	{
		return false;
	}

	private bool IsStaticSlave()
	{
		return (null != m_masterParent);
	}

	public override bool CanHaveNounTaken()
	{
		return false;
	}

	public override Vector3 GetHeadPosition()
	{
		return transform.position;
	}

	public void RegisterMasterCoParent(BodyComponentStatic masterCoParent)
	{
		m_masterCoParent = masterCoParent;
		// Copies the master's energy and maximum so the whole group starts from the same numbers;
		// this runs in the master's Awake, so the master's values must already be set by then.
		SetCurrentHealth(m_masterCoParent.GetCurrentHealth());
		m_HealthMax = m_masterCoParent.m_HealthMax;
	}

	public void RegisterMasterParent(BodyComponentStatic masterParent)
	{
		m_masterParent = masterParent;
		SetCurrentHealth(masterParent.GetCurrentHealth());
		m_HealthMax = masterParent.m_HealthMax;
	}

	protected override void AwakeBody()
	{
		m_amortizedDependencyState = AmortizedDependencyState.AtRest;

		// State Machine Initialization
		List<IFSMStateInterface> allBodyStates = new List<IFSMStateInterface>();
		allBodyStates.Add(m_bodyStateIdle);
		allBodyStates.Add(m_bodyStateGhosted);
		m_staticBodyFSM.InitAndStartBodyFSM(this, allBodyStates);

		// Recursive Registration of dependencies
		foreach (BodyComponentStatic body in m_coParents)
		{
			if (null == body)
			{
				UtilityMethods.Error(gameObject.name + ": m_coParents has a null entry, which will cause errors. Please Shift-Delete that empty slot", gameObject);
				continue;
			}

			// Registration runs in Awake so co-parents know their master before any Start collects
			// slaves.
			body.RegisterMasterCoParent(this);
		}
	}

	/// <summary>
	/// Compiled out of builds, so it may only report problems and must never change state.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void CheckForErrors()
	{
		bool hasCoParent = (null != m_masterCoParent);
		if (hasCoParent && m_coParents.Count > 0)
		{
			// Co-parents of a co-parent would let a drain or fill call back into the group without
			// end.
			Debug.LogWarning(gameObject.name + ": To prevent infinite recusion, a co-parent is not allowed to have its own co-parents", this);
		}

		if (null == GetComponent<MeshFilter>())
		{
			Debug.LogWarning(gameObject.name + " is a static body that is missing a MeshFilter component", this);
		}

		// Have at it
		m_preparationEnumerator = m_activeOnlyWhenGhosted.GetEnumerator();
		while (m_preparationEnumerator.MoveNext())
		{
			GameObject currentGameobject = m_preparationEnumerator.Current;
			if (null == currentGameobject)
			{
				UtilityMethods.Error("activeOnlyWhenGhosted within " + name + " has a null entry in the array", gameObject);
				continue;
			}

			// An object that starts inactive is turned on only when the state changes, which can
			// cause a hitch on that frame.
			if (!currentGameobject.activeInHierarchy)
			{
				UtilityMethods.Error(currentGameobject.name + " within activeOnlyWhenGhosted of " + name + " is currently inactive, which can cause performance hitch when ghosted. Let the game set this to inactive instead of doing that in the editor", gameObject);
			}
		}

		m_preparationEnumerator = m_activeOnlyWhenFilled.GetEnumerator();
		while (m_preparationEnumerator.MoveNext())
		{
			GameObject currentGameobject = m_preparationEnumerator.Current;
			if (null == currentGameobject)
			{
				UtilityMethods.Error("activeOnlyWhenFilled within " + name + " has a null entry in the array", gameObject);
				continue;
			}

			if (!currentGameobject.activeInHierarchy)
			{
				UtilityMethods.Error(currentGameobject.name + " within activeOnlyWhenFilled of " + name + " is currently inactive, which can cause performance hitch when filled. Let the game set this to inactive instead of doing that in the editor", gameObject);
			}
		}
	}

	protected override void StartBody()
	{
		// Only a master gets to collect the static slaves
		bool isMaster = (null == m_masterCoParent);	// Only masters get this field on startup (must start after Awake, so StartBody must be overriden)
		// Co-parents skip this so that only the master owns slaves and a slave is never counted
		// twice.
		if (isMaster)
		{
			// This includes inactive bodies? No: GetComponentsInChildren without a flag returns
			// active children only, so slaves under inactive children are not collected.
			BodyComponentStatic[] allStaticBodies = GetComponentsInChildren<BodyComponentStatic>();
			int mc = allStaticBodies.Length;
			for (int bodyIter = 0; bodyIter < mc; ++bodyIter)
			{
				BodyComponentStatic iteratedCoparent = allStaticBodies[bodyIter];
				if (iteratedCoparent == this)
				{
					continue;
				}

				// Co-parents nested under the master are already driven through m_coParents, so
				// they are not also added as slaves.
				if (m_coParents.Contains(iteratedCoparent))
				{
					continue;
				}

				iteratedCoparent.RegisterMasterParent(this);
				m_slaveStaticBodies.Add(iteratedCoparent);
			}
		}

		RegisterDependenciesWithWorldManager();

		CheckForErrors();
	}

	protected override void FirstUpdate()
	{
		// Loading sets the state in PostLoadBodyDerived instead, so doing it here would run the
		// group twice.
		if (GlobalManagers.GetInstance().m_SaveLoadManager.IsRestoringSceneFromSaveFile())
		{
			// Stop Right there. Save & Load only has properties, Don't do anything physical to anything in the scene. 
			return;
		}

		if (!IsStaticSlave())
		{			
			// If you are a normal static body & your health is already zero, you:
			//	(1) Are an abandoned save subfix body that lost its master body. Just inactivate it without touching coparents.
			//	(2) Always Start Ghosted
			bool isMaster = (null == m_masterCoParent);
			// Slaves and co-parents are driven by their master, so only a master picks the
			// starting state. Health 0 means ghosted; for example, with a maximum of 5, health 5
			// means filled and health 0 means ghosted.
			if (isMaster)
			{
				// INIT
				int health = GetCurrentHealth();
				if (health > 0)
				{
					BecomeFilled(transitionToIdle: true);
				}
				else
				{
					BecomeGhosted(null, instantly: true);
				}
			}
		}
	}

	// Meant to be called in "Start" because this needs all objects to be Awoken
	private void RegisterDependenciesWithWorldManager()
	{
		// Register PreplacedObjects
		WorldManager worldManager = GlobalManagers.GetInstance().m_WorldManager;
		// Registers this body and every active static body under it, slaves included.
		BodyComponentStatic[] allStaticBodies = gameObject.GetComponentsInChildren<BodyComponentStatic>();
		int p = allStaticBodies.Length;
		for (int idx = 0; idx < p; ++idx)
		{
			worldManager.RegisterBody(allStaticBodies[idx]);
		}

		s_gameObjectEnumerator = m_activeOnlyWhenGhosted.GetEnumerator();
		while (s_gameObjectEnumerator.MoveNext())
		{
			GameObject iteratedGameObject = s_gameObjectEnumerator.Current;
			if (null == iteratedGameObject)
			{
				// Let asserts handle it
				UtilityMethods.LogWarning(gameObject.name + ": m_activeOnlyWhenGhosted has a null entry. Shift-Delete that empty slot for better safety", gameObject);
				continue;
			}

			// Bodies under the linked objects are registered too, so they are known even when
			// those objects are switched on later.
			allStaticBodies = iteratedGameObject.GetComponentsInChildren<BodyComponentStatic>();
			int c = allStaticBodies.Length;
			for (int idx = 0; idx < c; ++idx)
			{
				worldManager.RegisterBody(allStaticBodies[idx]);
			}
		}

		s_gameObjectEnumerator = m_activeOnlyWhenFilled.GetEnumerator();
		while (s_gameObjectEnumerator.MoveNext())
		{
			GameObject iteratedGameObject = s_gameObjectEnumerator.Current;
			if (null == iteratedGameObject)
			{
				// Let asserts handle it
				UtilityMethods.LogWarning(gameObject.name + ": m_activeOnlyWhenFilled has a null entry. Shift-Delete that empty slot for better safety", gameObject);
				continue;
			}

			allStaticBodies = iteratedGameObject.GetComponentsInChildren<BodyComponentStatic>();
			int c = allStaticBodies.Length;
			for (int idx = 0; idx < c; ++idx)
			{
				worldManager.RegisterBody(allStaticBodies[idx]);
			}
		}
	}
	#endregion
	#endregion

	// All FSM management happens here
	protected override void UpdateBodyDerived(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused)
	{
		// While the world is paused, both the state machine and the spread-out steps stop, so a
		// drain or fill in progress waits.
		if (isWorldPaused)
		{
			return;
		}

		m_staticBodyFSM.TickFSM(scaledDeltaSeconds);
		UpdateAmortizedDependencies();
	}

	protected override void FixedUpdateBodyDerived(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused)
	{
		UtilityMethods.Error("Static bodies don't do FixedUpdateBodyDerived", gameObject);
	}

	protected override void LateUpdateBodyDerived(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused)
	{
		if (isWorldPaused)
		{
			return;
		}

		m_staticBodyFSM.LateTickFSM(scaledDeltaSeconds);
	}

	/// <summary>
	/// Advances at most one body or object per call, so a group of N co-parents, M slaves and K
	/// objects takes about N+M+K+4 frames.
	/// </summary>
	private void UpdateAmortizedDependencies()
	{
		switch (m_amortizedDependencyState)
		{
			case AmortizedDependencyState.DrainingCoParents:
			{
				if (m_staticBodyIterator.MoveNext())
				{
					BodyComponentStatic iteratedCoParent = m_staticBodyIterator.Current;
					// Unity's bool operator on Object also skips bodies that were destroyed after
					// the list was built.
					if (iteratedCoParent)
					{
						iteratedCoParent.BecomeGhosted(null, m_instantDrainRequested);
					}
				}
				else
				{
					m_amortizedDependencyState = AmortizedDependencyState.DrainingSlaves;
					m_staticBodyIterator = m_slaveStaticBodies.GetEnumerator();
				}
			}
			break;

			case AmortizedDependencyState.DrainingSlaves:
			{
				if (m_staticBodyIterator.MoveNext())
				{
					BodyComponentStatic iteratedSlave = m_staticBodyIterator.Current;
					if (iteratedSlave)
					{
						iteratedSlave.BecomeGhosted(null, m_instantDrainRequested);
					}
				}
				else
				{
					m_amortizedDependencyState = AmortizedDependencyState.ShowingGhostActives;
					PrepareGameObjectsForIteration(m_activeOnlyWhenGhosted);
				}
			}
			break;

			case AmortizedDependencyState.ShowingGhostActives:
			{
				if (m_gameObjectIterator.MoveNext())
				{
					GameObject iteratedGameObject = m_gameObjectIterator.Current;
					if (null != iteratedGameObject)
					{
						// The activeSelf check skips objects that need no change, so SetActive is
						// called only when the state actually changes.
						if (!iteratedGameObject.activeSelf)
						{
							iteratedGameObject.SetActive(true);
						}
					}
					else
					{
						// Let asserts handle it
						UtilityMethods.LogWarning(gameObject.name + ": m_activeOnlyWhenGhosted has a null entry. Shift-Delete that empty slot for better safety", gameObject);
					}
				}
				else
				{
					m_amortizedDependencyState = AmortizedDependencyState.HidingFillActives;
					PrepareGameObjectsForIteration(m_activeOnlyWhenFilled);
				}
			}
			break;

			case AmortizedDependencyState.HidingFillActives:
			{
				if (m_gameObjectIterator.MoveNext())
				{
					GameObject iteratedGameObject = m_gameObjectIterator.Current;
					if (null != iteratedGameObject)
					{
						if (iteratedGameObject.activeSelf)
						{
							// This will detach stuff from their PlayerRigPlatform if there are any
							WorldManager.s_PlayerBody.CheckForPlatformDetachment(iteratedGameObject.transform);
							iteratedGameObject.SetActive(false);
						}
					}
					else
					{
						// Let asserts handle it
						UtilityMethods.LogWarning(gameObject.name + ": m_activeOnlyWhenFilled has a null entry. Shift-Delete that empty slot for better safety", gameObject);
					}
				}
				else
				{
					m_amortizedDependencyState = AmortizedDependencyState.AtRest;
					// The walkable area changed, so NPC navigation is rebuilt once at the end of
					// the sequence, not once per object.
					GlobalManagers.GetInstance().m_NPCManager.m_navGrid.ResetNavGrid();
				}
			}
			break;

			case AmortizedDependencyState.FillingCoParents:
			{
				if (m_staticBodyIterator.MoveNext())
				{
					BodyComponentStatic iteratedCoParent = m_staticBodyIterator.Current;
					if (iteratedCoParent)
					{
						iteratedCoParent.BecomeFilled(m_fillTransitionsToIdle);
					}
				}
				else
				{
					m_amortizedDependencyState = AmortizedDependencyState.FillingSlaves;
					m_staticBodyIterator = m_slaveStaticBodies.GetEnumerator();
				}
			}
			break;

			case AmortizedDependencyState.FillingSlaves:
			{
				if (m_staticBodyIterator.MoveNext())
				{
					BodyComponentStatic iteratedSlave = m_staticBodyIterator.Current;
					if (iteratedSlave)
					{
						iteratedSlave.BecomeFilled(m_fillTransitionsToIdle);
					}
				}
				else
				{
					m_amortizedDependencyState = AmortizedDependencyState.HidingGhostActives;
					PrepareGameObjectsForIteration(m_activeOnlyWhenGhosted);
				}
			}
			break;

			case AmortizedDependencyState.HidingGhostActives:
			{
				if (m_gameObjectIterator.MoveNext())
				{
					GameObject iteratedGameObject = m_gameObjectIterator.Current;
					if (null != iteratedGameObject)
					{
						if (iteratedGameObject.activeSelf)
						{
							// This will detach stuff from their PlayerRigPlatform if there are any
							WorldManager.s_PlayerBody.CheckForPlatformDetachment(iteratedGameObject.transform);
							iteratedGameObject.SetActive(false);
						}
					}
					else
					{
						// Let asserts handle it
						UtilityMethods.LogWarning(gameObject.name + ": m_activeOnlyWhenGhosted has a null entry. Shift-Delete that empty slot for better safety", gameObject);
					}
				}
				else
				{
					m_amortizedDependencyState = AmortizedDependencyState.ShowingFillActives;
					PrepareGameObjectsForIteration(m_activeOnlyWhenFilled);
				}
			}
			break;

			case AmortizedDependencyState.ShowingFillActives:
			{
				if (m_gameObjectIterator.MoveNext())
				{
					GameObject iteratedGameObject = m_gameObjectIterator.Current;
					if (null != iteratedGameObject)
					{
						if (!iteratedGameObject.activeSelf)
						{
							iteratedGameObject.SetActive(true);
						}
					}
					else
					{
						// Let asserts handle it
						UtilityMethods.LogWarning(gameObject.name + ": m_activeOnlyWhenFilled has a null entry. Shift-Delete that empty slot for better safety", gameObject);
					}
				}
				else
				{
					m_amortizedDependencyState = AmortizedDependencyState.AtRest;
					GlobalManagers.GetInstance().m_NPCManager.m_navGrid.ResetNavGrid();
				}
			}
			break;

			case AmortizedDependencyState.AtRest:
			default:
			{
				break;
			}
		}
	}

	/// <summary>
	/// Takes a snapshot of the list, so changes made to the list during the steps do not break the
	/// enumerator.
	/// </summary>
	private void PrepareGameObjectsForIteration(List<GameObject> parentObjectList)
	{
		m_gameObjectsToIterateOn.Clear();

		m_preparationEnumerator = parentObjectList.GetEnumerator();
		while (m_preparationEnumerator.MoveNext())
		{
			GameObject iteratedGameObject = m_preparationEnumerator.Current;
			if (null == iteratedGameObject)
			{
				continue;
			}

			m_gameObjectsToIterateOn.Add(iteratedGameObject);
		}

		m_gameObjectIterator = m_gameObjectsToIterateOn.GetEnumerator();
	}

	// Disable the HackablePlatformComponents
	protected override void OnDisableBodyDerived()
	{
		// A platform that is switched off must let go of the player first.
		WorldManager.s_PlayerBody.CheckForPlatformDetachment(transform);
	}

	protected override void OnEnableBodyDerived()
	{
	}

	protected override void OnDestroyBodyDerived()
	{
		// Slaves never registered themselves, so only non-slaves unregister.
		bool isMaster = !IsStaticSlave();
		if (isMaster)
		{
			GlobalManagers gameManagers = GlobalManagers.GetInstance();
			gameManagers.m_WorldManager.UnRegisterBody(this);
		}
	}

	//-----------------------
	//	Queries
	//-----------------------

	public override bool CanBeInspected(Vector3 inspectorPosition)
	{
		return false;
	}

	public bool IsMaster()
	{
		// True only for a body that is neither a co-parent nor a slave.
		bool isSingleton = (null == m_masterCoParent) && !IsStaticSlave();
		return isSingleton;
	}

	#region State Queries
	public override bool IsGhosted()
	{
		return (m_bodyStateGhosted == m_staticBodyFSM.GetCurrentBodyState());
	}

	public override bool ShouldBeGhosted()
	{
		// If I am a static slave, use my master's state as the truth
		if (null != m_masterParent)
		{
			// A slave has no energy of its own that matters; its master decides.
			return m_masterParent.ShouldBeGhosted();
		}

		// Battery state determination
		float health = GetCurrentHealth();
		return (health <= 0.0f);
	}

	public override bool IsIdle()
	{
		return m_staticBodyFSM.IsCurrentStateWithNoPendingRequests(m_bodyStateIdle);
	}

	// Cannot be picked up since it is anchored to the ground
	public override bool CanBePickedUp(bool PlayerGhosted)
	{
		return false;
	}
	#endregion

	#region Body State Requests
	public override void BecomeGhosted(BodyComponentNPC perpetrator, bool instantly)
	{
		// The body's own state changes through the state machine, and its dependents follow
		// through the spread-out steps.
		FSMStateRequest request = new BodyStateGhosted.Request(perpetrator, instantly);
		m_staticBodyFSM.RequestStateChange(request);

		// Tell all co-parents to become ghosted as well
		m_amortizedDependencyState = AmortizedDependencyState.DrainingCoParents;
		m_staticBodyIterator = m_coParents.GetEnumerator();
		m_instantDrainRequested = instantly;

		// If this is ghosted from an debug command or just normal game startup, need those to finish now! (otherwise platforms drift sometimes)
		if (instantly)
		{
			// An instant request runs every step now. This ends because every step either moves
			// the enumerator forward or goes to the next state, and the last state is AtRest.
			for (; ; )
			{
				UpdateAmortizedDependencies();
				if (AmortizedDependencyState.AtRest == m_amortizedDependencyState)
				{
					break;
				}
			}
		}
	}

	public void BecomeFilled(bool transitionToIdle)
	{
		// Self
		if (transitionToIdle)
		{
			// Without this flag the body's own state is left as it is and only the dependents are
			// filled over later frames.
			FSMStateRequest request = new FSMStateRequest(typeof(BodyStateStaticIdle));
			m_staticBodyFSM.RequestStateChange(request);
		}

		// Start FillingCoParents
		m_amortizedDependencyState = AmortizedDependencyState.FillingCoParents;
		m_staticBodyIterator = m_coParents.GetEnumerator();
		m_fillTransitionsToIdle = transitionToIdle;

		// If this is filled from an debug command or just normal game startup, need those to finish now! (otherwise platforms drift sometimes)
		if (transitionToIdle)
		{
			// Filling with transitionToIdle finishes in the same call, the same way an instant
			// ghosting does.
			for (; ; )
			{
				UpdateAmortizedDependencies();
				if (AmortizedDependencyState.AtRest == m_amortizedDependencyState)
				{
					break;
				}
			}
		}
	}
	#endregion

	#region Behavior Handling
	public override BehaviorComponent GetBehaviorCapabilities(bool bUseGroupThink)
	{
		return null;
	}
	#endregion

	#region Debug
	protected override string DoBodyDebugInfo()
	{
		string debuggingNotification = "Currently Debugging\n" + name;
		UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, transform.position + transform.up, debuggingNotification, Color.cyan);

		string debuggingInfo = string.Empty;

		if (IsStaticSlave())
		{
			debuggingInfo += "\tStaticSlave\n";
		}
		else if (null == m_masterCoParent)
		{
			debuggingInfo += "\tStaticMaster\n";
		}
		else
		{
			debuggingInfo += "\tCo-parent of " + m_masterCoParent + "\n";
		}

		debuggingInfo += "\t" + m_amortizedDependencyState.ToString();
		if (m_staticBodyIterator.Current)
		{
			debuggingInfo += ": " + m_staticBodyIterator.Current.name;
		}
		if (m_gameObjectIterator.Current)
		{
			debuggingInfo += ": " + m_gameObjectIterator.Current.name;
		}
		debuggingInfo += "\n"; 

		debuggingInfo += m_staticBodyFSM.DoBodyFSMDebugInfo();

		return debuggingInfo;
	}
	#endregion

	#region LifeDrain (DrainablePlatform)
	public override bool CanStartDrain(Vector3 DrainerPosition)
	{
		// We can have debug controls for convenience!
		if (!DebugConsoleScript.s_drainEnabled)
		{
			return false;
		}

		if (IsStaticSlave())
		{
			return false;
		}

		// A ghosted player cannot drain, and nothing is drained from an empty body.
		bool retVal = ((GetCurrentHealth() > 0) && !WorldManager.s_PlayerObjectScript.isGhosted);
		if (retVal)
		{
			float distanceSquared = (m_BodyCenter.position - DrainerPosition).sqrMagnitude;
			retVal = distanceSquared <= (m_DrainableDistance * m_DrainableDistance);
		}

		return retVal;
	}

	public override void StartLifeDrain()
	{
		// Intentionally not touching this! Why? Because all the slaves & co-parent are being asked to do
		// the drain in DoLifeDrainDerived
	}

	public int DoLifeDrainMaster()
	{
		// Cache
		int preDrainLife = GetCurrentHealth();

		// Draining empties the whole group at once and returns the energy it had before; for
		// example, 3 of 5 returns 3 and the group goes to 0.
		if (preDrainLife > 0)
		{
			// Self
			SetCurrentHealth(0);

			// Co-parents
			m_bodyEnumerator = m_coParents.GetEnumerator();
			while (m_bodyEnumerator.MoveNext())
			{			
				// Assumes m_coParents has no null entries; one that does throws here, which is why
				// Awake reports them.
				m_bodyEnumerator.Current.SetCurrentHealth(0);
			}

			// Slaves
			m_bodyEnumerator = m_slaveStaticBodies.GetEnumerator();
			while (m_bodyEnumerator.MoveNext())
			{
				m_bodyEnumerator.Current.SetCurrentHealth(0);
			}
		}

		// Instantiating an effect stops and becomes ghosted
		return preDrainLife;
	}

	protected override int DoLifeDrainDerived()
	{
		int preDrainLife = 0;
		bool isMaster = (null == m_masterCoParent);
		if (isMaster)
		{
			preDrainLife = DoLifeDrainMaster();
		}
		else
		{
			preDrainLife = m_masterCoParent.DoLifeDrainMaster();
		}

		return preDrainLife;
	}

	public void StopLifeDrainMaster()
	{
		// The visible change happens only when the drain stops, and only if the energy really
		// reached zero.
		if (ShouldBeGhosted())
		{
			BecomeGhosted(null, instantly: false);
		}
	}

	public override void StopLifeDrain()
	{
		// This wont cause a recursive loop because co-parents of a co-parent are not allowed
		bool isMaster = (null == m_masterCoParent);
		if (isMaster)
		{
			StopLifeDrainMaster();
		}
		else
		{
			m_masterCoParent.StopLifeDrainMaster();
		}
	}
	#endregion

	#region LifeFill (HackablePlatform)
	protected override bool CanStartFillDerived()
	{
		// Slaves are never filled directly; the player fills the master.
		return m_canBeFilled && !IsStaticSlave();
	}

	public override void StartLifeFill()
	{
		// Intentionally not touching this! Why? Because all the slaves & co-parent are just going to be asked to do
		// the fill in DoLifeFillDerived
	}

	public int DoLifeFillMaster()
	{
		// Cache
		int preDrainLife = GetCurrentHealth();
		// The energy returned is what was missing; for example, 2 of 5 gives 3. A full group gives
		// 0 and nothing is written.
		int drainableAmount = m_HealthMax - preDrainLife;
		if (drainableAmount > 0)
		{
			// Self
			SetCurrentHealth(m_HealthMax);

			// Co-parents
			m_bodyEnumerator = m_coParents.GetEnumerator();
			while (m_bodyEnumerator.MoveNext())
			{
				m_bodyEnumerator.Current.SetCurrentHealth(m_HealthMax);
			}

			// Slaves
			m_bodyEnumerator = m_slaveStaticBodies.GetEnumerator();
			while (m_bodyEnumerator.MoveNext())
			{
				m_bodyEnumerator.Current.SetCurrentHealth(m_HealthMax);
			}
		}

		// Instantiating an effect stops and becomes ghosted
		return drainableAmount;
	}

	protected override int DoLifeFillDerived()
	{
		// Instantiating an effect stops and becomes ghosted
		int filledAmount = 0;

		FXManager.PlayEffect(gameObject, m_FillingFX);

		bool isMaster = (null == m_masterCoParent);
		if (isMaster)
		{
			filledAmount = DoLifeFillMaster();
		}
		else
		{
			filledAmount = m_masterCoParent.DoLifeFillMaster();
		}

		return filledAmount;
	}

	public override void StopLifeFill()
	{
	}
	#endregion

	#region Damage, Weapons
	protected override void TakeDamageDerived(int damageAmount, BodyComponentNPC perpetrator, DamageType damageType, Vector3 impulse, float impulseDuration, bool shielded)
	{
		// Static bodies do not take damage
		return;
	}

	public override bool IsPlanted()
	{
		return true;
	}

	protected override bool CanBeTargetedByAI()
	{
		return false;
	}

	public override bool CanBeTargetedByPlayer()
	{
		bool staticSlaveFrobbable = m_Frobbable;
		// A slave can be targeted only when it is marked frobbable.
		return (!IsStaticSlave() || staticSlaveFrobbable);
	}
	#endregion

	#region Abilities
	protected override bool CanBeTeleportedByOtherDerived(BodyComponentNPC creatureWithTeleportOther)
	{
		// Static bodies should not be able to teleportOther
		return false;
	}
	#endregion

	#region Inspection
	public override void OnBeginInspectionDerived(bool bBehaviorComesFromRemoteTarget)
	{
		if (bBehaviorComesFromRemoteTarget)
		{
			// do inspection over network done from remote location
			return;
		}

		TriggerPlaymakerBodyEvent(PlaymakerBodyEventType.InspectionBegin);
	}

	public override void OnEndInspectionDerived(bool bBehaviorComesFromRemoteTarget)
	{
		if (bBehaviorComesFromRemoteTarget)
		{
			// do inspection over network done from remote location
			return;
		}

		TriggerPlaymakerBodyEvent(PlaymakerBodyEventType.InspectionEnd);
	}
	#endregion

	#region Miscellaneous
	public override bool IsOnGround()
	{
		return true;
	}
	#endregion

	#region Save & Load
	#region Save
	public override bool ShouldSaveLoadTheTransform()
	{
		return false;
	}

	protected override void SaveBodyDerived(ES2Writer activeWriter, string savedInstanceID)
	{
		// Calculate whether I'm ghosted or not
		activeWriter.Write(ShouldBeGhosted(), CreateSaveTag(savedInstanceID, "ShouldBeGhosted"));
	}
	#endregion

	#region Load
	protected override void PreLoadBodyDerived()
	{
	}

	protected override void LoadBodyDerived(ES2Reader activeReader, string savedInstanceID)
	{
		m_wasGhostedDuringPreviousSave = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "ShouldBeGhosted")); 
	}

	protected override void PostLoadBodyDerived()
	{
		// One Time Reward is a gameobject that is enabled
		// One Time Reward is reset when enabled
		if (gameObject.activeInHierarchy && IsMaster())
		{
			if (m_wasGhostedDuringPreviousSave)
			{
				BecomeGhosted(null, instantly: true);
			}
			else
			{
				BecomeFilled(transitionToIdle: true);
			}
		}
	}
	#endregion
	#endregion

	public override void OnTrapActivation()
	{
	}

	public override void OnTrapDeactivation()
	{
	}

	public override string GetUseLabel()
	{
		if (m_localizedTagForUseReticle.Length > 0)
		{
			return UtilityMethods.GetLocalizedString(m_localizedTagForUseReticle);
		}

		return TMCStrings.USE;
	}

	protected override bool CanBeFrobbedDerived(BodyComponent frobber)
	{
		// A player can use the piece only while in the same state, ghosted or solid, as the piece.
		return (frobber.IsGhosted() == IsGhosted());
	}
	protected override bool CanBeAffectedByTractorBeam()
	{
		return false;
	}

	#region Static Body Specific
	#endregion
}
