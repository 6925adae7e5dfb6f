/*
 * Defines a placeable creature spawner. PrepareForUsage instantiates the creature prefab slightly
 * above the spawner: a preview copy has its gameplay components removed, while a full copy gets
 * body, brain and behavior overrides plus its own PatrolRoute object with one waypoint at the
 * spawner. During editing the creature is kept immobile with its brain off. OnGameStartDerived
 * snapshots the behaviors and switches on the AI; OnGameEndDerived puts the creature back and
 * reverts to that snapshot. The patrol-mode methods let the layout control add, remove, open and
 * close waypoints. Save and load pass through to the behaviors and the patrol in PreLoad, Load,
 * PostLoad order.
 */
using UnityEngine;
using System.Collections.Generic;

// Responsible for displaying a creature that can spawn from its patrols at runtime
public class LevelSpawner : PlaceableLevelObject
{
    [Tooltip("The creature represented by this spawner")]
    public GameObject m_creaturePrefab;

    /// <summary>
    /// Returned by both GetPlacementCost and GetCurrentAllocatedLifeCost.
    /// </summary>
    [SerializeField] private int m_spawnerPlacementCost = 10;
    [Tooltip("Replaces its counterpart on the placed BehaviorComCreature. Only valid if m_useDefaultInstalls is set to true")]
    [SerializeField] private List<GroupID> m_defaultEnemiesInstall = new List<GroupID>();
    [Tooltip("Replaces its counterpart on the placed BehaviorComCreature. Only valid if m_useDefaultInstalls is set to true")]
    [SerializeField] private List<GroupID> m_defaultAlliesInstall = new List<GroupID>();
    [Tooltip("If true, then the behaviors on the prefab will get replaced with the installs from this LevelSpawner")]
    [SerializeField] private bool m_useDefaultInstalls = false;
    [Tooltip("Replaces its counterpart on the placed BehaviorComCreature. Only valid if m_useDefaultInstalls is set to true. DO NOT INSTALL OVERRIDE VERSIONS IN THIS SLOT.")]
    [SerializeField] private List<SpecialData> m_defaultSpecialsInstall = new List<SpecialData>();
    [Tooltip("Replaces its counterpart or adds to BodyComponent Overrides. Useful if you want different specials in redux")]
    [SerializeField] private List<SpecialData> m_specialAbilityOverrides = new List<SpecialData>();
    [Tooltip("Replaces its counterpart on the placed BehaviorComCreature. Only valid if m_useDefaultInstalls is set to true. DO NOT INSTALL OVERRIDE VERSIONS IN THIS SLOT.")]
    [SerializeField] private MovementData m_defaultMovementInstall = null;
    [Tooltip("Replaces its counterpart or adds to BodyComponent Overrides. Useful if you want different movement in redux")]
    [SerializeField] private List<MovementData> m_movementAbilityOverrides = new List<MovementData>();
    [Tooltip("Replaces its counterpart on the placed BehaviorComCreature. Only valid if m_useDefaultInstalls is set to true. DO NOT INSTALL OVERRIDE VERSIONS IN THIS SLOT.")]
    [SerializeField] private ActionData m_defaultActionInstall = null;
    [Tooltip("Replaces its counterpart or adds to BodyComponent Overrides. Useful if you want different damage in redux")]
    [SerializeField] private List<ActionData> m_actionAbilityOverrides = new List<ActionData>();
    [Tooltip("if greater than zero, then max life of the creature from this spawner will be this value")]
    [SerializeField] private int m_maxLifeOverride = -1;
    [Tooltip("if greater than zero, then sight distance of the creature's brain becomes this value")]    
    [SerializeField] private int m_sightDistanceOverride = -1;

    // spawner outputs
    [System.NonSerialized] public GameObject m_creatureInstance;
    /// <summary>
    /// Set only for full spawns; a preview-only PrepareForUsage leaves the body, brain and behavior
    /// references unset.
    /// </summary>
    [System.NonSerialized] public BodyComponentNPC m_creatureInstanceBody;
    [System.NonSerialized] private BrainComponentAI m_creatureInstanceBrain;
    [System.NonSerialized] private BehaviorComCreature m_creatureInstanceBehaviors;

