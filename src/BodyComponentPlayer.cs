/*
 * Drives the player's body: each Update asks the player brain for a movement and look intention,
 * and each physics step turns that intention into CharacterController motion with jumping,
 * gravity, slopes, moving platforms, flying and the judder and step countermeasures. Update sets
 * m_playerCanMove only after the intentions are gathered, and FixedUpdateBodyDerived does nothing
 * until then. OnControllerColliderHit runs inside the controller's Move and feeds ground normals,
 * head bumps, slide and step flags into the next movement pass. A body FSM of player states
 * handles actions such as filling, draining, trapping, throwing and dying, which callers queue
 * through the Request methods. Damage, carrying creatures, self-trapping, footstep noise and the
 * save and load of position, platform and health are handled here as well.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BodyComponentPlayer : BodyComponent
{
    private const float kMagneticBackDelay = 0f;
    private const float kMagneticBackRampup = 1f;

    /// <summary>
    /// Duration passed to ApplyVelocityMotor with each jump impulse; the Apex state waits until
    /// these motors have expired before it switches to Falling.
    /// </summary>
    private const float kJumpImpulseFalloffDuration = 0.5f;

    /// <summary>
    /// Grace time after losing ground contact before m_groundedLastFrame turns false, so short gaps
    /// while walking over bumps do not start a fall; also reused as the duration of the upward
    /// motor given to a pony when the player detaches from it.
    /// </summary>
    private const float kTimeBeforeUngrounding = 0.25f;

    /// <summary>
    /// The overworld ghost distance is pushed to the GHOSTWALK stat each time it passes the next
    /// multiple of this value: 100, 200, 300 and so on.
    /// </summary>
    private const float kGhostWalkAchievementCheckpointPeriod = 100f; // DISTANCE TO WALK TO UNLOCK ACHIEVEMENT

    /// <summary>
    /// Effect for unshielded melee hits; vacuum hits use it too.
    /// </summary>
    [SerializeField]
    private GameObject m_damageFXMeleePrefab = null;

    /// <summary>
    /// Effect for unshielded fire hits; spore damage also uses it.
    /// </summary>
    [SerializeField]
    private GameObject m_damageFXFirePrefab = null;

    /* UNSERIALIZED VARIABLES*/

    [NonSerialized]
    private JumpState m_jumpState = JumpState.OnGround;
    /// <summary>
    /// Height where the current airborne phase began (a jump, walking off an edge, or a teleport);
    /// used for the rising height limit and for the fall distance checked on landing.
    /// </summary>
    [NonSerialized]
    private float m_startingJumpY = 0f;
    /// <summary>
    /// Set by RequestJump and cleared at the end of every DoBodyJump, so a jump keeps rising past
    /// the minimum height only while RequestJump is called again each frame.
    /// </summary>
    [NonSerialized]
    private bool m_tryingToJump = false;

    /// <summary>
    /// While true, body rotation updates stop, gravity is off, the camera spring is skipped, the
    /// fly zone is not enforced and damage that has a perpetrator is ignored; the self-trapping
    /// sequence sets it.
    /// </summary>
    [NonSerialized]
    public bool m_InCutscene = false;
    /// <summary>
    /// Treated like m_InCutscene for gravity, the camera spring, the fly zone and damage, but body
    /// rotation still runs.
    /// </summary>
    [NonSerialized]
    public bool m_InPartialCutscene = false;


    /// <summary>
    /// Set when a hit surface is too steep to stand on and the controller actually moved;
    /// ApplyMovement then pushes the body along the ground normal and recomputes the flag.
    /// </summary>
    [NonSerialized]
    private bool m_slideDownAnIncline = false;
    /// <summary>
    /// Cleared just before each CharacterController.Move and set by OnControllerColliderHit when a
    /// surface with an upward normal is hit during that move.
    /// </summary>
    [NonSerialized]
    private bool m_touchedGroundDuringMovement;

    /// <summary>
    /// Set by the step test in OnControllerColliderHit when the way ahead at step height is clear;
    /// ApplyMovement uses it once and clears it.
    /// </summary>
    [NonSerialized]
    private bool m_pushingAgainstStep;

    /// <summary>
    /// Debounced grounded flag: stays true until m_ungroundedBufferTimer runs out; DoBodyJump and
    /// RequestJump read it.
    /// </summary>
    [NonSerialized]
    private bool m_groundedLastFrame;

    /// <summary>
    /// Counts down from kTimeBeforeUngrounding while there is no ground contact and is refilled on
    /// any contact.
    /// </summary>
    [NonSerialized]
    private float m_ungroundedBufferTimer;

    /// <summary>
    /// True when the intended movement heads into terrain while a judder countermeasure direction
    /// is active; recomputed every Update.
    /// </summary>
    [NonSerialized]
    private bool m_pushingAgainstJudder = false;

    /// <summary>
    /// BoxCollider the player is parented to; non-null only between AttachToPlatform and
    /// DetachFromPlatform.
    /// </summary>
    [NonSerialized]
    private BoxCollider m_platform = null;

    /// <summary>
    /// Set when the platform's parent has a BodyComponentNPC; enables pony magnetism and the pony
    /// rules for jumping and head bumps.
    /// </summary>
    [NonSerialized]
    private BodyComponentNPC m_currentPonyBody = null;

    /// <summary>
    /// Seconds the player has stood still while RidingThePony, capped at 1; squared to give the
    /// magnetism strength.
    /// </summary>
    [NonSerialized]
    private float m_magneticBackTimer = 0f;

    [NonSerialized]
    private PonyRidingState m_ponyRidingState = PonyRidingState.NotRidingAMagneticPony;

    [NonSerialized]
    private BrainComponentPlayer m_playerBrain = null;

    [NonSerialized]
    private Camera m_playerCamera = null;

    /// <summary>
    /// Camera local position at Awake; the spring offset is added to this origin each step rather
    /// than accumulated onto the current position.
    /// </summary>
    [NonSerialized]
    private Vector3 m_playerCameraLocalOrigin = Vector3.zero;

    /// <summary>
    /// HandsBase child of the camera, looked up only outside sky-bastard mode; while null, the arm
    /// spring, FOV offset and arm-relative carrying are skipped.
    /// </summary>
    [NonSerialized]
    private Transform m_playerArmsTransform = null;

    [NonSerialized]
    private Vector3 m_playerArmsLocalOrigin = Vector3.zero;

    /// <summary>
    /// Shielded hit effects; the fire one is also used for shielded vacuum hits.
    /// </summary>
    public GameObject m_hitFXMeleeShielded;
    public GameObject m_hitFXFireShielded;
    public GameObject m_TargetHighlightEffect;
    /// <summary>
    /// Effect played on the player while the self-trapping voice-over runs.
    /// </summary>
    public GameObject m_selfTrapEffect;
    /// <summary>
    /// Handle of the running self-trap effect, so it is started once and stopped when the
    /// voice-over ends.
    /// </summary>
    [NonSerialized]
    private GameObject m_curPlayerEffect = null;
    /// <summary>
    /// Camera rotation and body position captured when self-trapping starts; the sequence blends
    /// away from them and returns the body to the stored position.
    /// </summary>
    [NonSerialized]
    private Quaternion m_playerTrapRotation = Quaternion.identity;
    [NonSerialized]
    private Vector3 m_playerTrapPosition = Vector3.zero;
    /// <summary>
    /// True from the start of the self-trap sequence until its voice-over ends; keeps
    /// UpdateSelfTrappingSequence running every frame.
    /// </summary>
    [NonSerialized]
    public bool m_isTrappingSelf = false;

    [NonSerialized]
    private PlayerObjectScript m_playerObjectScript = null;
    [NonSerialized]
    public PlayerInput m_inputScript = null;

    /// <summary>
    /// Set as soon as self-trapping starts, so the LifePoolManager check in Update does not start
    /// it again.
    /// </summary>
    [HideInInspector]
    public bool m_hasTrappedSelf = false;

    /// <summary>
    /// Creature currently held; positioned every physics step and released by ThrowCreature.
    /// </summary>
    [NonSerialized]
    private BodyComponentNPC m_npcBeingCarried = null;

    /// <summary>
    /// Repulsor hits set both timer and duration to the impulse duration; GetBlurScale divides one
    /// by the other for a fade from 1 to 0.
    /// </summary>
    [NonSerialized]
    private float m_blurFromImpulseTimer;
    [NonSerialized]
    private float m_blurFromImpulseDuration;

    /// <summary>
    /// NPC currently doing a mind swap on the player; set by MindSwapControl damage and cleared by
    /// MindSwapFinish damage or when the NPC stops targeting the player.
    /// </summary>
    [NonSerialized]
    private BodyComponentNPC m_mindSwapPerpetrator;

    /// <summary>
    /// Look rotation produced each Update by the brain, the dying state or the mind swap handling,
    /// then applied by DoBodyRotation.
    /// </summary>
    [NonSerialized]
    private Quaternion m_rotationWorldSpace;

    /// <summary>
    /// False from the start of each Update until its end, so the physics step only moves the body
    /// with intentions from a completed Update.
    /// </summary>
    [NonSerialized]
    private bool m_playerCanMove = false;

    /// <summary>
    /// Ray lengths set in StartBody from the effective radius: four radii for the judder check and
    /// three for the step check.
    /// </summary>
    [NonSerialized]
    private float m_judderTestDistance;

    [NonSerialized]
    private float m_stepTestDistance;

    /// <summary>
    /// Platform identity and offset written on save and used after scene restore; an empty ID means
    /// the player was not on a platform.
    /// </summary>
    [NonSerialized]
    private string m_savedPlatformID;

    [NonSerialized]
    private Vector3 m_savedPlatformOffset = Vector3.zero;

    /// <summary>
    /// When true in sky-bastard mode, CanFly is false and the body walks instead of flying.
    /// </summary>
    [NonSerialized]
    private bool m_skyBastardWalkMode = false;

    /// <summary>
    /// First TMCFlyZone found in the scene at Awake; null leaves flying unbounded.
    /// </summary>
    [NonSerialized]
    private TMCFlyZone m_bindingFlyZone = null;

    [SerializeField]
    private SECTR_AudioCue m_playerDamageCue = null;

    [SerializeField]
    private SECTR_AudioCue m_playerDamageFromVacuumCue = null;

    [SerializeField]
    private SECTR_AudioCue m_playerDamageFromFireCue = null;

    /// <summary>
    /// Handle of the vacuum damage sound, so a new one is started only when none is active and it
    /// can be stopped at death.
    /// </summary>
    [NonSerialized]
    private SECTR_AudioCueInstance m_playerDamageFromVacuumInstance = default(SECTR_AudioCueInstance);

    /// <summary>
    /// True only in the overworld level outside sky-bastard mode; while set, distance moved when
    /// not alive and well is added up.
    /// </summary>
    [NonSerialized]
    private bool m_isInOverworld = false;

    [NonSerialized]
    private float m_distanceTraveledAsGhostInOverworld = 0f;



    /// <summary>
    /// Footstep cues mapped in StartBody to the known surface material names; the rock cue is also
    /// the default and the fallback.
    /// </summary>
    [SerializeField]
    private SECTR_AudioCue m_footstepCueDirt = null;

    [SerializeField]
    private SECTR_AudioCue m_footstepCueGrass = null;

    [SerializeField]
    private SECTR_AudioCue m_footstepCueWood = null;

    [SerializeField]
    private SECTR_AudioCue m_footstepCueSand = null;

    [SerializeField]
    private SECTR_AudioCue m_footstepCueRock = null;

    [SerializeField]
    private SECTR_AudioCue m_footstepCueMetal = null;

    /// <summary>
    /// Time since the last footstep noise, compared with the speed-scaled interval in
    /// DoWalkingBodyTranslation.
    /// </summary>
    [NonSerialized]
    private float m_timeSinceLastFootstep = 0f;


    /* SERIALIZED VARIABLES*/

    [SerializeField]
    private float m_movementSpeed = 6f;

    /// <summary>
    /// Heights above m_startingJumpY: rising stops at m_min once jump requests stop and at m_max
    /// while they continue. With 0 and 2, a tap reaches Apex on the next step and is carried up
    /// only by the takeoff motor, while a held jump keeps being pushed until 2 units above its
    /// start.
    /// </summary>
    [SerializeField]
    private RangedFloat m_jumpHeightBeforeApex = new RangedFloat(0f, 2f);

    /// <summary>
    /// Multiplier on movement speed while Rising, at Apex and while Falling; 1 keeps full control
    /// in the air.
    /// </summary>
    [SerializeField]
    private float m_airControlRatio = 1f;

    /// <summary>
    /// m_min gives the cruising speed and m_max the top speed as multiples of m_movementSpeed; with
    /// 6 they are 6 and 15 units per second.
    /// </summary>
    [Tooltip("Movement speed is multiplied by this value when flying")]
    [SerializeField]
    private RangedFloat m_flyingMovementSpeedMultiplier = new RangedFloat(1f, 2.5f);

    [Tooltip("Flying speed accelerates at this rate")]
    [SerializeField]
    private float m_flyingAcceleration = 10f;
    /// <summary>
    /// Also applied in every walking step, so the flying speed decays to the cruising speed before
    /// the next flight.
    /// </summary>
    [Tooltip("Flying speed decelerates at this rate")]
    [SerializeField]
    private float m_flyingDeceleration = 50f;

    // States for finite state machine.
    [SerializeField]
    private PlayerBodyStateIdle m_playerBodyStateIdle = new PlayerBodyStateIdle();
    [SerializeField]
    private PlayerBodyStateFilling m_playerBodyStateFilling = new PlayerBodyStateFilling();
    [SerializeField]
    private PlayerBodyStateDraining m_playerBodyStateDraining = new PlayerBodyStateDraining();
    [SerializeField]
    private PlayerBodyStateCharging m_playerBodyStateCharging = new PlayerBodyStateCharging();
    [SerializeField]
    private PlayerBodyStatePlacingTrap m_playerBodyStatePlacingTrap = new PlayerBodyStatePlacingTrap();
    [SerializeField]
    private PlayerBodyStateRemovingTrap m_playerBodyStateRemovingTrap = new PlayerBodyStateRemovingTrap();
    [SerializeField]
    private PlayerBodyStatePlacingAllyWaypoint m_playerBodyStatePlacingApple = new PlayerBodyStatePlacingAllyWaypoint();
    [SerializeField]
    private PlayerBodyStateRemovingAllyWaypoint m_playerBodyStateRemovingApple = new PlayerBodyStateRemovingAllyWaypoint();
    [SerializeField]
    private PlayerBodyStateFrobbing m_playerBodyStateFrobbing = new PlayerBodyStateFrobbing();
    [SerializeField]
    private PlayerBodyStateThrowing m_playerBodyStateThrowing = new PlayerBodyStateThrowing();
    [SerializeField]
    private PlayerBodyStateMindspace m_playerBodyStateMindspace = new PlayerBodyStateMindspace();
    [SerializeField]
    private PlayerBodyStateScripted m_playerBodyStateScripted = new PlayerBodyStateScripted();
    /// <summary>
    /// Compared by reference to detect death; while it is current it supplies movement, look and
    /// blur intensity.
    /// </summary>
    [SerializeField]
    private PlayerBodyStateDying m_playerBodyStateDying = new PlayerBodyStateDying();

    /// <summary>
    /// Starts with an idle request; the state objects are registered and the machine started in
    /// AwakeBody, ticked in Update and late-ticked in LateUpdate.
    /// </summary>
    [NonSerialized]
    private BodyFSM m_playerBodyFSM = new BodyFSM(new PlayerBodyStateIdle.Request());


    /// <summary>
    /// Normal of the last upward-facing surface hit; used to project walking onto the slope and to
    /// push the body down steep slopes.
    /// </summary>
    [NonSerialized]
    private Vector3 m_lastGroundNormal = Vector3.up;

    /// <summary>
    /// Read from Physics.gravity once, when the class is first used; with the default gravity of
    /// -9.81 the fall speed is -9.81, the terminal speed -19.62 and the jump impulse +19.62.
    /// </summary>
    private static float kFallingSpeed = Physics.gravity.y;
    private static float kTerminalVelocity = 2f * Physics.gravity.y;
    private static float kJumpImpulseStrength = -2f * Physics.gravity.y;
    /// <summary>
    /// Range for the random look time given to NPCs that hear the player.
    /// </summary>
    private static RangedFloat kMinLookDurationFromPlayerNoise = new RangedFloat(2f, 3f);

    /// <summary>
    /// Vertical speed contributed by gravity in ApplyMovement: 0 while a jump pushes upward, reset
    /// to half of kFallingSpeed on ground, and never below kTerminalVelocity.
    /// </summary>
    [NonSerialized]
    private float m_fallingVelocity = BodyComponentPlayer.kFallingSpeed;

    /// <summary>
    /// Horizontal part of a ceiling normal from OnControllerColliderHit; consumed and cleared by
    /// the next ApplyMovement.
    /// </summary>
    [NonSerialized]
    private Vector3 m_headBumpPush = Vector3.zero;

    /// <summary>
    /// Horizontal push away from a steep slope and the position where it was chosen; the direction
    /// is cleared once the player leaves a 1-unit tolerance of that position, on a damage impulse,
    /// on a step push, on pony magnetism or when no longer pushing into terrain.
    /// </summary>
    [NonSerialized]
    private Vector3 m_judderCountermeasureDirection = Vector3.zero;

    [NonSerialized]
    private Vector3 m_judderCountermeasureLocation = Vector3.zero;


    /// <summary>
    /// Seconds left before the death-by-vacuum comment plays; a negative value means no countdown.
    /// </summary>
    [NonSerialized]
    private float m_countdownToCommentFromDeathByCoda = -1f;

    /// <summary>
    /// Smoothed offsets added to the camera and arms origins so they lag behind vertical motion.
    /// </summary>
    [NonSerialized]
    private Vector3 m_playerCameraSpring = Vector3.zero;

    [NonSerialized]
    private Vector3 m_playerArmsSpring = Vector3.zero;

    /// <summary>
    /// Arm offset along local z from the vertical FOV option, set by AdjustArmsForFOV.
    /// </summary>
    [NonSerialized]
    private Vector3 m_playerArmsFOVAdjustment = Vector3.zero;

    // for 'player' trapping the enemy position / rotation setting
    [NonSerialized]
    private float m_trapFacingTime = 0.5f;


    /// <summary>
    /// Current flying speed in units per second; after the first movement step it stays between the
    /// minimum and maximum multipliers times m_movementSpeed.
    /// </summary>
    [NonSerialized]
    private float m_currentFlyingSpeed = 1f;

    /// <summary>
    /// World-space movement intention from the latest Update, used by the physics step and by the
    /// step test in OnControllerColliderHit.
    /// </summary>
    [NonSerialized]
    private Vector3 m_velocityIntentionInWorldSpace = Vector3.zero;

    /// <summary>
    /// Controller step offset at Awake, restored whenever no head bump is being handled.
    /// </summary>
    [NonSerialized]
    private float m_startingStepOffset = 1f;

    /// <summary>
    /// Next distance at which the GHOSTWALK stat is pushed; advances by
    /// kGhostWalkAchievementCheckpointPeriod each time.
    /// </summary>
    [NonSerialized]
    private float m_nextGhostWalkAchievementUpdate = kGhostWalkAchievementCheckpointPeriod;

    /// <summary>
    /// Maps PhysicMaterial names to footstep cues; filled in StartBody and left empty in
    /// sky-bastard mode.
    /// </summary>
    [NonSerialized]
    private Dictionary<string, SECTR_AudioCue> m_footStepAudioMapping = new Dictionary<string, SECTR_AudioCue>();

    [Tooltip("footstep interval at min speed to max speed")]
    [SerializeField]
    private RangedFloat m_footstepInterval = new RangedFloat(0.8f, 0.3f);

    /// <summary>
    /// Last spot found to be on ground away from edges; updated while walking, on qualifying
    /// teleports and on every flying step.
    /// </summary>
    [NonSerialized]
    private Vector3 m_lastConfirmedGroundPosition = Vector3.zero;
    public override GroupID GetSelfIdentifierFromBody()
    {
        return GroupID.ThePlayerID;
    }

    public override bool ShouldDisplayName()
    {
        return false;
    }

    public override bool CanHaveNounTaken()
    {
        return false;
    }

    public override BehaviorComponent GetBehaviorCapabilities(bool bUseGroupThink)
    {
        return null;
    }

    /// <summary>
    /// The player's head is the world camera position, so head-bump tests and damage broadcasts use
    /// the camera height.
    /// </summary>
    public override Vector3 GetHeadPosition()
    {
        return WorldManager.s_worldCamera.transform.position;
    }

    public Vector3 GetLastConfirmedGroundPosition()
    {
        return m_lastConfirmedGroundPosition;
    }

    /// <summary>
    /// Moves the body and camera to a new pose: records a confirmed ground spot when allowed,
    /// resets the jump baseline, leaves any platform, keeps only yaw on the body and gives the full
    /// rotation to the camera and the brain.
    /// </summary>
    public override void TeleportBody(Vector3 newLocation, Quaternion cameraRotation, bool notifyAllTeleportPadsOfThis, bool clearImpulses)
    {
        if(notifyAllTeleportPadsOfThis)
        {
            Vector3 improvedGroundCheckLocation = newLocation;
            // Only teleports that notify pads may update the confirmed ground spot: ground must be
            // found under the target and IsNearAnEdge must report no edge within 3 probes of 2.5
            // units along the current forward.
            if(UtilityMethods.CheckForGroundUnderneath(ref improvedGroundCheckLocation, 5.5f, 0.5f))
            {
                int unitsToIterate = 3;
                float distanceOffset = 2.5f;
                Vector3 forward = transform.forward;
                if (UtilityMethods.IsNearAnEdge(improvedGroundCheckLocation, Vector3.up, forward, unitsToIterate, distanceOffset, WorldManager.s_terrainLayerMask) == false)
                {
                    m_lastConfirmedGroundPosition = newLocation;
                }
            }
        }

        // Resetting the baseline keeps the teleport drop from counting as fall height, for example
        // in the 150-unit landing check.
        m_startingJumpY = newLocation.y;
        // Detaching first means the body is no longer parented to a platform when the base
        // teleport moves it.
        DetachFromPlatform();
        // The body keeps only the yaw; pitch and roll stay with the camera, set by DoBodyRotation
        // below.
        Quaternion newRotation = Quaternion.Euler(0.0f, cameraRotation.eulerAngles.y, 0.0f);

        base.TeleportBody(newLocation, newRotation, notifyAllTeleportPadsOfThis, clearImpulses);

        m_playerBrain.OnTeleport(newLocation, cameraRotation);

        if (WorldManager.s_worldCamera)
        {
            DoBodyRotation(cameraRotation);
        }

        m_BreakApartComponent.ResetColorMeshScale();
    }

    public float GetMovementSpeed()
    {
        return m_movementSpeed;
    }


    /// <summary>
    /// Caches components and the main camera, then registers the thirteen state objects and starts
    /// the FSM; it dereferences Camera.main directly, so a main camera must exist when the player
    /// wakes.
    /// </summary>
    protected override void AwakeBody()
    {
        m_lastConfirmedGroundPosition = transform.position;
        // Baseline step offset that ApplyMovement restores after a head bump sets it to 0.
        m_startingStepOffset = m_charController.stepOffset;
        m_playerObjectScript = gameObject.GetComponent<PlayerObjectScript>();
        m_playerBrain = UtilityMethods.EnsureComponent<BrainComponentPlayer>(gameObject);
        m_playerCamera = Camera.main;
        m_playerCameraLocalOrigin = m_playerCamera.transform.localPosition;
        m_playerCameraSpring = Vector3.zero;
        m_inputScript = m_playerCamera.GetComponent<PlayerInput>();
        m_skyBastardWalkMode = false;
        m_bindingFlyZone = GameObject.FindObjectOfType<TMCFlyZone>();

        List<IFSMStateInterface> playerBodyStates = new List<IFSMStateInterface>();
        playerBodyStates.Add(m_playerBodyStateIdle);
        playerBodyStates.Add(m_playerBodyStateFilling);
        playerBodyStates.Add(m_playerBodyStateDraining);
        playerBodyStates.Add(m_playerBodyStateCharging);
        playerBodyStates.Add(m_playerBodyStatePlacingTrap);
        playerBodyStates.Add(m_playerBodyStateRemovingTrap);
        playerBodyStates.Add(m_playerBodyStatePlacingApple);
        playerBodyStates.Add(m_playerBodyStateRemovingApple);
        playerBodyStates.Add(m_playerBodyStateFrobbing);
        playerBodyStates.Add(m_playerBodyStateThrowing);
        playerBodyStates.Add(m_playerBodyStateMindspace);
        playerBodyStates.Add(m_playerBodyStateScripted);
        playerBodyStates.Add(m_playerBodyStateDying);
        m_playerBodyFSM.InitAndStartBodyFSM(this, playerBodyStates);
    }

    protected override void StartBody()
    {

        GlobalManagers g = GlobalManagers.GetInstance();
        g.m_WorldManager.RegisterBody(this);
        m_playerBrain.InitBrain();

        // In sky-bastard mode the player passes through both path mask layers;
        // IgnoreLayerCollision changes the physics setting for every object on those layers, not
        // just this body.
        if (IsSkyBastard() == true)
        {
            LayerMask playerLayer = LayerMask.NameToLayer("Player");

            LayerMask pathMaskLayer = LayerMask.NameToLayer("PathMask");
            Physics.IgnoreLayerCollision(playerLayer, pathMaskLayer);

            LayerMask spaceDungeonPathMaskLayer = LayerMask.NameToLayer("SpaceDungeonPathMask");
            Physics.IgnoreLayerCollision(playerLayer, spaceDungeonPathMaskLayer);

            // Also leaves the arms transform null and the footstep map empty, which is consistent
            // with GenerateNoise returning early in this mode.
            m_isInOverworld = false; // disable distance walked sky bastard crap
        }
        else
        {
            m_playerArmsTransform = m_playerCamera.transform.FindChild("HandsBase");
            if (m_playerArmsTransform)
            {
                m_playerArmsLocalOrigin = m_playerArmsTransform.localPosition;
                m_playerArmsSpring = Vector3.zero;
                m_playerArmsFOVAdjustment = Vector3.zero;
            }

            // Ghost walking distance is only counted when the loaded level has this exact name.
            m_isInOverworld = "2-OverWorld" == Application.loadedLevelName;

            TMCConfigWorld worldConfig = g.m_globalInfoComponent.m_worldConfigPrefab;

            // Keys are the names of the known surface materials; Dictionary.Add throws on a
            // duplicate key, so these six names must differ from each other and from Default.
            m_footStepAudioMapping.Clear();

            m_footStepAudioMapping.Add("Default", m_footstepCueRock);

            m_footStepAudioMapping.Add(worldConfig.m_knownSurfaceDirt.name, m_footstepCueDirt);

            m_footStepAudioMapping.Add(worldConfig.m_knownSurfaceGrass.name, m_footstepCueGrass);

            m_footStepAudioMapping.Add(worldConfig.m_knownSurfaceWood.name, m_footstepCueWood);

            m_footStepAudioMapping.Add(worldConfig.m_knownSurfaceSand.name, m_footstepCueSand);

            m_footStepAudioMapping.Add(worldConfig.m_knownSurfaceRock.name, m_footstepCueRock);

            m_footStepAudioMapping.Add(worldConfig.m_knownSurfaceMetal.name, m_footstepCueMetal);
        }

        // With an effective radius of 0.5, the judder ray reaches 2 units and the step ray 1.5
        // units.
        float colliderDiameter = GetEffectiveRadius();
        m_judderTestDistance = 4f * colliderDiameter;
        m_stepTestDistance = 3f * colliderDiameter;

        // Cleared here so OnPostLoad only reattaches a platform read by
        // LoadSceneSpecificPlayerInformation.
        m_savedPlatformID = string.Empty;
        m_savedPlatformOffset = Vector3.zero;


        // Both handlers run on events raised elsewhere; OnPostLoad needs the fields set above.
        g.m_eventsManager.RegisterDelegatePostLoadEvents(OnPostLoad);
        g.m_eventsManager.RegisterDelegateMindspaceNotification(OnMindspaceNotification);




    }

    private void OnPostLoad(TMCPostLoadEvent notedEvent)
    {
        switch (notedEvent)
        {
            case TMCPostLoadEvent.SceneRestoredFromSaveFile:
                {
                    // The platform is looked up by its saved ID; the player is placed at the
                    // platform position plus the stored offset and then parented, so later
                    // platform motion carries him.
                    if (m_savedPlatformID.Length > 0)
                    {
                        GameObject savedPlatform = GlobalManagers.GetInstance().m_SaveLoadManager.GetGameObjectFromID(m_savedPlatformID);
                        if (savedPlatform)
                        {
                            BoxCollider platform = savedPlatform.GetComponent<BoxCollider>();
                            if (platform)
                            {
                                // Lifts the offset by 0.25 units before placing the body.
                                const float timeBeforeUngrounding = 0.25f;
                                m_savedPlatformOffset.y += timeBeforeUngrounding; // unground the player in case he was standing on a moving platform
                                transform.position = m_savedPlatformOffset + platform.transform.position;
                                AttachToPlatform(platform);
                            }
                        }
                    }
                }
                break;

            case TMCPostLoadEvent.EverythingFullyLoaded:
                {
                    // Once everything is loaded, the arm offset is recomputed from the current FOV
                    // option and life is rechecked before the brain is told.
                    AdjustArmsForFOV();
                    m_playerObjectScript.CheckLife();
                    m_playerBrain.OnEverythingFullyLoaded();
                }
                break;
        }
    }

    /// <summary>
    /// Entering mind space releases any teleporter holding the player and stops the shield effect
    /// before the brain is told; leaving only notifies the brain.
    /// </summary>
    private void OnMindspaceNotification(bool entering)
    {
        if(entering == true)
        {
            if(m_teleporterAffectingMe != null)
            {
                m_teleporterAffectingMe.UnacquireTeleportBody();
            }

            if(null != m_playingShieldFX)
            {
                FXManager.StopEffect(m_playingShieldFX);
                m_playingShieldFX = null;
            }

            m_playerBrain.OnEnterMindSpace();
        }
        else
        {
            m_playerBrain.OnExitMindSpace();
        }
    }

    /// <summary>
    /// Only logs an error, naming the parent if the player stands on a platform; nothing is
    /// restored.
    /// </summary>
    protected override void OnDisableBodyDerived()
    {
        if (transform.parent)
        {
            UtilityMethods.Error("Something has disabled the player even though the game is still running. Player was standing on " + transform.parent.name, gameObject);
        }
        else
        {
            UtilityMethods.Error("Something has disabled the player even though the game is still running. This is not safe to do.", gameObject);
        }
    }

    protected override void OnEnableBodyDerived()
    {

    }

    protected override void OnDestroyBodyDerived()
    {

    }


    protected override void FirstUpdate()
    {

    }



    public BrainComponentPlayer GetPlayerBrain()
    {
        return m_playerBrain;
    }

    /// <summary>
    /// Advances the jump state machine once per walking step and outputs the movement speed for
    /// this step: m_movementSpeed on ground, multiplied by m_airControlRatio in the air.
    /// </summary>
    private void DoBodyJump(out float effectiveMovementSpeed)
    {
        effectiveMovementSpeed = m_movementSpeed;

        switch(m_jumpState)
        {
            case JumpState.OnGround:
                {
                    // A requested jump zeroes gravity and starts an upward motor of
                    // kJumpImpulseStrength lasting kJumpImpulseFalloffDuration; the jump flag on
                    // the inventory is set here.
                    if(m_tryingToJump)
                    {
                        DetachFromPlatform();
                        m_jumpState = JumpState.Rising;
                        m_fallingVelocity = 0f;
                        ApplyVelocityMotor(gameObject, new Vector3(0f, kJumpImpulseStrength, 0f), kJumpImpulseFalloffDuration);
                        m_startingJumpY = transform.position.y;
                        WorldManager.s_playerInventory.m_hasJumped = true;
                    }
                    else if(m_groundedLastFrame == false)
                    {
                        // Walking off an edge: once the grounded buffer has expired, falling
                        // starts from the current height with full fall speed.
                        DetachFromPlatform();
                        m_fallingVelocity = kFallingSpeed;
                        m_jumpState = JumpState.Falling;
                        m_startingJumpY = transform.position.y;
                    }
                }
                break;

            case JumpState.Rising:
                {
                    float deltaHeightFromJumpStart = transform.position.y - m_startingJumpY;
                    effectiveMovementSpeed *= m_airControlRatio;
                    // Chooses the height limit by whether a jump was requested this frame. With
                    // the default range, a held jump keeps refreshing the motor until 2 units
                    // above the start, and a released one stops at once.
                    bool canKeepRising = m_tryingToJump ? deltaHeightFromJumpStart < m_jumpHeightBeforeApex.m_max : deltaHeightFromJumpStart < m_jumpHeightBeforeApex.m_min;
                    if(canKeepRising)
                    {
                        DetachFromPlatform();
                        m_fallingVelocity = 0f;
                        // The motor is re-applied every rising step, which keeps the upward push
                        // at full strength while below the limit.
                        ApplyVelocityMotor(gameObject, new Vector3(0f, kJumpImpulseStrength, 0f), kJumpImpulseFalloffDuration);
                    }
                    else
                    {
                        m_fallingVelocity = kFallingSpeed;
                        m_jumpState = JumpState.Apex;
                    }
                }
                break;

            case JumpState.Apex:
                {
                    effectiveMovementSpeed *= m_airControlRatio;

                    // Apex lasts until the last motor from the rising phase has expired, so the
                    // body coasts upward before falling.
                    if (HasActiveVelocityMotors() == false)
                    {
                        m_jumpState = JumpState.Falling;
                    }
                }
                break;

            case JumpState.Falling:
                {
                    effectiveMovementSpeed *= m_airControlRatio;
                    // Landing uses the debounced flag, so it takes effect on the first step with
                    // ground contact.
                    if(m_groundedLastFrame == true)
                    {
                        m_jumpState = JumpState.OnGround;

                        // A full-strength landing noise alerts NPCs and plays a footstep.
                        GenerateNoise(1.0f);

                        if ((IsSkyBastard() == false) && (m_InCutscene == false) && (m_InPartialCutscene == false))
                        {
                            // Positive when the landing point is below where the fall or jump
                            // began; more than 150 units unlocks the achievement, but not in
                            // sky-bastard mode or cutscenes.
                            float deltaHeightFromJump = m_startingJumpY - transform.position.y;
                            if(deltaHeightFromJump > 150.0f)
                            {
                                GlobalManagers.GetInstance().m_steamManager.UnlockAchievement(TMCAchievementEnum.TMC_ACHIEVEMENT_LEAPOFFAITH);
                            }
                        }
                    }
                }
                break;
        }

        // Cleared every step, so RequestJump must be called again each frame to keep a jump
        // rising.
        m_tryingToJump = false;
    }

    public bool IsAimingForThrow(out bool obstructed)
    {
        // The cast to object forces a reference comparison with the throwing state instance;
        // obstruction is only queried when something is carried.
        if ((object)m_playerBodyFSM.GetCurrentBodyState() == m_playerBodyStateThrowing)
        {
            obstructed = m_npcBeingCarried && m_npcBeingCarried.IsObstructedDuringPickup();
            return true;
        }

        obstructed = false;
        return false;
    }

    public override bool CanBePickedUp(bool PlayerGhosted)
    {
        return false;
    }

    protected override void FixedUpdateBodyDerived(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused)
    {
        // Skips the whole step until Update has produced fresh intentions for this frame.
        if (m_playerCanMove == false)
        {
            return;
        }



        // reset the judder countermeasure once the player has moved away from where it was set up
        if (!m_judderCountermeasureLocation.AlmostEquals(transform.position, 1.0f))
        {
            m_judderCountermeasureDirection = Vector3.zero;
        }
        GlobalManagers g = GlobalManagers.GetInstance();
        bool isCinematic = (m_InCutscene) || (m_InPartialCutscene);

        float currentHeight = transform.position.y;

        bool inMindSpace;
        // Inside mind space the body always falls and is moved by MindSpaceUIManager with unscaled
        // time, so world pauses do not stop it.
        bool isInsideMindSpace = MindSpaceUIManager.IsInsideMindSpace(out inMindSpace);
        if (isInsideMindSpace)
        {
            DetachFromPlatform();
            m_jumpState = JumpState.Falling;

            MindSpaceUIManager.DoBodyTranslationInMindspace(this, m_velocityIntentionInWorldSpace, unscaledDeltaSeconds);
        }
        else if (!WorldManager.s_isWorldSimulationPaused)
        {
            // Teleporter pickup and normal movement only run while the world simulation is not
            // paused; a paused world leaves the body still.
            g.m_NPCManager.CheckForTeleporterAcquisition(this);
            BodyState currentState = m_playerBodyFSM.GetCurrentBodyState();

            DoBodyTranslation(m_velocityIntentionInWorldSpace, currentState, scaledDeltaSeconds, unscaledDeltaSeconds);
        }

        // The return also skips carried-creature positioning during cutscenes.
        if (isCinematic)
        {
            // camera spring should only exist during gameplay, i.e. not during cinematics / cutscenes
            return;
        }

        // Vertical distance moved this step, measured against the height sampled before
        // translation.
        float deltaHeight = transform.position.y - currentHeight;

        // The spring follows faster in the air than on ground; both rates are capped at a full
        // blend of 1.
        float heightBlendValue;
        if (IsOnGround())
        {
            heightBlendValue = Mathf.Min(1.0f, 8f * unscaledDeltaSeconds);
        }
        else
        {
            heightBlendValue = Mathf.Min(1.0f, 10f * unscaledDeltaSeconds);
        }
        // The camera spring eases toward the opposite of the height change. At 0.02 s on ground
        // the blend is 0.16, so rising 0.1 moves the spring from 0 to -0.016 and the camera sits
        // slightly below its origin, catching up over later steps.
        m_playerCameraSpring.y = Mathf.Lerp(m_playerCameraSpring.y, -deltaHeight, heightBlendValue);
        m_playerCamera.transform.localPosition = m_playerCameraLocalOrigin + m_playerCameraSpring;

        if (m_playerArmsTransform)
        {
            // Arms lag a quarter as much as the camera and always use the faster air blend.
            float armAmountMultiplier = 0.25f;
            float blendValue = Mathf.Min(1.0f, 10f * unscaledDeltaSeconds);
            m_playerArmsSpring.y = Mathf.Lerp(m_playerArmsSpring.y, -armAmountMultiplier * deltaHeight, blendValue);

            AdjustArmsForFOV();

            m_playerArmsTransform.localPosition = m_playerArmsLocalOrigin + m_playerArmsSpring + m_playerArmsFOVAdjustment;
        }

        if ((isInsideMindSpace == false) && m_npcBeingCarried)
        {
            // The carried creature follows the arms when they exist, otherwise the body transform.
            m_npcBeingCarried.PositionSelfDuringCarry(unscaledDeltaSeconds, (m_playerArmsTransform) ? m_playerArmsTransform : transform);
        }
    }

    /// <summary>
    /// Sets the arm z offset from the vertical FOV option; Mathf.Lerp clamps its t to 0..1, so 0
    /// gives 0.075, 1 gives -0.15 and 0.5 gives -0.0375.
    /// </summary>
    private void AdjustArmsForFOV()
    {
        float verticalFOV = GlobalManagers.GetInstance().m_options.m_verticalFOV;

        const float armAdjustmentForLowestFOV = 0.075f;
        const float armAdjustmentForHighestFOV = -0.150f;

        m_playerArmsFOVAdjustment.z = Mathf.Lerp(armAdjustmentForLowestFOV, armAdjustmentForHighestFOV, verticalFOV);
    }

    /// <summary>
    /// Runs the self-trapping cutscene each frame: captures the starting pose once, blends the body
    /// toward the nearest trap while voice-over plays, then returns to the starting position and
    /// opens the inventory when it ends.
    /// </summary>
    private void UpdateSelfTrappingSequence(float unscaledDeltaSeconds)
    {
        GlobalManagers g = GlobalManagers.GetInstance();

        // First call only: store the pose to return to and enter cutscene mode, which also blocks
        // body rotation and damage with a perpetrator.
        if (m_InCutscene == false)
        {
            m_playerTrapRotation = m_playerCamera.transform.rotation;
            m_playerTrapPosition = transform.position;
            m_isTrappingSelf = true;
            m_hasTrappedSelf = true;
            m_InCutscene = true;
        }

        // Looked up every frame, so the target follows whichever trap is nearest to the current
        // position.
        TrapObject nearestTrap = g.m_LifePoolManager.GetNearestTrap(transform.position);

        // Faces a point one average-normal length behind the trap location, seen from the current
        // body position.
        Quaternion desiredRot = Quaternion.LookRotation(nearestTrap.m_TrapLocation - nearestTrap.m_averageNormal - transform.position, Vector3.up);

        // If no voice-over is running on the first frame, the sequence starts and finishes in the
        // same call.
        if (g.m_VOManager.IsAnyVOInProgress(true))
        {
            if (!m_curPlayerEffect) m_curPlayerEffect = FXManager.PlayEffect(gameObject, m_selfTrapEffect);
            if (m_trapFacingTime > 0f)
            {
                // interp_val runs from 1 to 0 over 0.5 s, so the pose moves from the stored one to
                // half a normal length in front of the trap; with 0.25 s left it is halfway.
                float interp_val = Mathf.Clamp01(m_trapFacingTime / 0.5f);

                TeleportBody(Vector3.Lerp(nearestTrap.m_TrapLocation + nearestTrap.m_averageNormal * .5f, m_playerTrapPosition, interp_val),
                    Quaternion.Lerp(desiredRot, m_playerTrapRotation, interp_val),
                    false,
                    true
                );
                m_trapFacingTime -= unscaledDeltaSeconds;
            }
            else
            {
                TeleportBody(nearestTrap.m_TrapLocation + nearestTrap.m_averageNormal * .5f, desiredRot, false, true);
            }
        }
        else
        {
            if (m_curPlayerEffect)
            {
                FXManager.StopEffect(m_curPlayerEffect);
                m_curPlayerEffect = null;
            }

            // The body goes back to its stored position but keeps facing the trap; clearing
            // m_isTrappingSelf ends the per-frame calls, while m_hasTrappedSelf stays true.
            TeleportBody(m_playerTrapPosition, desiredRot, false, true);
            WorldManager.s_PlayerFunctionsScript.EnterInventory();

            g.m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.FirstTrap, null, null);

            m_hasTrappedSelf = true;
            m_isTrappingSelf = false;
        }
    }

    /// <summary>
    /// Per-frame logic: self-trapping, forced drops, brain and FSM updates, then gathering this
    /// frame's movement and look intentions and applying rotation; m_playerCanMove brackets the
    /// whole method.
    /// </summary>
    protected override void UpdateBodyDerived(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused)
    {
        m_playerCanMove = false;
        GlobalManagers g = GlobalManagers.GetInstance();

        // Starts the self-trap sequence once when the player cannot see ghosts and the life pool
        // asks for it, and keeps running it while it is in progress.
        if ((m_hasTrappedSelf == false && CanBeTrapped() && g.m_LifePoolManager.ShouldBeTrapped(this)) || m_isTrappingSelf)
        {
            UpdateSelfTrappingSequence(unscaledDeltaSeconds);
        }

        //this is a multiple fail case (if you get here) thing. The race happens between Behavior and Body components on deciding whether the carried creature should be dropped based on if player is ghosted or not (ghosting should not happen in behavior)
        if (m_npcBeingCarried && !m_npcBeingCarried.CanBePickedUp(IsGhosted()))
        {
            //force the creature to be dropped in this case. The float params mirror those in ThrowingState, but may not be what we eventually want. They seem to work in big open places.
            ThrowCreature(1.0f, GetEffectiveRadius() + m_npcBeingCarried.GetEffectiveRadius());
        }

        // The brain is ticked with Time.unscaledDeltaTime rather than the parameter.
        m_playerBrain.UpdateBrain(Time.unscaledDeltaTime);
        m_playerBodyFSM.TickFSM(unscaledDeltaSeconds);

        // Goes negative once the blur has run out; GetBlurScale ignores values at or below 0.01.
        m_blurFromImpulseTimer -= unscaledDeltaSeconds;

        // While dying, the dying state supplies movement and rotation and the brain's intentions
        // are not read.
        if (m_playerBodyStateDying == m_playerBodyFSM.GetCurrentBodyState())
        {
            m_playerBodyStateDying.PresentPlayerDeath(out m_velocityIntentionInWorldSpace, out m_rotationWorldSpace);
        }
        else
        {
            m_playerBrain.GetBodyIntentions(out m_velocityIntentionInWorldSpace, out m_rotationWorldSpace);

            m_pushingAgainstJudder = false;

            // The judder check only runs while a countermeasure direction exists.
            if(m_judderCountermeasureDirection.sqrMagnitude > 0f)
            {
                Vector3 rayStart = m_playerCamera.transform.position;
                rayStart.y -= 0.5f; // reduce the chance of the ray "missing" because it starts in the terrain
                RaycastHit judderRaycastInfo;

                // Casts along the intended movement from half a unit below the camera, up to four
                // radii, against terrain only.
                m_pushingAgainstJudder = Physics.Raycast(rayStart, m_velocityIntentionInWorldSpace, out judderRaycastInfo, m_judderTestDistance, (int)WorldManager.s_terrainLayerMask);

                if (m_pushingAgainstJudder == true)
                {
                    // When the move heads into terrain, the utility steers the intention toward
                    // the countermeasure direction; the player counts as pushing against judder
                    // only when the vectors did not already agree.
                    m_pushingAgainstJudder = (UtilityMethods.EnsureSteeringVectorDirectionAgreement(ref m_velocityIntentionInWorldSpace, m_judderCountermeasureDirection) == false);
                }

                if(m_pushingAgainstJudder == false)
                {
                    m_judderCountermeasureDirection = Vector3.zero;
                }
            }

            // Mind swap handling runs last so it can zero movement and override the look rotation.
            UpdateMindSwapPerpetration(scaledDeltaSeconds, ref m_velocityIntentionInWorldSpace, ref m_rotationWorldSpace);
        }

        if(m_InCutscene == false)
        {
            DoBodyRotation(m_rotationWorldSpace);

            // The vacuum-death comment counts down only while the player is ghosted; being revived
            // cancels it.
            if(m_countdownToCommentFromDeathByCoda > 0f)
            {
                if(m_playerObjectScript.isGhosted == true)
                {
                    m_countdownToCommentFromDeathByCoda -= scaledDeltaSeconds;
                    // Resetting to -1 makes the comment play once per countdown.
                    if(m_countdownToCommentFromDeathByCoda < 0.001f)
                    {
                        m_countdownToCommentFromDeathByCoda = -1f;

                        TutorialManager tm = g.m_TutorialManager;
                        TMCNarrativeThreadManager tmtm = g.m_narrativeThreadManager;
                        tmtm.PlayNarrativeAction(tm.m_oldProCommentsInTheWorld, tm.m_oldProVODeathByCoda, gameObject, null, null);
                    }
                }
                else
                {
                    m_countdownToCommentFromDeathByCoda = -1.0f; // cancel out, player is no longer ghosted
                }
            }
        }

        m_playerCanMove = true;
    }

    protected override void LateUpdateBodyDerived(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused)
    {
        m_playerBodyFSM.LateTickFSM(unscaledDeltaSeconds);
    }

    /// <summary>
    /// While an NPC mind-swaps the player, clears motors, zeroes movement and turns the look toward
    /// the NPC's head; stops tracking the NPC when it is no longer swapping this body.
    /// </summary>
    private void UpdateMindSwapPerpetration(float deltaSeconds, ref Vector3 movementIntentionInWorldSpace, ref Quaternion rotationWorldSpace)
    {
        if (null == m_mindSwapPerpetrator)
        {
            return; // player is not perpetraing
        }

        bool weAreInMindSpace;
        // Inside mind space the intentions are left untouched and the perpetrator is kept.
        if (MindSpaceUIManager.IsInsideMindSpace(out weAreInMindSpace))
        {
            return;
        }

        BodyComponent perpetratedOn;
        if (false == m_mindSwapPerpetrator.IsDoingMindSwap(out perpetratedOn) || perpetratedOn != this)
        {
            // no longer perpetrating or it is perpetrating something else
            m_mindSwapPerpetrator = null;
            return;
        }

        // we are still perpetrating
        ClearVelocityMotorsAndImpulses();
        Transform cameraTransform = WorldManager.s_worldCamera.transform;

        movementIntentionInWorldSpace = Vector3.zero;

        // Uses the body's up axis so the turn stays upright relative to the body.
        Quaternion desiredRotation = Quaternion.LookRotation(m_mindSwapPerpetrator.GetHeadPosition() - cameraTransform.position, transform.up);
        float angle = Quaternion.Angle(rotationWorldSpace, desiredRotation);
        float look = angle / 180f;
        // Turns at 2 degrees per second for each degree off target, easing in near the goal: 90
        // degrees off at 0.02 s turns 3.6 degrees this frame.
        rotationWorldSpace = Quaternion.RotateTowards(rotationWorldSpace, desiredRotation, deltaSeconds * 360f * look);
    }

    // If the player can't see ghosts, trap him.
    public override bool CanBeTrapped()
    {
        return (WorldManager.s_playerInventory.m_playerCanSeeGhosts == false);
    }

    public override void OnTrapActivation()
    {
    }
    public override void OnTrapDeactivation()
    {
    }

    public BodyComponentNPC GetCarriedCreature()
    {
        return m_npcBeingCarried;
    }

    /// <summary>
    /// Holding starts with the throwing tutorial; the player is detached first if standing on the
    /// picked creature, so he is not parented to what he carries.
    /// </summary>
    public void PickupNPC(BodyComponentNPC npcBeingCarried)
    {
        // tutorial for throwing
        GlobalManagers g = GlobalManagers.GetInstance();
        g.m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.Throwing, null, null);

        m_npcBeingCarried = npcBeingCarried;
        CheckForPlatformDetachment(m_npcBeingCarried.transform);

        bool throwingHover;
        m_npcBeingCarried.OnPickupOrDrop(true, out throwingHover);

        // The pickup sound is skipped while a save is being restored.
        if (!g.m_SaveLoadManager.IsRestoringSceneFromSaveFile())
        {
            SECTR_AudioSystem.Play(g.m_globalInfoComponent.m_audioConfigPrefab.m_pickupCue, transform, Vector3.zero, false);
        }
    }



    /// <summary>
    /// Releases the carried creature and returns whether there was one; the throw velocity along
    /// the camera forward is applied only when the drop reports hover, and a positive hover
    /// potential is injected first.
    /// </summary>
    public bool ThrowCreature(float throwVelocity, float movementPotentialForHover = 0f)
    {
        bool didThrow = ((null) != m_npcBeingCarried);
        if (didThrow)
        {
            bool throwingHover;
            m_npcBeingCarried.OnPickupOrDrop(false, out throwingHover);
            if (movementPotentialForHover > 0f)
            {
                m_npcBeingCarried.InjectMovementPotential(movementPotentialForHover);
            }
            if (throwingHover)
            {
                m_npcBeingCarried.SetImpulseVelocity(throwVelocity * WorldManager.s_worldCamera.transform.forward);
            }
            m_npcBeingCarried.TriggerPlaymakerBodyEvent(PlaymakerBodyEventType.Thrown);
            m_npcBeingCarried = null;

            SECTR_AudioSystem.Play(GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab.m_throwCue, transform, Vector3.zero, false);
        }

        return didThrow;
    }

    /// <summary>
    /// The body gets the yaw of the desired rotation with the vertical part removed; the camera
    /// gets the full rotation including pitch.
    /// </summary>
    private void DoBodyRotation(Quaternion desiredRotation)
    {
        Vector3 playerRotationInWorldSpace = desiredRotation * Vector3.forward;
        playerRotationInWorldSpace.y = 0f;
        transform.rotation = Quaternion.LookRotation(playerRotationInWorldSpace, transform.up);

        m_playerCamera.transform.rotation = desiredRotation;
    }

    public bool IsSkyBastard()
    {
        return (PlayerInputMode.SkyBastard == m_inputScript.m_PlayerInputType);
    }

    public void SetSkyBastardWalkMode(bool wantWalkMode)
    {
        m_skyBastardWalkMode = wantWalkMode;
    }

    public void ToggleSkyBastardWalkMode()
    {
        // Walk mode cannot be toggled in this level.
        if("4-TheVoid" == Application.loadedLevelName)
        {
            return; // the void can never be left in here
        }

        m_skyBastardWalkMode = !m_skyBastardWalkMode;
    }


    public bool CanFly()
    {
        // The no-clip debug flag forces flying in any input mode.
        return DebugConsoleScript.s_noClip || (m_skyBastardWalkMode == false && m_inputScript.m_PlayerInputType == PlayerInputMode.SkyBastard);
    }

    /// <summary>
    /// Moves the body directly through its transform, bypassing the controller: jump and crouch
    /// input set vertical motion, speed ramps between the minimum and maximum, and the fly zone
    /// pulls back when outside it.
    /// </summary>
    private void DoFlyingBodyTranslation(Vector3 velocityThisFrame, float fDeltaSeconds)
    {
        // Flying clears platform, motors and jump state so walking later resumes as a normal fall.
        DetachFromPlatform();
        ClearVelocityMotorsAndImpulses();
        m_jumpState = JumpState.Falling;
        m_fallingVelocity = kFallingSpeed;

        // Jump and crouch replace the vertical input with +1 or -1 rather than adding to it.
        if(TMCInputManager.IsAttemptingJump(true) == true)
        {
            velocityThisFrame.y = 1.0f;
        }
        else if(TMCInputManager.IsAttemptingCrouch() == true)
        {
            velocityThisFrame.y = -1.0f;
        }

        float axisDeltaSquared = velocityThisFrame.sqrMagnitude;
        if (axisDeltaSquared > 0f)
        {
            // Only vectors longer than 1 are normalized, so diagonal input is not faster while
            // analog input below 1 keeps its scale.
            if (axisDeltaSquared > 1f)
            {
                velocityThisFrame.Normalize();
            }
            // With m_movementSpeed 6 and defaults, speed climbs by 10 per second up to 15 while
            // there is input and drops by 50 per second down to 6 without it; from 6 it takes 0.9
            // s to reach 15.
            m_currentFlyingSpeed = Mathf.Min(m_flyingMovementSpeedMultiplier.m_max * m_movementSpeed, m_currentFlyingSpeed + m_flyingAcceleration * fDeltaSeconds);
        }
        else
        {
            m_currentFlyingSpeed = Mathf.Max(m_flyingMovementSpeedMultiplier.m_min * m_movementSpeed, m_currentFlyingSpeed - m_flyingDeceleration * fDeltaSeconds);
        }

        Vector3 netMovement = velocityThisFrame;
        Vector3 bindingFlyZoneDelta;
        float bindingFlyZoneOvershoot;
        // Outside the binding fly zone, the zone's delta is added to the input scaled by the
        // overshoot, capped at the top speed multiplier times m_movementSpeed; cutscenes skip
        // this.
        if ((null) != m_bindingFlyZone && m_InCutscene == false && m_InPartialCutscene == false && m_bindingFlyZone.IsInsideMe(this, out bindingFlyZoneDelta, out bindingFlyZoneOvershoot) == false)
        {
            float bindingFlyZoneApplicationOvershoot = Mathf.Min(bindingFlyZoneOvershoot, m_flyingMovementSpeedMultiplier.m_max * m_movementSpeed);
            netMovement += bindingFlyZoneApplicationOvershoot * bindingFlyZoneDelta;
        }

        // Input and fly-zone correction are both scaled by the current speed and the time step.
        netMovement *= m_currentFlyingSpeed * fDeltaSeconds;
        transform.position += netMovement;

        // Every flying step counts as a confirmed ground spot.
        m_lastConfirmedGroundPosition = transform.position;
    }

    /// <summary>
    /// Runs the pony riding state machine and returns the magnetism strength from 0 to 1; it is
    /// above 0 only while riding and standing still.
    /// </summary>
    private float UpdatePonyMagnetism(bool movementHappened, float fDeltaSeconds)
    {
        // Both constants also serve as the low and high ends of the returned strength.
        const float magnetismSmoothClamped = 0f;
        const float noMagnetismSmoothClamped = 1f;

        float magnetismSmoothClampValue = magnetismSmoothClamped;
        bool ponyExists = (null != m_currentPonyBody);
        switch (m_ponyRidingState)
        {
            case PonyRidingState.NotRidingAMagneticPony:
                {
                    if (ponyExists)
                    {
                        // Starting the wait at 0 means the first countdown step goes negative, so
                        // riding begins on the next call.
                        m_ponyRidingState = PonyRidingState.WaitingToMagnetize;
                        m_magneticBackTimer = 0f;
                    }
                }
                break;

            case PonyRidingState.WaitingToMagnetize:
                {
                    if (false == ponyExists)
                    {
                        m_ponyRidingState = PonyRidingState.NotRidingAMagneticPony;
                    }
                    else
                    {
                        m_magneticBackTimer -= fDeltaSeconds;
                        if (m_magneticBackTimer <0f)
                        {
                            m_ponyRidingState = PonyRidingState.RidingThePony;
                            m_magneticBackTimer = 0f;
                        }
                    }
                }
                break;

            case PonyRidingState.RidingThePony:
                {
                    if (false == ponyExists)
                    {
                        m_ponyRidingState = PonyRidingState.NotRidingAMagneticPony;
                    }
                    else if (movementHappened)
                    {
                        // Any movement resets the build-up, so the pull only grows during an
                        // unbroken stop.
                        m_magneticBackTimer = 0f;
                    }
                    else
                    {
                        m_magneticBackTimer += fDeltaSeconds;
                        if (m_magneticBackTimer > noMagnetismSmoothClamped)
                        {
                            m_magneticBackTimer = noMagnetismSmoothClamped;
                        }
                        // After 0.5 s of standing still the strength is 0.25; from 1 s on it stays
                        // 1.
                        magnetismSmoothClampValue = UtilityMethods.Square(m_magneticBackTimer / noMagnetismSmoothClamped);
                    }
                }
                break;
        }

        return magnetismSmoothClampValue;
    }

    /// <summary>
    /// Records the collider center as the last confirmed ground position when moving, ground is
    /// found under the player (or under the ridden pony) and no edge is found ahead.
    /// </summary>
    private void CalculateConfirmedGroundPosition()
    {
        // Skipped when nearly stationary, so the stored spot only changes while moving.
        if(GetCurrentVelocity().sqrMagnitude < 0.001f)
        {
            return; // don't do this while player is not moving
        }

        int unitsToIterate = 3;
        float distanceOffset = 2.5f;
        Vector3 forward = transform.forward;

        Vector3 feetPos = GetColliderCenter();
        Vector3 improvedGroundCheckLocation = feetPos;
        // On a pony, ground is checked under the pony instead of under the player.
        if(m_currentPonyBody)
        {
            improvedGroundCheckLocation = m_currentPonyBody.GetColliderCenter();
        }
        if(UtilityMethods.CheckForGroundUnderneath(ref improvedGroundCheckLocation, 5.5f, 0.5f) == false)
        {
            return; // not on ground, not looking good
        }

        // Same edge probe as TeleportBody: 3 probes of 2.5 units along the body's forward.
        if (UtilityMethods.IsNearAnEdge(improvedGroundCheckLocation, Vector3.up, forward, unitsToIterate, distanceOffset, WorldManager.s_terrainLayerMask) == false)
        {
            m_lastConfirmedGroundPosition = feetPos;
        }
    }


    /// <summary>
    /// Builds this step's walking movement: slope projection, jump state, ghost distance, velocity
    /// motors and tractor beams, footstep noise and the gravity decision, then hands off to
    /// ApplyMovement.
    /// </summary>
    private void DoWalkingBodyTranslation(Vector3 velocityThisFrame, BodyState currentBodyState, float fDeltaSeconds)
    {
        bool isOnGround = IsOnGround();

        if (isOnGround)
        {
            // project movement onto the plane that whe are standing on
            Vector3 gravityNormal = m_lastGroundNormal;

            Vector3 movementNormal = velocityThisFrame;
            // OrthoNormalize makes the input direction perpendicular to the last ground normal;
            // the original length is reapplied, so slopes do not change walking speed.
            Vector3.OrthoNormalize(ref gravityNormal, ref movementNormal);
            velocityThisFrame = velocityThisFrame.magnitude * movementNormal;

            CalculateConfirmedGroundPosition();
        }

        float effectiveMovementSpeed;
        // Must run before netMovement is built because it supplies the air-control speed.
        DoBodyJump(out effectiveMovementSpeed);

        Vector3 netMovement = velocityThisFrame * effectiveMovementSpeed * fDeltaSeconds;


        // get distance traveled while in you are in overworld & not a sky bastard

        if(m_isInOverworld == true && WasAliveAndWellLastFrame() == false)
        {
            // Counts distance moved while not alive and well in the overworld; the stat is pushed
            // when the total passes 100, then 200, and so on.
            m_distanceTraveledAsGhostInOverworld += netMovement.magnitude;
            if(m_distanceTraveledAsGhostInOverworld > m_nextGhostWalkAchievementUpdate)
            {
                m_nextGhostWalkAchievementUpdate += kGhostWalkAchievementCheckpointPeriod;

                GlobalManagers.GetInstance().m_steamManager.SetFloatStat("GHOSTWALK", m_distanceTraveledAsGhostInOverworld);
            }
        }



        // Decays the flying speed toward the cruising speed while walking, so flight restarts from
        // there.
        m_currentFlyingSpeed = Mathf.Max(m_flyingMovementSpeedMultiplier.m_min * m_movementSpeed, m_currentFlyingSpeed - m_flyingDeceleration * fDeltaSeconds);

        // Only the first null entry is removed per step; the count was read before the loop and is
        // used for the rest of this step.
        int tractorBeamInfluenceCount = m_tractorBeamInfluences.Count;
        for(int i = 0; i < tractorBeamInfluenceCount; i++)
        {
            if(m_tractorBeamInfluences[i] == null)
            {
                Debug.LogWarning("Dead tractorbeam detected. This is not supposed to happen", this);
                m_tractorBeamInfluences.RemoveAt(i);
                break;
            }
        }

        if (HasActiveVelocityMotors())
        {
            Vector3 impulse;
            // The extracted impulse is already in distance per step and is added to the input
            // movement.
            bool nonZeroImpulseExtracted = ExtractFromVelocityMotors(fDeltaSeconds, out impulse);

            if (tractorBeamInfluenceCount > 0 && nonZeroImpulseExtracted && netMovement.sqrMagnitude > 0f)
            {
                // change direction based on tractor beam / halt
                // NOTE: Vector3.Cross().magnitude is int range [0..1]
                Vector3 impulseOvershootSignificance = Vector3.Cross(netMovement.normalized, impulse.normalized);
                // The cross product length is the sine of the angle between input and impulse, so
                // input along or against the beam is cancelled and input across it kept; at 30
                // degrees half remains.
                netMovement *= impulseOvershootSignificance.magnitude;
            }

            netMovement += impulse;
        }

        m_timeSinceLastFootstep += fDeltaSeconds;

        bool movementHappened = (netMovement.sqrMagnitude > 0f);
        if(movementHappened && isOnGround == true)
        {
            // Speed as a fraction of walking speed, capped at 1; it sets both the footstep
            // interval and the noise radius.
            float movementScale = GetCurrentVelocity().magnitude / m_movementSpeed;
            if(movementScale > 1f)
            {
                movementScale = 1f;
            }

            // A footstep noise is made when the time since the last one exceeds the interval for
            // this speed; GenerateNoise resets the timer.
            if(m_timeSinceLastFootstep > m_footstepInterval.GetScaledValue(movementScale))
            {
                GenerateNoise(movementScale);
            }
        }

        // Gravity applies only when the FSM state allows it, no mind swap is running, no tractor
        // beam holds the player and no cutscene is active.
        bool applyGravity = (currentBodyState.IsAffectedByGravity() && (null == m_mindSwapPerpetrator)) &&
                            tractorBeamInfluenceCount == 0 &&
                            m_InCutscene == false && m_InPartialCutscene == false;

        ApplyMovement(netMovement, currentBodyState, applyGravity, movementHappened, fDeltaSeconds);
    }

    /// <summary>
    /// Adds gravity and the automatic pushes (pony pull, step climb, slope slide, head bump) to the
    /// input movement, moves the controller once, and updates the debounced grounded state from the
    /// contacts made during that move.
    /// </summary>
    private void ApplyMovement(Vector3 netMovement, BodyState currentBodyState, bool applyGravity, bool movementHappened, float fDeltaSeconds)
    {
        Vector3 autonomousDelta = Vector3.zero;

        bool headBumpedSomethingNonTerrain = false;

        bool isOnGround = IsOnGround();
        if(applyGravity == true)
        {
            // The current falling velocity is used first, then increased, so the fall speeds up
            // step by step; with default gravity from -9.81 it reaches the -19.62 limit after one
            // second.
            autonomousDelta.y += m_fallingVelocity;
            m_fallingVelocity += fDeltaSeconds * BodyComponentPlayer.kFallingSpeed;
            if(m_fallingVelocity < BodyComponentPlayer.kTerminalVelocity)
            {
                m_fallingVelocity = BodyComponentPlayer.kTerminalVelocity;
            }

            // The pony pull, step push and slope slide are exclusive, in that order of priority.
            float magnetismSmoothClampValue = UpdatePonyMagnetism(movementHappened, fDeltaSeconds);
            if (magnetismSmoothClampValue > 0.01f)
            {
                // Points from the feet toward the platform center, because multiplying by the
                // negative fall speed flips the feet-minus-center vector; it replaces gravity.
                // Below 0.01 strength, the first 0.1 s of standing still, there is no pull.
                autonomousDelta = GetBodyFeetPosition() - m_platform.bounds.center;
                autonomousDelta.Normalize();
                autonomousDelta *= (BodyComponentPlayer.kFallingSpeed * magnetismSmoothClampValue);

                // Ensure we don't get stuck due to conflicting judder counterforce / pony magnetic forces
                m_judderCountermeasureDirection = Vector3.zero;

                // Counts as contact, so the grounded buffer is refilled while the pull acts.
                headBumpedSomethingNonTerrain = true;
            }
            else if (m_pushingAgainstStep)
            {
                // Pushing against a low step on ground cancels the fall for this step so the
                // controller's step offset can carry the body up.
                if (isOnGround)
                {
                    autonomousDelta.y = 0f;
                    headBumpedSomethingNonTerrain = true;
                }
                m_judderCountermeasureDirection = Vector3.zero;

                m_pushingAgainstStep = false;
            }
            else if(m_slideDownAnIncline == true)
            {
                // Slide: adds the ground normal scaled by the fall speed and by at least 0.5. On a
                // 60-degree slope the dot is 0.5, so a fall of -9.81 adds 4.9 along the normal,
                // whose horizontal part pushes downhill; the flag stays set only while on ground,
                // pushing against judder and touching ground.
                if(isOnGround)
                {
                    float slideAmount = Mathf.Max(0.5f, Vector3.Dot(m_lastGroundNormal, Vector3.up));
                    autonomousDelta += Mathf.Abs(autonomousDelta.y) * slideAmount * m_lastGroundNormal;

                    ConsiderJudderCountermeasure(m_lastGroundNormal);
                }

                // After falling, if we didn't collide with the ground and we WERE pushing against judder --> apply judder countermeasure.
                m_slideDownAnIncline = (isOnGround && m_pushingAgainstJudder && m_touchedGroundDuringMovement);
            }
        }

        // Leaving the platform's bounds unparents the body before it moves.
        if (!IsStillOnPlatformBounds(fDeltaSeconds))
        {
            DetachFromPlatform();
        }

        // A pending head bump only pushes while on a platform; on a pony it applies only if the
        // pony is on ground, and off any platform only the step offset change below applies.
        if(m_headBumpPush.sqrMagnitude > 0f)
        {
            if(m_platform)
            {
                if (m_currentPonyBody)
                {
                    if(m_currentPonyBody.IsOnGround() == true)
                    {
                        // Ignoring collision with the pony collider lets the player fall off it
                        // instead of landing back on it.
                        Physics.IgnoreCollision(m_charController, m_platform);
                        DetachFromPlatform();
                        m_jumpState = JumpState.Falling;
                        autonomousDelta += m_headBumpPush;
                        autonomousDelta.y = kFallingSpeed;
                    }
                }
                else
                {
                    autonomousDelta += m_headBumpPush;
                }
            }
            m_charController.stepOffset = 0f; // Step offset tends to push you slightly into a ceiling causing recurring mini-bumps.
            m_headBumpPush = Vector3.zero;
        }
        else
        {
            m_charController.stepOffset = m_startingStepOffset;
        }

        // The controller is not moved when there is nothing to apply.
        bool movementToApply = (autonomousDelta.magnitude > 0f) || (netMovement.magnitude > 0f);

        if (movementToApply == true)
        {
            netMovement += fDeltaSeconds * autonomousDelta;
            // Cleared before Move because OnControllerColliderHit runs during Move and sets it
            // again on ground contact.
            m_touchedGroundDuringMovement = false;
            m_charController.Move(netMovement);
        }

        if (m_charController.isGrounded || m_touchedGroundDuringMovement || headBumpedSomethingNonTerrain) // handle the fact that touching ground & standing on ground are not always the same thing
        {
            if(isOnGround == true && m_slideDownAnIncline == false)
            {
                m_fallingVelocity = 0.5f * kFallingSpeed; // velocity normalization
            }

            m_groundedLastFrame = true;
            // Any contact refills the buffer; only 0.25 s without contact turns
            // m_groundedLastFrame false, which DoBodyJump then turns into Falling.
            m_ungroundedBufferTimer = kTimeBeforeUngrounding;
        }
        else
        {
            m_ungroundedBufferTimer -= fDeltaSeconds;
            m_charController.stepOffset = m_startingStepOffset;

            if (m_ungroundedBufferTimer < 0f)
            {
                m_groundedLastFrame = false;
            }
        }
    }

    /// <summary>
    /// Keeps the candidate with the largest horizontal part and remembers where it was taken; a
    /// surface normal of (0.6, 0.8, 0) gives a squared strength of 0.36 and replaces any weaker
    /// direction.
    /// </summary>
    private void ConsiderJudderCountermeasure(Vector3 candidateDirection)
    {
        Vector3 candidateHorizontal = candidateDirection;
        candidateHorizontal.y = 0f;
        if (m_judderCountermeasureDirection.sqrMagnitude < candidateHorizontal.sqrMagnitude)
        {
            m_judderCountermeasureDirection = candidateHorizontal;
            m_judderCountermeasureLocation = transform.position;
        }
    }

    /// <summary>
    /// Broadcasts a noise to NPCs and plays a footstep when the speed fraction is above 0.1; the
    /// radius is 1.5 times height times the fraction plus two radii, so height 2, radius 0.5 and
    /// full speed reach 4 units.
    /// </summary>
    private void GenerateNoise(float speedPercent)
    {
        if(IsSkyBastard())
        {
            return;
        }

        if(speedPercent > 0.1f)
        {
            const float heightWeight = 2f * 0.75f;

            float noiseDistance = speedPercent * heightWeight * GetEffectiveHeight() + 2f * GetEffectiveRadius();

            GlobalManagers.GetInstance().m_NPCManager.BroadcastBrainStimToAllNPCs(null, new BrainStimNoise(this, kMinLookDurationFromPlayerNoise.GetRandomValue()), GetColliderCenter(), noiseDistance, true);

            PlayFootstepSound();
            m_timeSinceLastFootstep = 0f;
        }
    }

    private bool IsBeingTeleported()
    {
        return (null != m_teleporterAffectingMe && m_teleporterAffectingMe.IsTeleportInProgress());
    }

    /// <summary>
    /// Picks the movement mode for this physics step: no movement while a teleport is in progress,
    /// flying when allowed, otherwise walking.
    /// </summary>
    private void DoBodyTranslation(Vector3 velocityThisFrame, BodyState currentBodyState, float scaledDeltaSeconds, float unscaledDeltaSeconds)
    {
        if (IsBeingTeleported())
        {
            DetachFromPlatform();
        }
        else
        {
            if (CanFly())
            {
                // Flying uses the larger of the scaled and unscaled steps, so slowed time does not
                // slow flight.
                DoFlyingBodyTranslation(velocityThisFrame, Mathf.Max(scaledDeltaSeconds, unscaledDeltaSeconds));
            }
            else
            {
                bool isSkyBastard = IsSkyBastard();

                Vector3 bindingFlyZoneDelta;
                float bindingFlyZoneOvershoot;
                // In sky-bastard mode, leaving the fly zone with an upward correction ends walk
                // mode, so the next step flies back.
                if((null != m_bindingFlyZone) && (m_InCutscene == false) && (m_InPartialCutscene == false) && (isSkyBastard == true)&&
                   (false == m_bindingFlyZone.IsInsideMe(this, out bindingFlyZoneDelta, out bindingFlyZoneOvershoot))&&
                    (bindingFlyZoneDelta.y > 0f))
                {
                    m_skyBastardWalkMode = false;
                }

                // Moving while a teleporter holds the player tells it to hold off its ramp-up for
                // a frame.
                if(null != m_teleporterAffectingMe && velocityThisFrame.sqrMagnitude > 0.01f)
                {
                    m_teleporterAffectingMe.InhibitRampupNextFrame();
                }

                // Sky-bastard walking uses unscaled time; normal walking uses scaled time.
                DoWalkingBodyTranslation(velocityThisFrame, currentBodyState, isSkyBastard ? unscaledDeltaSeconds : scaledDeltaSeconds);
            }
        }
    }

    /// <summary>
    /// Parents the player to a BoxCollider so he rides it: ignored when already attached or while
    /// teleporting, any previous platform is detached first, and only unit-scale colliders are
    /// accepted, except elevators and creature boxes, whose scale is forced to one.
    /// </summary>
    public void AttachToPlatform(BoxCollider platform)
    {
        if (m_platform == platform)
        {
            return;
        }

        if (IsBeingTeleported())
        {
            return;
        }

        if (m_platform)
        {
            DetachFromPlatform();
        }

        Transform platformTransform = platform.transform;
        bool snapUnitScale = platform.tag.Equals(TMCStrings.ELEVATOR_TAG) || platform.name.Equals(TMCStrings.CREATURE_BOX_IDENTIFIER);
        bool allow = false;
        if (snapUnitScale == true)
        {
            allow = true;

            if (platformTransform.localScale.Equals(Vector3.one) == false)
            {
                platformTransform.localScale = Vector3.one;
            }
        }
        else
        {
            allow = platformTransform.localScale.Equals(Vector3.one);
        }
        // The allow flag and message go to the warning utility, with the platform as context.
        UtilityMethods.Warn(allow, "You are standing on a non-uniformly scaled BoxCollider. Hopefully, it is not a moving platform.", platform.gameObject);







        if (allow)
        {
            m_platform = platform;

            if (null != platformTransform.parent)
            {
                // A BodyComponentNPC on the platform's parent marks the platform as a ridden pony.
                m_currentPonyBody = platformTransform.parent.GetComponent<BodyComponentNPC>();
            }

            // World position is kept, so attaching does not move the player.
            transform.SetParent(platformTransform, true);
        }
        else
        {
            DetachFromPlatform();
        }
    }

    public BoxCollider GetCurrentPlatform()
    {
        return m_platform;
    }

    /// <summary>
    /// Leaves the platform when the given transform is an ancestor of the player.
    /// </summary>
    public void CheckForPlatformDetachment(Transform possiblePlatform)
    {
        if (transform.IsChildOf(possiblePlatform))
        {
            DetachFromPlatform();
        }
    }

    /// <summary>
    /// Decides whether the player still stands on the current platform; false with no platform,
    /// which makes the caller's detach do nothing.
    /// </summary>
    private bool IsStillOnPlatformBounds(float deltaSeconds)
    {
        if (null == m_platform)
        {
            return false;
        }

        Vector3 feetPosition = GetBodyFeetPosition();
        Bounds bounds = m_platform.bounds;

        // Accepts at once when the utility finds the feet on the box, given the step offset and
        // this step's vertical travel.
        if (UtilityMethods.AreFeetReasonablyOnBoxCollider(feetPosition, m_charController.stepOffset, GetCurrentVelocity().y * deltaSeconds, bounds))
        {
            return true;
        }

        // Otherwise probes from the feet, lowered by half the box height, toward the box center;
        // any other terrain in the way means the player has moved onto something else.
        feetPosition.y -= bounds.extents.y;
        Vector3 center = m_platform.bounds.center;
        Vector3 platformLedgeCheck = center - feetPosition;

        RaycastHit hitInfo;
        bool hitTerrain = Physics.Raycast(feetPosition, platformLedgeCheck, out hitInfo, platformLedgeCheck.magnitude, (int)WorldManager.s_terrainLayerMask);
        if (hitTerrain && hitInfo.collider != m_platform)
        {
            return false;
        }

        // Moves the feet one radius horizontally toward the center, so feet up to one radius past
        // the edge still count as on the platform.
        platformLedgeCheck.y = 0f;
        platformLedgeCheck.Normalize();
        platformLedgeCheck *= GetEffectiveRadius();
        feetPosition += platformLedgeCheck;

        return bounds.Contains(feetPosition);
    }

    private void DetachFromPlatform()
    {
        if (null != m_platform)
        {
            // Unparents while keeping the world position.
            transform.SetParent(null, true);

            if (m_currentPonyBody)
            {
                const float detachOffset = kTimeBeforeUngrounding;
                // Leaving a pony gives it a short upward motor attributed to itself, lasting
                // kTimeBeforeUngrounding.
                ApplyVelocityMotor(m_currentPonyBody.gameObject, Vector3.up, detachOffset);
                m_currentPonyBody = null;
            }

            m_platform = null;
        }
    }



    /// <summary>
    /// Called by the CharacterController for each surface hit during Move; classifies the hit as
    /// ceiling, ground or wall, and sets the head bump, ground normal, slide, platform attachment
    /// and step flags used by ApplyMovement.
    /// </summary>
    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (hit.collider is CharacterController)
        {
            return; // don't want to test cases where I'm subject / recipient of a collision with a charactercontroller
        }

        bool inMindSpace;
        // No classification is done inside mind space.
        if (MindSpaceUIManager.IsInsideMindSpace(out inMindSpace))
        {
            return;
        }

        BoxCollider asBoxCollider = hit.collider as BoxCollider;
        bool usingBoxCollider = (null != asBoxCollider);
        // Touching the carried creature's own box colliders is not treated as ground or wall.
        if (m_npcBeingCarried && usingBoxCollider && asBoxCollider.transform.IsChildOf(m_npcBeingCarried.transform))
        {
            // sometimes, boxcolliders get disabled due to donut collision boundaries, this ensures they CAN in fact be enabled later
            m_npcBeingCarried.InduceCollidabilityRefresh();
            return;
        }

        Vector3 feetPosition = GetBodyFeetPosition();
        float stepOffset = m_charController.stepOffset;
        bool onGround = false;
        bool canPlayerStandHere = false;

        // Hits above the head position (the camera) are ceilings; only their horizontal normal is
        // kept as a push.
        if(hit.point.y > GetHeadPosition().y)
        {
            m_headBumpPush = hit.normal;
            m_headBumpPush.y = 0f;

            // if we are actually going up, or trying to apex, clear velocity motors immediately so head bump actually applies gravity
            if ((m_charController.collisionFlags & CollisionFlags.Above) != 0)
            {
                // When the controller reports a ceiling contact while going up, the jump ends at
                // once so gravity takes over.
                switch (m_jumpState)
                {
                    case JumpState.Rising:
                    case JumpState.Apex:
                        ClearVelocityMotorsAndImpulses();
                        m_jumpState = JumpState.Falling;
                        break;
                }
            }
        }
        else if(hit.normal.y > 0f)
        {
            // Any hit with an upward-facing normal counts as ground contact for the grounded
            // buffer, even if it is too steep to stand on.
            m_touchedGroundDuringMovement = true;
            m_lastGroundNormal = hit.normal;



            if (null != hit.collider as BoxCollider)
            {
                bool isBeingAttached = false;
                // Elevators always count as ground and attach when not already the current
                // platform.
                if (hit.collider.tag.Equals(TMCStrings.ELEVATOR_TAG))
                {
                    isBeingAttached = (m_platform != hit.collider);
                    onGround = true;
                }
                else if (hit.collider.name.Equals(TMCStrings.CREATURE_BOX_IDENTIFIER))
                {
                    // A creature box is ground, but attaches only with no current platform, no
                    // pending head bump and the feet resting on its bounds.
                    isBeingAttached = (null == m_platform && m_headBumpPush.sqrMagnitude < Single.Epsilon &&
                                       UtilityMethods.AreFeetReasonablyOnBoxCollider(feetPosition, stepOffset, GetCurrentVelocity().y * UtilityMethods.GetSafeDeltaRealTime(), ((BoxCollider)hit.collider).bounds));

                    onGround = true;
                }
                else
                {
                    // see if terrain slope is walkable
                    float cosine = Vector3.Dot(hit.normal, Vector3.up);
                    // Walkable when the slope is under the controller's slope limit: with 45
                    // degrees the threshold is 0.707, so a 30-degree surface (0.866) is ground and
                    // a 50-degree one (0.643) is not.
                    float slopeThreshold = Mathf.Cos(m_charController.slopeLimit * Mathf.Deg2Rad);
                    onGround = (cosine > slopeThreshold);
                }

                if (false == onGround)
                {
                    // Too steep: slide only when the controller actually moved along it.
                    m_slideDownAnIncline = hit.moveLength > 0f;
                }
                else if (isBeingAttached)
                {
                    AttachToPlatform(asBoxCollider);
                }
            }
            else
            {
                // see if terrain slope is walkable
                float cosine = Vector3.Dot(hit.normal, Vector3.up);
                float slopeThreshold = Mathf.Cos(m_charController.slopeLimit * Mathf.Deg2Rad);
                onGround = (cosine > slopeThreshold);
                // Only steep terrain leads on to the step test; on a platform, steep terrain does
                // not start a slide.
                canPlayerStandHere = !onGround; // if detaching from anything onGround means not moving up a slope, i.e. terrain

                if (false == onGround && null == m_platform)
                {
                    m_slideDownAnIncline = hit.moveLength > 0f;
                }
            }
        }
        else
        {
            canPlayerStandHere = true; // do steering test if no ground confirmed (slope too big too)
        }

        // Step test: only when not parented, trying to move, moving into the surface and in the
        // OnGround jump state; a clear ray at step height, up to three radii along the intention,
        // means the obstacle is low enough to step over.
        if (canPlayerStandHere && null == transform.parent && m_velocityIntentionInWorldSpace.sqrMagnitude > 0f && Vector3.Dot(hit.normal, m_velocityIntentionInWorldSpace) < 0f && IsOnGround())
        {
            feetPosition.y += stepOffset;
            RaycastHit hitUnused;
            m_pushingAgainstStep = !Physics.Raycast(feetPosition, m_velocityIntentionInWorldSpace, out hitUnused, m_stepTestDistance, (int)WorldManager.s_terrainLayerMask);
        }
    }

    public override bool IsPlayer()
    {
        return true;
    }

    /// <summary>
    /// Based on the jump state, not on the controller's contact, so it stays true during the
    /// ungrounding grace time.
    /// </summary>
    public override bool IsOnGround()
    {
        return (JumpState.OnGround == m_jumpState);
    }

    /// <summary>
    /// Each Request method only queues a state change on the body FSM; the state switches when the
    /// FSM is ticked.
    /// </summary>
    public void RequestFill(FillDrainInterface fillDrainTarget)
    {
        m_playerBodyFSM.RequestStateChange(new PlayerBodyStateFilling.Request(fillDrainTarget));
    }

    public void RequestDrain(BodyState callingState)
    {
        m_playerBodyFSM.RequestStateChange(new PlayerBodyStateDraining.Request());
    }
    public void RequestCharge(BodyState callingState)
    {
        m_playerBodyFSM.RequestStateChange(new PlayerBodyStateCharging.Request());
    }

    public void RequestFrob(BodyState callingState, PlayerInputStateFrob.Intention intention)
    {
        m_playerBodyFSM.RequestStateChange(new PlayerBodyStateFrobbing.Request(intention));
    }

    public void RequestThrow(BodyState callingState)
    {
        m_playerBodyFSM.RequestStateChange(new PlayerBodyStateThrowing.Request());
    }

    public void RequestMindspace(BodyState callingState)
    {
        m_playerBodyFSM.RequestStateChange(new PlayerBodyStateMindspace.Request());
    }

    public void RequestPlaceTrap(BodyState callingState)
    {
        m_playerBodyFSM.RequestStateChange(new PlayerBodyStatePlacingTrap.Request());
    }

    public void RequestRemoveTrap(BodyState callingState)
    {
        m_playerBodyFSM.RequestStateChange(new PlayerBodyStateRemovingTrap.Request());
    }

    public void RequestPlaceAllyWaypoint(BodyState callingState)
    {
        m_playerBodyFSM.RequestStateChange(new PlayerBodyStatePlacingAllyWaypoint.Request());
    }

    public void RequestRemoveAllyWaypoint(BodyState callingState)
    {
        m_playerBodyFSM.RequestStateChange(new PlayerBodyStateRemovingAllyWaypoint.Request());
    }

    /// <summary>
    /// Sets m_tryingToJump for the next DoBodyJump when a jump is allowed; ignored during a mind
    /// swap, and in the air only a rising jump can be extended.
    /// </summary>
    public void RequestJump()
    {
        if (null != m_mindSwapPerpetrator)
        {
            return;
        }

        switch (m_jumpState)
        {
            case JumpState.OnGround:
                {
                    // A takeoff needs both the debounced flag and the controller's own grounded
                    // contact.
                    if (m_groundedLastFrame)
                    {
                        if (m_charController.isGrounded == false)
                        {
                            return;
                        }

                        float verticalSpeed = GetCurrentVelocity().y;




                        // this is kind of a hack, tries to discern whether the player is just normally sloping down a ramp, or going over a bump.
                        if(m_slideDownAnIncline == true)
                        {
                            // While sliding, a takeoff is refused when already moving down faster
                            // than 0.1 or falling faster than the base fall speed.
                            if(verticalSpeed < -0.1f || m_fallingVelocity < BodyComponentPlayer.kFallingSpeed)
                            {
                                return;
                            }
                        }


                        // On a pony the jump is always allowed; on other platforms it is refused
                        // when moving up faster than 7 or after a head bump.
                        if (m_platform)
                        {
                            if(m_currentPonyBody)
                            {
                                m_tryingToJump = true;
                            }
                            else if(verticalSpeed > 7f || m_headBumpPush.sqrMagnitude > 0f)
                            {
                                // does not seem to be a stable platform, no jump please
                                m_tryingToJump = false;
                            }
                            else
                            {
                                // Clearance is checked above the top of the collider by vertical
                                // speed plus the maximum jump height; standing still with the
                                // default range that is 2 units above the head.
                                Vector3 jumpCheckPosition = UtilityMethods.GetHeadTopPosition(collider.bounds);
                                float maxJumpHeight = verticalSpeed + m_jumpHeightBeforeApex.m_max;
                                jumpCheckPosition.y += maxJumpHeight;
                                RaycastHit hitInfo;
                                if (UtilityMethods.HasClearLineFromSelf(this, jumpCheckPosition, out hitInfo, false, null, WorldManager.s_terrainLayerMask))
                                {
                                    m_tryingToJump = true;
                                }
                            }
                        }
                        else
                        {
                            m_tryingToJump = true;
                        }
                    }
                }
                break;

            case JumpState.Rising:
                {
                    // Called each frame while rising, this keeps the jump going to the maximum
                    // height.
                    m_tryingToJump = true;
                }
                break;
        }
    }

    public override bool IsPlanted()
    {

        return false;

    }

    public override bool IsGhosted()
    {
        return ShouldBeGhosted();
    }

    public override bool ShouldBeGhosted()
    {
        return m_playerObjectScript.isGhosted;
    }

    /// <summary>
    /// Idle only when the idle state is current and no state change request is waiting.
    /// </summary>
    public override bool IsIdle()
    {
        return m_playerBodyFSM.IsCurrentStateWithNoPendingRequests(m_playerBodyStateIdle);
    }

    public override void BecomeGhosted(BodyComponentNPC perpetrator, bool instantly)
    {
    }


    public override bool CanBeInspected(Vector3 inspectorPosition)
    {
        return false;
    }

    protected override string DoBodyDebugInfo()
    {
        string overallDebugInfo = "\tCarried Object: " + ((m_npcBeingCarried) ? m_npcBeingCarried.name : "None") + "\n";

        overallDebugInfo += "\tInput Mode: " + m_inputScript.m_PlayerInputType.ToString() + "\n";

        overallDebugInfo += "\tGhostWalkDistance: " + m_distanceTraveledAsGhostInOverworld.ToString() + "\n";

        if (CanFly())
        {
            overallDebugInfo += "\tFlyingSpeed: " + m_currentFlyingSpeed.ToString("0.0") + "\n";
        }
        else
        {
            overallDebugInfo += "\tSpeed: " + GetCurrentVelocity().magnitude.ToString("0.0") + "\n";
            overallDebugInfo += "\tJumpState: " + m_jumpState.ToString();
            switch(m_jumpState)
            {
                case JumpState.OnGround:
                    {
                        float deltaDot = Vector3.Dot(m_lastGroundNormal, Vector3.up);
                        // Acos is undefined above 1, so rounding that pushes the dot past 1 reads
                        // as a flat 0 degrees.
                        float angle = (deltaDot > 1f) ? 0f : Mathf.Acos(deltaDot);
                        float degrees = Mathf.Rad2Deg * angle;
                        if (null == m_platform)
                        {
                            if(m_slideDownAnIncline == true)
                            {
                                overallDebugInfo += " Sliding down Terrain " + degrees.ToString("0.0") + " degree slope";
                            }
                            else
                            {
                                overallDebugInfo += " Standing on Terrain " + degrees.ToString("0.0") + " degree slope";
                            }
                        }
                        else
                        {
                            if (m_currentPonyBody)
                            {
                                overallDebugInfo += " Riding " + m_currentPonyBody.name + " (" + m_ponyRidingState.ToString() + ")";
                            }
                            else
                            {
                                overallDebugInfo += " Attached to " + m_platform.name + " " + degrees.ToString("0.0") + " degree slope";
                            }
                        }
                    }
                    break;

                case JumpState.Rising:
                case JumpState.Apex:
                case JumpState.Falling:
                    {
                        float jumpHeight = transform.position.y - m_startingJumpY;
                        overallDebugInfo += " (JumpHeight: " + jumpHeight.ToString("0.0") + ")";
                    }
                    break;
            }

            overallDebugInfo += "\n";

            if (DebugConsoleScript.s_debugSteering)
            {
                if (m_pushingAgainstStep)
                {
                    overallDebugInfo += "\tPushingAgainstStep\n";
                }
                else
                {
                    overallDebugInfo += "\tIsGrounded: " + m_charController.isGrounded;
                    overallDebugInfo += " | TouchedGroundDuringMovement: " + m_touchedGroundDuringMovement;
                    overallDebugInfo += " | HeadBumpPush: " + m_headBumpPush.ToString();
                    overallDebugInfo += " | FallingVelocity: " + m_fallingVelocity.ToString("0.0") + "\n";
                }
                overallDebugInfo += "VelocityIntention: " + m_velocityIntentionInWorldSpace.ToString() + "\n";
                if(m_judderCountermeasureDirection.sqrMagnitude > 0f)
                {
                    UtilityMethods.DrawInfoWithArrow(m_judderCountermeasureLocation, m_judderCountermeasureDirection, "JudderCountermeasure");
                    overallDebugInfo += "Judder Countermeasure On\n";
                }
                else
                {
                    overallDebugInfo += "Judder Countermeasure Off\n";
                }
            }
        }

        // Drawn every call, whatever the movement mode.
        UtilityMethods.DrawTextInWorld(m_playerCamera, m_lastConfirmedGroundPosition, "LastConfirmedGroundPosition", Color.cyan);

        overallDebugInfo += m_playerBodyFSM.DoBodyFSMDebugInfo();
        overallDebugInfo += m_playerBrain.GetBrainDebugInfo();

        return overallDebugInfo;
    }

    /// <summary>
    /// Returns the dying state's blur while dying; otherwise the remaining repulsor fraction, for
    /// example 0.25 s left of 0.5 gives 0.5, and 0 once the timer is at or below 0.01.
    /// </summary>
    public float GetBlurScale()
    {
        float value = 0f;
        if(m_playerBodyStateDying == m_playerBodyFSM.GetCurrentBodyState())
        {
            value = m_playerBodyStateDying.GetBlurIntensity();
        }
        else if(m_blurFromImpulseTimer > 0.01f)
        {
            value = m_blurFromImpulseTimer / m_blurFromImpulseDuration;
        }

        return value;
    }

    /// <summary>
    /// Applies a hit: picks effects and sounds by damage type, records mind swap and repulsor
    /// state, pushes the body, alerts NPCs, reduces health and requests dying at zero.
    /// </summary>
    protected override void TakeDamageDerived(int damageAmount, BodyComponentNPC perpetrator, DamageType damageType, Vector3 impulse, float impulseDuration, bool shielded)
    {
        if(IsSkyBastard())
        {
            return; // the player takes no damage in sky bastard mode
        }

        // Cutscenes only block damage that has a perpetrator; damage without one still applies.
        if(perpetrator != null)
        {
            if (m_InCutscene == true || m_InPartialCutscene == true)
            {
                return; // during cutscenes the player is immortal
            }
        }

        GlobalManagers instance = GlobalManagers.GetInstance();

        GameObject FXPrefab = null;
        switch (damageType)
        {
            case DamageType.Melee:
                {

                    if (shielded)
                    {
                        FXPrefab = m_hitFXMeleeShielded;
                    }
                    else
                    {
                        FXPrefab = m_damageFXMeleePrefab;


                        SECTR_AudioSystem.Play(m_playerDamageCue, transform, Vector3.zero, false);
                    }
                }
                break;
            case DamageType.Fire:
                {
                    FXPrefab = (shielded) ? m_hitFXFireShielded : m_damageFXFirePrefab;

                    SECTR_AudioSystem.Play(m_playerDamageFromFireCue, transform, Vector3.zero, false);
                }
                break;

            case DamageType.Vacuum:
                {
                    // Vacuum uses the shielded fire effect or the unshielded melee effect, and
                    // starts its sound only when none is playing.
                    FXPrefab = (shielded) ? m_hitFXFireShielded : m_damageFXMeleePrefab;

                    if(!m_playerDamageFromVacuumInstance.Active)
                    {
                        m_playerDamageFromVacuumInstance = SECTR_AudioSystem.Play(m_playerDamageFromVacuumCue, transform, Vector3.zero, false);
                    }
                }
                break;

            case DamageType.Repulsor:
                {
                    // Repulsor hits set up the blur read by GetBlurScale and play no effect.
                    m_blurFromImpulseTimer = impulseDuration;
                    m_blurFromImpulseDuration = impulseDuration;
                }
                break;

            case DamageType.Spore:
                {
                    // Spore hits always deal exactly 1.
                    damageAmount = 1;
                    FXPrefab = m_damageFXFirePrefab;
                }
                break;

            case DamageType.MindSwapControl:
                {
                    // MindSwapControl and MindSwapFinish still go through the health code below
                    // with their damage amount.
                    m_mindSwapPerpetrator = perpetrator; // for now, we can just remember who it was
                }
                break;

            case DamageType.MindSwapFinish:
                {
                    m_mindSwapPerpetrator = null;
                }
                break;
        }

        bool hasPerpetrator = ((null != perpetrator));

        if (hasPerpetrator)
        {
            // A noticeable impulse becomes a velocity motor and clears the judder push so the two
            // do not fight.
            if (impulse.sqrMagnitude > 0.01f)
            {
                ApplyVelocityMotor(perpetrator.gameObject, impulse, impulseDuration);
                m_judderCountermeasureDirection = Vector3.zero; // If you have taken damage recently, cancel out your directional judder counter-force.
            }
            instance.m_NPCManager.BroadcastBrainStimToAllNPCs(null, new BrainStimEnemyConfirmed(perpetrator, this, true), GetHeadPosition(), BrainStimEnemyConfirmed.s_broadcastDistance, false);
        }

        // God mode blocks every damage type except vacuum.
        if (false == DebugConsoleScript.s_GodPlayerMode || DamageType.Vacuum == damageType)
        {
            // Clamped to the remaining health: with 3 health and 5 damage, 3 is applied, health
            // reaches 0 and dying is requested.
            damageAmount = Mathf.Min(GetCurrentHealth(), damageAmount);
            OnTakeDamage(damageAmount);

            if (0 == GetCurrentHealth())
            {
                m_playerBodyFSM.RequestStateChange(new PlayerBodyStateDying.Request(perpetrator, damageType));

                // Stops any playing vacuum sound on death.
                if(m_playerDamageFromVacuumInstance)
                {
                    m_playerDamageFromVacuumInstance.Stop(false);
                }
            }
        }

        if (null != FXPrefab)
        {
            FXManager.PlayEffect(gameObject, FXPrefab);
        }
    }

    /// <summary>
    /// Lowers health and sends the same amount to the life well; when the damage exceeds health,
    /// only the remaining health is sent and health becomes 0.
    /// </summary>
    private void OnTakeDamage(int damageAmt)
    {
        if (m_HealthCurrent >= damageAmt)
        {
            m_HealthCurrent -= damageAmt;

            GlobalManagers.GetInstance().m_LifePoolManager.SendDamageToWell(damageAmt);
        }
        else if(m_HealthCurrent>0)
        {
            GlobalManagers.GetInstance().m_LifePoolManager.SendDamageToWell(m_HealthCurrent);

            m_HealthCurrent = 0;
        }

    }

    /// <summary>
    /// Adds without checking m_HealthMax.
    /// </summary>
    public void AddLife(int bloodAdded)
    {
        m_HealthCurrent += bloodAdded;
    }

    /// <summary>
    /// Only removes life when enough health remains; a larger amount leaves health unchanged, and
    /// life is rechecked either way.
    /// </summary>
    public void RemoveLife(int damageAmt)
    {
        if (m_HealthCurrent >= damageAmt)
        {
            m_HealthCurrent -= damageAmt;
        }
        m_playerObjectScript.CheckLife();
    }

    /// <summary>
    /// AI may target the player only when not in no-target debug mode or sky-bastard mode, not
    /// dying, enabled and alive and well last frame.
    /// </summary>
    protected override bool CanBeTargetedByAI()
    {
        if (DebugConsoleScript.s_playerIsANinja || IsSkyBastard())
        {
            return false;
        }


        if (m_playerBodyStateDying == m_playerBodyFSM.GetCurrentBodyState())
        {
            return false;
        }

        return (enabled && WasAliveAndWellLastFrame());
    }

    public override bool CanBeTargetedByPlayer()
    {
        return false;
    }

    protected override bool CanBeTeleportedByOtherDerived(BodyComponentNPC creatureWithTeleportOther)
    {
        // Creatures cannot teleport the player in sky-bastard mode, or while they are being
        // carried.
        return ((false == IsSkyBastard()) && (false == creatureWithTeleportOther.IsBeingCarried()));
    }

    public void IncreaseMaxHealth(int healthToAdd)
    {

        m_HealthMax += healthToAdd;

    }
    public int GetPreviewTrapCost()
    {
        int cost = 0;
        // The as cast gives null in any other state, so the cost is 0 unless a trap is being
        // placed.
        PlayerBodyStatePlacingTrap state = m_playerBodyFSM.GetCurrentBodyState() as PlayerBodyStatePlacingTrap;
        if(null != state)
        {
            cost = state.GetPotentialTrapCost();
        }
        return cost;
    }


    /// <summary>
    /// The player is not a life pool target: drain and fill start checks refuse and the transfers
    /// report zero.
    /// </summary>
    public override bool CanStartDrain(Vector3 DrainerPosition)
    {
        return false;
    }

    public override void StartLifeDrain()
    {
    }

    protected override int DoLifeDrainDerived()
    {
        return 0;
    }

    public override void StopLifeDrain()
    {
    }

    protected override bool CanStartFillDerived()
    {
        return false;
    }
    public override void StartLifeFill()
    {
    }

    protected override int DoLifeFillDerived()
    {
        return 0;
    }

    public override void StopLifeFill()
    {
    }

    /// <summary>
    /// Writes the scene-specific pose and platform state, health, maximum health and ghost distance
    /// under tags made from the instance ID.
    /// </summary>
    public void SaveSceneSpecificPlayerInformation(ES2Writer activeWriter, string savedInstanceID)
    {
        activeWriter.Write(transform, CreateSaveTag(savedInstanceID, "transform"));
        activeWriter.Write(m_playerCamera.transform.rotation, CreateSaveTag(savedInstanceID, "cameraRotation"));

        if (m_platform)
        {
            // The platform is stored by save ID plus the player's offset from it, since the parent
            // link itself is not saved.
            m_savedPlatformID = GlobalManagers.GetInstance().m_SaveLoadManager.GetIDFromGameObject(m_platform.gameObject);
            m_savedPlatformOffset = transform.position - m_platform.transform.position;
            float velocity = GetCurrentVelocity().y;
            // When rising, the offset is raised by 0.08 times the upward speed: rising at 5 units
            // per second adds 0.4 units.
            if (velocity > 0f)
            {
                m_savedPlatformOffset.y += 0.08f * velocity;
            }

            activeWriter.Write(m_savedPlatformID, CreateSaveTag(savedInstanceID, "m_savedPlatformID"));
            activeWriter.Write(m_savedPlatformOffset, CreateSaveTag(savedInstanceID, "m_savedPlatformOffset"));
        }

        activeWriter.Write(m_HealthCurrent, CreateSaveTag(savedInstanceID, "m_HealthCurrent"));
        activeWriter.Write(m_HealthMax, CreateSaveTag(savedInstanceID, "m_HealthMax"));
        activeWriter.Write(m_distanceTraveledAsGhostInOverworld, CreateSaveTag(savedInstanceID, "m_distanceTraveledAsGhostInOverworld"));
    }



    public override bool ShouldSaveLoadTheTransform()
    {
        return true;
    }

    /// <summary>
    /// Writes the equipped spray, inventory and brain; LoadBodyDerived reads them in the same
    /// order.
    /// </summary>
    protected override void SaveBodyDerived(ES2Writer activeWriter, string savedInstanceID)
    {
        activeWriter.Write((int)MindSpaceUIManager.m_playerFunc.m_EquippedSpray, CreateSaveTag(savedInstanceID, "m_EquippedSpray"));
        
        WorldManager.s_playerInventory.SaveInventory(activeWriter, savedInstanceID);
        GetPlayerBrain().SaveBrain(activeWriter, savedInstanceID);
    }

    protected override void PreLoadBodyDerived()
    {
        WorldManager.s_playerInventory.PreLoadInventory();
        GetPlayerBrain().PreLoadBrain();
    }

    public void LoadSceneSpecificPlayerInformation(ES2Reader activeReader, string savedInstanceID)
    {
        string transformTag = CreateSaveTag(savedInstanceID, "transform");
        // With a saved transform, the scale is kept and the camera rotation restored; otherwise
        // the shared PlayerTransform tag is read.
        bool tagExists = activeReader.TagExists(transformTag);

        if (tagExists) //door traversal load player, otherwise, use editor position
        {
            Vector3 scale = transform.localScale;
            activeReader.Read(transformTag, transform);
            transform.localScale = scale;

            m_playerCamera.transform.rotation = activeReader.Read<Quaternion>(CreateSaveTag(savedInstanceID, "cameraRotation"));
        }
        else
        {
            activeReader.Read("PlayerTransform", transform);
        }

        m_savedPlatformID = string.Empty;
        m_savedPlatformOffset = Vector3.zero;

        // The offset is read only when a platform ID was saved; OnPostLoad uses both after the
        // scene is restored.
        if (UtilityMethods.SafeRead(ref m_savedPlatformID, activeReader, CreateSaveTag(savedInstanceID, "m_savedPlatformID")))
        {
            m_savedPlatformOffset = activeReader.Read<Vector3>(CreateSaveTag(savedInstanceID, "m_savedPlatformOffset"));
        }

        UtilityMethods.SafeRead(ref m_HealthCurrent, activeReader, CreateSaveTag(savedInstanceID, "m_HealthCurrent"));
        UtilityMethods.SafeRead(ref m_HealthMax, activeReader, CreateSaveTag(savedInstanceID, "m_HealthMax"));

        if(!UtilityMethods.SafeRead(ref m_distanceTraveledAsGhostInOverworld, activeReader, CreateSaveTag(savedInstanceID, "m_distanceTraveledAsGhostInOverworld")))
        {
            m_distanceTraveledAsGhostInOverworld = kGhostWalkAchievementCheckpointPeriod; //THIS MAKES SURE THAT YOU ARE INSTANTLY INITIALIZED IF MEMORY CARD MISSING VALUE, OR REALLY YOUR 0
        }
    }

    protected override void LoadBodyDerived(ES2Reader activeReader, string savedInstanceID)
    {
        MindSpaceUIManager.m_playerFunc.m_EquippedSpray = (SpraySelection)activeReader.Read<int>(CreateSaveTag(savedInstanceID, "m_EquippedSpray"));

        WorldManager.s_playerInventory.LoadInventory(activeReader, savedInstanceID);
        GetPlayerBrain().LoadBrain(activeReader, savedInstanceID);
    }

    protected override void PostLoadBodyDerived()
    {
        WorldManager.s_playerInventory.PostLoadInventory();
        GetPlayerBrain().PostLoadBrain();
    }

    /// <summary>
    /// Spraying traps needs the spray ability, the trap spray equipped, a running world, no
    /// cutscene and normal input mode.
    /// </summary>
    public bool CanSpray()
    {
        return (WorldManager.s_playerInventory.m_playerCanSpray &&
                   WorldManager.s_PlayerFunctionsScript.m_EquippedSpray == SpraySelection.Trap &&
                   WorldManager.s_isWorldSimulationPaused == false &&
                   m_InCutscene == false && m_InPartialCutscene == false &&
                   IsSkyBastard() == false);
    }

    public bool CanPlaceWaypoint()
    {
        return (WorldManager.s_playerInventory.m_playerHasWaypointTool &&
                    WorldManager.s_PlayerFunctionsScript.m_EquippedSpray == SpraySelection.AllyWaypoint &&
                    m_InCutscene == false && m_InPartialCutscene == false &&
                    WorldManager.s_isWorldSimulationPaused == false &&
                    IsSkyBastard() == false);
    }

    public bool CanSeeGhosts()
    {
        // Being ghosted also counts as seeing ghosts.
        return (WorldManager.s_playerInventory.m_playerCanSeeGhosts || m_playerObjectScript.isGhosted);
    }

    /// <summary>
    /// Chooses an old-pro comment for the death cause, but only once the player can spray: vacuum
    /// deaths start an 8-second countdown counted in Update, and creature kills play a comment at
    /// once.
    /// </summary>
    public override void OnDeath(BodyComponentNPC perpetratorBody, DamageType causeOfDeath)
    {
        if(WorldManager.s_playerInventory.m_playerCanSpray == false)
        {
            return;
        }


        if(DamageType.Vacuum == causeOfDeath)
        {
            
            m_countdownToCommentFromDeathByCoda = 8.0f;
        }
        else if(null != perpetratorBody)
        {
            // Only creatures with BehaviorComCreature capabilities trigger a comment; the
            // creature's flag picks the intro-howler line or the generic one.
            BehaviorComCreature creature = perpetratorBody.GetBehaviorCapabilities(false) as BehaviorComCreature;
            if(null != creature)
            {
                GlobalManagers g = GlobalManagers.GetInstance();
                TutorialManager tm = g.m_TutorialManager;
                TMCNarrativeThreadManager tmtm = g.m_narrativeThreadManager;
                if (creature.m_provideLiveCommentaryFromOldPro)
                {
                    tmtm.PlayNarrativeAction(tm.m_oldProCommentsInTheWorld, tm.m_oldProVODeathByIntroHowler, gameObject, null, null);
                }
                else
                {
                    tmtm.PlayNarrativeAction(tm.m_oldProCommentsInTheWorld, tm.m_oldProVODeathByCreature, gameObject, null, null);
                }
            }
        }
    }

    public override void OnBeginInspectionDerived(bool bBehaviorComesFromRemoteTarget)
    {
    }

    public override void OnEndInspectionDerived(bool bBehaviorComesFromRemoteTarget)
    {
    }

    protected override bool CanBeFrobbedDerived(BodyComponent frobber)
    {
        return false;
    }

    protected override bool CanBeAffectedByTractorBeam()
    {
        // Tractor beams only affect the player while he cannot fly.
        return (CanFly() == false);
    }

    /// <summary>
    /// OnGround goes to Rising on a requested jump or to Falling once the ground buffer expires;
    /// Rising goes to Apex at the height limit; Apex goes to Falling when motors end; Falling goes
    /// to OnGround on contact. Head bumps, flying and mind space force Falling.
    /// </summary>
    private enum JumpState
    {
        OnGround = 0,
        Rising = 1,
        Apex = 2,
        Falling = 3
    }

    /// <summary>
    /// NotRidingAMagneticPony goes to WaitingToMagnetize when a pony is under the player, then to
    /// RidingThePony on the next step; losing the pony returns to NotRidingAMagneticPony.
    /// </summary>
    private enum PonyRidingState
    {
        NotRidingAMagneticPony = 0,
        WaitingToMagnetize = 1,
        RidingThePony = 2
    }

    /// <summary>
    /// Plays a footstep cue chosen from the PhysicMaterial under the feet, falling back to rock;
    /// nothing plays unless alive and well and in the OnGround state.
    /// </summary>
    private void PlayFootstepSound()
    {
        if(!WasAliveAndWellLastFrame() || !IsOnGround())
        {
            return;
        }

        const float kDistanceToCheck = 2.0f;
        Vector3 footstepLocation = GetBodyFeetPosition();
        footstepLocation.y += 1f;
        RaycastHit hitInfo;
        // Casts down 2 units from 1 unit above the feet, against terrain only.
        bool hasGround = Physics.Raycast(footstepLocation, Vector3.down, out hitInfo, kDistanceToCheck, (int)WorldManager.s_terrainLayerMask);
        if (!hasGround)
        {
            return;
        }

        PhysicMaterial material = hitInfo.collider.material;
        SECTR_AudioCue relatedCue = null;
        if (null != material)
        {
            string matName = material.name;
            // Reading Collider.material gives an instance whose name ends in " (Instance)", 11
            // characters; the suffix is cut only when more than 3 characters remain, so "Grass
            // (Instance)" becomes "Grass".
            const int instantiatedMaterialSuffixLength = 11;
            int trim = matName.Length - instantiatedMaterialSuffixLength;
            if (trim > 3)
            {
                matName = matName.Substring(0, trim);
            }
            if (false == m_footStepAudioMapping.TryGetValue(matName, out relatedCue))
            {
                UtilityMethods.LogWarning("Unknown PhysicMaterial '" + material.name + "' detected for player footsteps", hitInfo.collider.gameObject);
                relatedCue = null;
            }
        }

        // Unknown materials, missing materials and missing cues all play the rock cue.
        if (null == relatedCue)
        {
            relatedCue = m_footstepCueRock;
        }

        SECTR_AudioSystem.Play(relatedCue, transform, Vector3.zero, false);
    }
}