    // these snapshots get stored and restored during testing
    [System.NonSerialized] private List<GroupID> m_enemiesSnapshot = new List<GroupID>();
    /// <summary>
    /// Filled by StoreSnapshot at game start and handed back to RevertToSnapshot at game end.
    /// </summary>
    [System.NonSerialized] private List<GroupID> m_alliesSnapshot = new List<GroupID>();
    [System.NonSerialized] private List<SpecialData> m_specialsSnapshot = new List<SpecialData>();
    [System.NonSerialized] private MovementData m_movementSnapshot = null;
    [System.NonSerialized] private ActionData m_actionSnapshot = null;

    // automatic
    [System.NonSerialized] private GroupID m_creatureID;
    /// <summary>
    /// Compared against squared distance, so a new waypoint must be more than 1 unit from the
    /// selected one.
    /// </summary>
    private const float kMinWaypointProximitySq = 1f;
    /// <summary>
    /// Vertical lift added to every creature position by CalculateAppropriateCreaturePosition;
    /// computed in PrepareForUsage.
    /// </summary>
    [System.NonSerialized] private float m_creatureHeightAdjustment = 0f;
    /// <summary>
    /// These static enumerators are shared by every spawner and reassigned before each override
    /// loop in PrepareForUsage.
    /// </summary>
    private static List<SpecialData>.Enumerator s_specialDataIterator;
    private static List<MovementData>.Enumerator s_movementDataIterator;
    private static List<ActionData>.Enumerator s_actionDataIterator;    

    // associated patrol
    [System.NonSerialized] private PatrolRoute m_associatedPatrol;
    /// <summary>
    /// The waypoint at the end of the patrol. Beams are drawn from it, and distance checks for new
    /// waypoints measure from it.
    /// </summary>
    [System.NonSerialized] private ReduxWaypoint m_selectedWaypoint;
    [System.NonSerialized] private GameObject m_patrolHighlightFX;
    /// <summary>
    /// Non-null while patrol-selected mode is active; PostLoadComponentDerived uses this to choose
    /// between active and dormant connections.
    /// </summary>
    [System.NonSerialized] private GameObject m_patrolSelectedFX;

    protected override void AwakePlaceableDerived()
    {
    }

	protected override void StartPlaceableDerived()
	{
    }

    public void PrepareForUsage(bool forPreviewOnly)
    {
        // create the creature and place him
        CharacterController controller = m_creaturePrefab.GetComponent<CharacterController>();
        // Lifts the creature so its controller capsule clears the ground by 0.1. For radius 0.5,
        // height 2 and center.y 0, the lift is 0.1 + max(0.5, 1) - 0 = 1.1. With center.y 1 it
        // becomes 0.1.
        m_creatureHeightAdjustment = 0.1f + Mathf.Max(controller.radius, 0.5f * (controller.height)) - controller.center.y;

        // Uses the base class's m_OriginalLoc; the rotation comes from the spawner's own
        // transform.
        Vector3 appropriatePosition = CalculateAppropriateCreaturePosition(m_OriginalLoc);       
        m_creatureID = m_creaturePrefab.GetComponent<BehaviorComponent>().GetSelfIdentifierFromBehavior();        
        m_creatureInstance = Instantiate(m_creaturePrefab, appropriatePosition, transform.rotation) as GameObject;

        // Every PlayMakerFSM on the instance and its children is destroyed before the instance is
        // used.
        PlayMakerFSM[] fsms = m_creatureInstance.GetComponentsInChildren<PlayMakerFSM>();
        foreach (PlayMakerFSM fsm in fsms)
        {
            Destroy(fsm);
        }

        // A full spawn is deactivated and then reactivated, so its components get OnDisable
        // followed by OnEnable. A preview copy stays inactive until PreviewObjectDerived turns it
        // on.
        m_creatureInstance.SetActive(false);
        m_patrolHighlightFX = null;
        m_patrolSelectedFX = null;
        m_creatureInstance.SetActive(!forPreviewOnly);

        if (forPreviewOnly)
        {
            // The preview copy keeps only its visuals; its behavior, brain, body, controller,
            // animator and BreakApart components are removed.
            Destroy(m_creatureInstance.GetComponent<BreakApart>());
            Destroy(m_creatureInstance.GetComponent<BehaviorComponent>());
            Destroy(m_creatureInstance.GetComponent<BrainComponent>());
            Destroy(m_creatureInstance.GetComponent<BodyComponent>());
            Destroy(m_creatureInstance.GetComponent<CharacterController>());
            Destroy(m_creatureInstance.GetComponent<Animator>());
        }
        else
        {
            m_creatureInstanceBody = m_creatureInstance.GetComponent<BodyComponentNPC>();
            // The max-life override is written before health is refilled, so the refill comes
            // after it.
            if (m_maxLifeOverride > 0)
            {
                m_creatureInstanceBody.m_HealthMax = m_maxLifeOverride;
            }
            m_creatureInstanceBody.SetCurrentHealth(m_creatureInstanceBody.GetMaxHealth());
            // Immobile and brain-disabled while editing; OnGameStartDerived reverses both.
            m_creatureInstanceBody.m_alwaysImmobile = true;
            m_creatureInstanceBody.m_owningLevelSpawner = this;
            
            m_creatureInstanceBrain = m_creatureInstance.GetComponent<BrainComponentAI>();
            m_creatureInstanceBrain.enabled = false;
            m_creatureInstanceBrain.m_home = gameObject;

            if (m_sightDistanceOverride > 0)
            {
                m_creatureInstanceBrain.m_sightDistance = m_sightDistanceOverride;
            }

            m_creatureInstanceBehaviors = m_creatureInstance.GetComponent<BehaviorComCreature>();
            // With default installs, the prefab's groups, specials, movement and action are
            // replaced by the spawner's lists. Without them, any player ally or enemy entry is
            // swapped for the override hero ID.
            if (m_useDefaultInstalls)
            {
                m_creatureInstanceBehaviors.RevertToSnapshot(m_defaultEnemiesInstall, m_defaultAlliesInstall, m_defaultSpecialsInstall, m_defaultMovementInstall, m_defaultActionInstall);
            }

            if (!m_useDefaultInstalls)
            {
                if (m_creatureInstanceBehaviors.HasAlly(GroupID.ThePlayerID))
                {
                    m_creatureInstanceBehaviors.RemoveAlly(GroupID.ThePlayerID, false); 
                    m_creatureInstanceBehaviors.AddAlly(GroupID.s_overrideHeroID, false);
                }
                if (m_creatureInstanceBehaviors.HasEnemy(GroupID.ThePlayerID))
                {
                    m_creatureInstanceBehaviors.RemoveEnemy(GroupID.ThePlayerID, false); 
                    m_creatureInstanceBehaviors.AddEnemy(GroupID.s_overrideHeroID, false);
                }
            }

            // Ability overrides are applied in list order whatever m_useDefaultInstalls is set to.
            s_specialDataIterator = m_specialAbilityOverrides.GetEnumerator();
            while (s_specialDataIterator.MoveNext())
            {
                m_creatureInstanceBody.AddOrReplaceSpecialOverride(s_specialDataIterator.Current);
            }

            s_movementDataIterator = m_movementAbilityOverrides.GetEnumerator();
            while (s_movementDataIterator.MoveNext())
            {
                m_creatureInstanceBody.AddOrReplaceMovementOverride(s_movementDataIterator.Current);
            }

            s_actionDataIterator = m_actionAbilityOverrides.GetEnumerator();
            while (s_actionDataIterator.MoveNext())
            {
                m_creatureInstanceBody.AddOrReplaceActionOverride(s_actionDataIterator.Current);
            }
        
            // create the patrol spawner itself
            GameObject targetedObject = new GameObject(name + "Patrol");
            // The patrol gets its own root object, named after the spawner plus "Patrol", at the
            // spawner's position and rotation.
            Vector3 currentLocation = transform.position;
            Quaternion currentRotation = transform.rotation;
            targetedObject.transform.position = currentLocation;
            targetedObject.transform.rotation = currentRotation;
            m_associatedPatrol = targetedObject.AddComponent<PatrolRoute>();
            m_associatedPatrol.SetupForRedux(m_creatureInstanceBody);                        

            // The first waypoint sits at the spawner, facing along the spawner's up axis, and
            // becomes the selected waypoint. Its connections and beam stay hidden until
            // patrol-selected mode shows them.
            m_selectedWaypoint = m_associatedPatrol.AddReduxWaypointToEnd(m_owningLayoutControl.m_reduxWaypointPool, m_owningLayoutControl.m_reduxWaypointBeamPrefab, currentLocation, Quaternion.LookRotation(transform.up, transform.forward));
            m_associatedPatrol.HideReduxConnections();
            m_selectedWaypoint.HideBeam();
        }
        
    }    

    protected override GameObject PlayLayerSelectedFX(TMCUserContentPalette cp)
    {
        return FXManager.PlayEffect(gameObject, cp.m_spawnerLayerSelect.gameObject);
    }

    protected override GameObject PlayLayerUnSelectedFX(TMCUserContentPalette cp)
    {
        return FXManager.PlayEffect(gameObject, cp.m_spawnerLayerUnselect.gameObject);
    }

    protected override GameObject GetPreviewTarget()
    {
        // Preview and patrol effects attach to the creature instance, not to the spawner object.
        return m_creatureInstance;
    }

    private Vector3 CalculateAppropriateCreaturePosition(Vector3 basePosition)
    {
        // Only the height changes. For example, base y 2 with a lift of 1.1 gives y 3.1, with x
        // and z unchanged.
        Vector3 preferredLocation = basePosition;        
        preferredLocation.y += m_creatureHeightAdjustment;
        return preferredLocation;              
    }

    public override int GetPlacementCost()
    {
        return m_spawnerPlacementCost;
    }

    public override int GetCurrentAllocatedLifeCost()
    {
        return m_spawnerPlacementCost;
    }

    // getter/setters
    public string GetSpawnerName()
    {
        // The spawner's display name is the localized group name of its creature's ID.
        return m_creatureID.GetLocalizedGroupName();
    }

    // patrol functionality
    protected override void OnGameStartDerived(TMCFinalShippingGame finalShippingGame)
    {        
		// The snapshot is taken before play, so behavior changes made during the game can be
		// undone in OnGameEndDerived.
		m_creatureInstanceBehaviors.StoreSnapshot(ref m_enemiesSnapshot, ref m_alliesSnapshot, ref m_specialsSnapshot, ref m_movementSnapshot, ref m_actionSnapshot);
        // Only the spawner object is deactivated. The creature was instantiated without a parent,
        // so it stays active and runs its AI.
        gameObject.SetActive(false);
        m_creatureInstanceBody.m_alwaysImmobile = false;
        m_creatureInstanceBrain.enabled = true;   
        m_associatedPatrol.HideReduxConnections();        
    }

    protected override void OnGameEndDerived(TMCFinalShippingGame finalShippingGame)
    {
        // Abilities are cancelled before the teleport and brain reset, so no ability keeps running
        // at the restored spot. Health is then refilled to the maximum.
        m_creatureInstanceBody.CancelAbilityUsage();
        m_creatureInstanceBody.TeleportBody(CalculateAppropriateCreaturePosition(m_OriginalLoc), transform.rotation, false, true);
        m_creatureInstanceBrain.ResetBrain(false);
        m_creatureInstanceBody.SetCurrentHealth(m_creatureInstanceBody.GetMaxHealth());
        m_creatureInstanceBody.m_alwaysImmobile = true;
        m_creatureInstanceBrain.enabled = false;        
		// Behaviors go back to the snapshot taken at game start, and the patrol is shown again in
		// its dormant state for editing.
		m_creatureInstanceBehaviors.RevertToSnapshot(m_enemiesSnapshot, m_alliesSnapshot, m_specialsSnapshot, m_movementSnapshot, m_actionSnapshot);
        m_associatedPatrol.ShowReduxConnections();
        m_associatedPatrol.MakeConnectionsDormant();
    }    

    void OnDestroy()
    {
        // During shutdown the cleanup is skipped entirely.
        if (GlobalManagers.AreShuttingDown())
        {
            // on scene swap, so just avoid everything in here
            return;
        }

        // Destroys the creature, resets the player brain, returns the patrol's waypoints to the
        // layout control's pool and destroys the patrol object.
        if (null != m_creatureInstance)
        {
            Destroy(m_creatureInstance);
            WorldManager.s_PlayerBrain.ResetBrain(true);        
            m_associatedPatrol.ClearReduxRoute(m_owningLayoutControl.m_reduxWaypointPool);
            Destroy(m_associatedPatrol.gameObject);
        }
    }

    protected override void PreviewObjectDerived(Vector3 Loc, Vector3 normal)
    {
        if (null == m_creatureInstance)
        {
            return;
        }

        // The creature is shown and moved to the cursor location on every preview update.
        m_creatureInstance.SetActive(true);
        PositionCreatureInstance(Loc, normal);
    }

    private void PositionCreatureInstance(Vector3 Loc, Vector3 normal)
    {
        // The rotation is rebuilt from scratch on each call: the spawner's up is first aligned
        // with the surface normal, and then it is turned so it faces the camera.
        m_creatureInstance.transform.position = CalculateAppropriateCreaturePosition(Loc);

        // align y to normal
        transform.rotation = Quaternion.FromToRotation(Vector3.up, normal);

        // align x-z to camera
        Vector2 levelPosition = new Vector2(WorldManager.s_worldCamera.transform.position.x, WorldManager.s_worldCamera.transform.position.z) - new Vector2(Loc.x, Loc.z);
        // Vector2.Angle is unsigned (0–180), so the z of the cross product picks the side. For
        // forward (0,1) and a camera direction of (1,0), the angle is 90 and cross z is -1, so the
        // 90 is kept and rotating about up turns forward toward +x, facing the camera.
        Vector2 currentForward = new Vector2(transform.forward.x, transform.forward.z);
        float rotationOffsetAngle = Vector2.Angle(currentForward, levelPosition);
        Vector3 rotationDirection = Vector3.Cross(currentForward, levelPosition);
        rotationOffsetAngle = (rotationDirection.z > 0) ? 360f - rotationOffsetAngle : rotationOffsetAngle;
        transform.RotateAround(Loc, transform.up, rotationOffsetAngle);        

        // The spawner's new rotation is copied onto the creature.
        m_creatureInstance.transform.rotation = transform.rotation;
    }

    protected override void PlaceObjectDerived(GameObject newOb)
    {
        // Works on the newly placed copy, not on this preview spawner. The copy gets a full
        // creature and is then registered with its layout control.
        LevelSpawner levelSpawner = newOb.GetComponent<LevelSpawner>();
        levelSpawner.PrepareForUsage(false);
        levelSpawner.m_owningLayoutControl.OnSpawnerPlace(levelSpawner);
    }

    protected override void RemoveObjectDerived()
    {
        // Only tells the layout control; destroying the creature and patrol is left to OnDestroy.
        m_owningLayoutControl.OnSpawnerRemove(this);
    }

    protected override void EndPreviewObjectDerived()
    {
        // Hides the preview creature without destroying it, so a later preview can show it again.
        if (null != m_creatureInstance)
        {
            m_creatureInstance.SetActive(false);
        }
    }

    public void BeginPatrolSelectedMode()
    {
        // Selection always restarts at the patrol's last waypoint. The effect is created only
        // once; if it already exists, repeat calls leave it alone.
        m_selectedWaypoint = m_associatedPatrol.GetLastReduxWaypoint();
        m_associatedPatrol.ShowReduxConnections();
        m_associatedPatrol.MakeConnectionsActive();

        if (null == m_patrolSelectedFX)
        {
            m_patrolSelectedFX = FXManager.PlayEffect(GetPreviewTarget(), m_owningLayoutControl.m_userContentPalette.m_removalEffect.gameObject);
        }
    }

    /// <summary>
    /// Removal input takes priority, then placement input, then hover hints. targetedSpawner is
    /// compared with this spawner and with null, and null is treated as pointing at terrain.
    /// </summary>
    public void UpdatePatrolPreviewMode(LevelSpawner targetedSpawner)
    {
        string reticleText = string.Empty;
        string attemptLeftString = string.Empty;        

        if (TMCInputManager.IsAttemptingTileRemoval())
        {
            // go back one, if we can            
            if (m_associatedPatrol.IsPatrolLoopOpen())
            {
                RemovePatrolWaypoint();
            }
            else
            {
                // reopen the loop
                OpenPatrolLoop();
            }
        }
        else if (TMCInputManager.IsAttemptingTilePlacement())
        {
            // close the loop on this spawner, or add a new waypoint if far enough from the previous one
            if (this == targetedSpawner)
            {                                
                ClosePatrolLoop();                
            }
            else
            {
                RaycastHit terrainCast;
                if (null == targetedSpawner && m_owningLayoutControl.TerrainCastForPlacement(out terrainCast))
                {
                    Vector3 waypointPosition = terrainCast.point;                    
                    Vector3 deltaFromPrevious = waypointPosition - m_selectedWaypoint.transform.position;
                    if (deltaFromPrevious.sqrMagnitude > kMinWaypointProximitySq)
                    {                        
                        OpenPatrolLoop();                        
                        // The old selected waypoint's beam is pointed at the new point before the
                        // new waypoint takes over the selection.
                        m_selectedWaypoint.UpdateVisibleBeam(waypointPosition);

                        // Points the waypoint's forward axis along the terrain normal.
                        Quaternion waypointRotation = Quaternion.FromToRotation(Vector3.forward, terrainCast.normal);
                        AddPatrolWaypoint(waypointPosition, waypointRotation);
                    }
                }
            }
        }
        else if (m_selectedWaypoint)
        {
            RaycastHit terrainCast;
            if (m_associatedPatrol.IsPatrolLoopOpen())
            {                
                // must be distinct from previous
                bool showConfirmAttempt = false;
                if (this == targetedSpawner)
                {                    
                    showConfirmAttempt = true;
                    m_selectedWaypoint.UpdateVisibleBeam(transform.position);

                    if (m_associatedPatrol.m_waypoints.Count > 2)
                    {
                        attemptLeftString = TMCStrings.REDUX_CLOSELOOP;
                    }
                }
                else
                {
                    if (null != targetedSpawner)
                    {                        
                        m_selectedWaypoint.HideBeam();
                        attemptLeftString = TMCStrings.REDUX_CHANGE + ' ' + TMCStrings.REDUX_PATROL;
                    }
                    else if (m_owningLayoutControl.TerrainCastForPlacement(out terrainCast))
                    {                        
                        Vector3 waypointPosition = terrainCast.point;
                        Vector3 deltaFromPrevious = waypointPosition - m_selectedWaypoint.transform.position;
                        showConfirmAttempt = deltaFromPrevious.sqrMagnitude > kMinWaypointProximitySq;
                        if (showConfirmAttempt)
                        {                            
                            m_selectedWaypoint.UpdateVisibleBeam(terrainCast.point);
                            attemptLeftString = TMCStrings.REDUX_PLACE + ' ' + TMCStrings.REDUX_WAYPOINT;
                        }
                        else
                        {                            
                            m_selectedWaypoint.HideBeam();
                        }
                    }
                    else
                    {                        
                        m_selectedWaypoint.HideBeam();                        
                    }    
                }                
            }
            else
            {
                if (this != targetedSpawner && null != targetedSpawner)
                {                    
                    attemptLeftString = TMCStrings.REDUX_CHANGE + ' ' + TMCStrings.REDUX_PATROL;
                }
                else if (m_owningLayoutControl.TerrainCastForPlacement(out terrainCast))
                {                    
                    attemptLeftString = TMCStrings.REDUX_PLACE + ' ' + TMCStrings.REDUX_WAYPOINT;
                }
            }            
        }

        // The right-hand hint offers reopening when the loop is closed, or removing the last
        // waypoint when more than one exists; otherwise it is empty.
        if (!m_associatedPatrol.IsPatrolLoopOpen())
        {            
            reticleText = TMCStrings.REDUX_OPENLOOP;
        }
        else if (m_associatedPatrol.m_waypoints.Count > 1)
        {            
            reticleText = TMCStrings.REDUX_REMOVE + ' ' + TMCStrings.REDUX_LASTWAYPOINT;
        }
        m_owningLayoutControl.SetReticleHelpText(attemptLeftString, reticleText, string.Empty);        
    }

    public void EndPatrolSelectedMode()
    {
        // The beam is hidden only for an open loop, and clearing the effect marks the mode as
        // ended for PostLoadComponentDerived.
        m_associatedPatrol.MakeConnectionsDormant();
        if (m_selectedWaypoint && m_associatedPatrol.IsPatrolLoopOpen())
        {
            m_selectedWaypoint.HideBeam();
        }
        if (m_patrolSelectedFX)
        {
            FXManager.StopEffect(m_patrolSelectedFX);
            m_patrolSelectedFX = null;
        }
    }

    public void BeginPatrolHighlightMode()
    {
        // Like the selected effect, the highlight is created once and cleared by
        // EndPatrolHighlightMode.
        if (null == m_patrolHighlightFX)
        {
            m_patrolHighlightFX = FXManager.PlayEffect(GetPreviewTarget(), m_owningLayoutControl.m_userContentPalette.m_previewEffect.gameObject);
        }
    }    

    public void EndPatrolHighlightMode()
    {
        if (m_patrolHighlightFX)
        {
            FXManager.StopEffect(m_patrolHighlightFX);
            m_patrolHighlightFX = null;
        }
    }

    // patrol workflow integration
    private void AddPatrolWaypoint(Vector3 waypointPosition, Quaternion waypointRotation)
    {
        // The new waypoint becomes the selected one, so the next distance check and beam start
        // from it.
        m_selectedWaypoint = m_associatedPatrol.AddReduxWaypointToEnd(m_owningLayoutControl.m_reduxWaypointPool, m_owningLayoutControl.m_reduxWaypointBeamPrefab, waypointPosition, waypointRotation);        
    }

    private void RemovePatrolWaypoint()
    {
        // Selection moves to whatever waypoint RemoveLastReduxWaypoint returns.
        m_selectedWaypoint = m_associatedPatrol.RemoveLastReduxWaypoint(m_owningLayoutControl.m_reduxWaypointPool);
    }

    private void ClosePatrolLoop()
    {
        m_associatedPatrol.CloseTheLoopForRedux();
    }

    private void OpenPatrolLoop()
    {
        m_associatedPatrol.OpenTheLoopForRedux();
    }

    // Save/Load
    protected override void SaveComponentDerived(ES2Writer activeWriter, string savedInstanceID)
    {
        // Behaviors are written before the patrol under the same instance ID; loading reads them
        // in that order.
        m_creatureInstanceBehaviors.SaveBehaviors(activeWriter, savedInstanceID);
        m_associatedPatrol.SaveForRedux(activeWriter, savedInstanceID);
    }

    protected override void PreLoadComponentDerived()
    {        
        m_creatureInstanceBehaviors.PreLoadBehaviors();
        m_associatedPatrol.PreLoadForRedux(m_owningLayoutControl.m_reduxWaypointPool);
    }

    protected override void LoadComponentDerived(ES2Reader activeReader, string savedInstanceID) 
    {        
        m_creatureInstanceBehaviors.LoadBehaviors(activeReader, savedInstanceID);
        // The patrol object is moved to the spawner's loaded pose before its waypoints are rebuilt
        // from the pool.
        m_associatedPatrol.transform.position = transform.position;
        m_associatedPatrol.transform.rotation = transform.rotation;
        m_associatedPatrol.LoadForRedux(activeReader, savedInstanceID, m_owningLayoutControl.m_reduxWaypointPool, m_owningLayoutControl.m_reduxWaypointBeamPrefab);
    }

    protected override void PostLoadComponentDerived()
    {
        // The creature is placed back above m_OriginalLoc. Connections are left active only if
        // patrol-selected mode was on during the load.
        m_creatureInstance.transform.position = CalculateAppropriateCreaturePosition(m_OriginalLoc);
        m_creatureInstance.transform.rotation = transform.rotation;        
        m_creatureInstanceBehaviors.PostLoadBehaviors();
        m_associatedPatrol.PostLoadForRedux();
        if (m_patrolSelectedFX)
        {
            m_associatedPatrol.MakeConnectionsActive();
        }
        else
        {
            m_associatedPatrol.MakeConnectionsDormant();
        }

    }
}
