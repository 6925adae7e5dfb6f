/*
 * Abstract base for every body in the world, whether player, creature or prop. It joins Unity's
 * lifecycle callbacks to an update loop that something outside calls, and to abstract hooks that
 * subclasses fill in. Awake caches components and builds per-slot material copies for the
 * highlight, fill/drain and teleport shaders; Start finishes setup, and only after it do
 * UpdateBody, FixedUpdateBody and LateUpdateBody pass on to the derived hooks. FixedUpdateBody
 * works out velocity from position change and refreshes the cached collider bounds that the sight,
 * head and feet queries read. Shared state also covers an ally-fed shield, velocity motors, life
 * transfer between the player, the body and a collective reserve, and tagged save/load that mutes
 * PlayMaker events while loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

/// <summary>
/// Concrete public entry points such as TakeDamage, CanBeFrobbed, DoLifeFill and SaveComponent do
/// the shared bookkeeping and then call a matching abstract ...Derived hook, so subclasses add
/// behaviour without repeating the base rules.
/// </summary>
public abstract class BodyComponent : MonoBehaviour, IDebuggable, TMCComponentInterface, SaveLoadComponentInterface, FrobbableInterface, FillDrainInterface
{
    /// <summary>
    /// Read and written through the virtual GetCurrentHealth/SetCurrentHealth, so Heal, fill and
    /// drain respect subclass overrides; saved and loaded directly by field.
    /// </summary>
    [SerializeField]
    protected int m_HealthCurrent = 25;

    /// <summary>
    /// Upper bound used by Heal and by the fill checks, where the life needed is this minus current
    /// health.
    /// </summary>
    public int m_HealthMax = 25;
    /// <summary>
    /// When left empty, GetDisplayName falls back to the group's localized name; saved and restored
    /// with the body.
    /// </summary>
    [NonSerialized]
    public string m_Description = string.Empty;
    /// <summary>
    /// Shield capacity grows linearly with the number of distinct allies: three allies give a
    /// maximum of 60.
    /// </summary>
    private const float kShieldCapacityPerAlly = 20.0f;
    /// <summary>
    /// Restarted after a hit lands on the shield; while above zero CanBenefitFromShield refuses, so
    /// regeneration pauses. Start sets it to -1 so no delay applies at first.
    /// </summary>
    [NonSerialized]
    private float m_ShieldRegenDelayCountdown;
    /// <summary>
    /// Set when the shield is refilled; while above zero the shield holds steady, and once it runs
    /// out UpdateShield leaks the shield at the configured rate.
    /// </summary>
    [NonSerialized]
    private float m_ShieldLeakDelayCountdown;
    /// <summary>
    /// Recomputed only when allies are added or removed. Removing an ally does not clamp
    /// m_ShieldCurrent, so current can sit above max until it leaks or is hit.
    /// </summary>
    [NonSerialized]
    private float m_ShieldMax;
    /// <summary>
    /// Absorbs whole hits in TakeDamage, leaks over time in UpdateShield and is topped up by
    /// RegenerateShield; it never goes below zero.
    /// </summary>
    [NonSerialized]
    private float m_ShieldCurrent;
    /// <summary>
    /// Holds each ally at most once; Start clears it, so allies registered before Start do not
    /// count.
    /// </summary>
    [NonSerialized]
    private List<BodyComponentNPC> m_shieldingAllies = new List<BodyComponentNPC>();
    // public
    public Transform m_BodyCenter;
    /// <summary>
    /// The inspector value is replaced in DoAwaken by the first SkinnedMeshRenderer in children, or
    /// else a MeshRenderer on this object, and may end up null.
    /// </summary>
    public Renderer m_meshRenderer;
    /// <summary>
    /// Both this flag and CanBeFrobbedDerived must allow a frob; saved and loaded.
    /// </summary>
    public bool m_Frobbable;
    public float m_minVisibilityDistance;
    /// <summary>
    /// Set by ShowNameStolenEffect and persisted through save/load.
    /// </summary>
    public bool m_nameTaken;
    /// <summary>
    /// Prefab restarted on each successful RegenerateShield and stopped by UpdateShield once the
    /// shield reaches zero.
    /// </summary>
    public GameObject m_ShieldedFX;
    /// <summary>
    /// Returned unchanged by GetFrobDistanceOverride; the default is -1.
    /// </summary>
    [SerializeField]
    private float m_frobDistanceOverride = -1.0f;
    public float m_DrainableDistance = 50.0f;
    /// <summary>
    /// When false, ShowHighlightEffect does nothing.
    /// </summary>
    public bool m_VisibleHighlight = true;
    /// <summary>
    /// When false, DoAwaken leaves OriginalMaterials empty, so no highlight, fill/drain or teleport
    /// copies are built and ResetMeshMaterials never writes the renderer.
    /// </summary>
    public bool m_allowTouchMaterials = true;
    [NonSerialized]
    protected Material[] OriginalMaterials = new Material[0];
    public GameObject m_FillingFX;
    public GameObject m_DrainingFX;
    /// <summary>
    /// This and the next two prefabs are loaded from Resources in DoAwaken when left unset.
    /// </summary>
    public GameObject m_teleportWarmUpFX;
    public GameObject m_teleportFX;
    public GameObject m_teleportCoolDownFX;
    /// <summary>
    /// Always overwritten from Resources in DoAwaken, then bound as _FillMask on the teleport
    /// materials.
    /// </summary>
    public Texture2D m_teleportMask;
    /// <summary>
    /// The one teleport-stage effect playing now; each stage stops it before starting the next, so
    /// the stages never overlap.
    /// </summary>
    private GameObject m_curTeleportFX;
    // public until it is serialized, then needs to become protected again
    [HideInInspector]
    public GameObject m_VisibleBlood;
    /// <summary>
    /// Ensured on the object in DoAwaken; Start and the highlight code read its
    /// CollapseScript.ObjectCenterWorld as the body's center.
    /// </summary>
    [HideInInspector]
    public BreakApart m_BreakApartComponent;
    //protected
    [NonSerialized]
    protected GameObject m_HighlightObject;
    /// <summary>
    /// Guards ShowHighlightEffect and KillHighlightEffect so each acts once per toggle, and keeps
    /// the selection-material coroutine running while true.
    /// </summary>
    [NonSerialized]
    protected bool bCurrentlyHighlighted;
    public const float kInspectDistance = 8.0f;
    /// <summary>
    /// One material per original slot, built on the Custom/SketchSelected shader and index-aligned
    /// with OriginalMaterials, because ShowHighlightEffect copies slot i into slot i.
    /// </summary>
    [NonSerialized]
    protected Material[] SelectedMaterials;
    /// <summary>
    /// Allocated in DoAwaken on the fill/drain shader, one per original slot; this class only
    /// creates them.
    /// </summary>
    [HideInInspector]
    public Material[] FillDrainMaterials;
    /// <summary>
    /// Built on the teleport shader in DoAwaken and swapped onto the renderer by PlayTeleportFX.
    /// </summary>
    public Material[] TeleportMaterials;
    /// <summary>
    /// Cleared for good in DoAwaken if any original material lacks a SelectionEffect tag of exactly
    /// "true".
    /// </summary>
    private bool m_canDoHighlight = true;
    /// <summary>
    /// The shader of each original slot, kept so KillHighlightEffect can rebuild originals after
    /// the highlight copies were shown.
    /// </summary>
    [NonSerialized]
    protected Shader[] OriginalShaders;
    /// <summary>
    /// Opaque keys for each source holding this body in a beam. The body counts as beamed while any
    /// remain and the derived class allows beams.
    /// </summary>
    [NonSerialized]
    protected List<object> m_tractorBeamInfluences = new List<object>();
    /// <summary>
    /// At most one instance lives at a time: ShowNameStolenEffect destroys the previous one, and
    /// the fade-out destroys it at the end.
    /// </summary>
    [NonSerialized]
    protected GameObject m_StolenEffectInstance;
    /// <summary>
    /// Stopped and nulled by UpdateShield on the first update where the shield is empty.
    /// </summary>
    [NonSerialized]
    protected GameObject m_playingShieldFX;
    /// <summary>
    /// While either flag is set, ShowHighlightEffect and ResetMeshMaterials leave the renderer's
    /// materials alone, and the selection coroutine ends on filling.
    /// </summary>
    [NonSerialized] [HideInInspector]
    public bool m_currentlyFilling;  // This is set from the behavior BodyFill(DrainSomething). 
    [NonSerialized] [HideInInspector]
    public bool m_currentlyDraining; // The state machine freely starts updating the body even
    // while it does, and it currently doesn't have highlight turned off, so we
    // have to use this to guard the checks against turning highlight back on (which would
    // erase any calculated fill materials).
    [NonSerialized] [HideInInspector]
    public Texture2D m_FillMask;
    [NonSerialized]
    protected float m_filledPercent;

    /// <summary>
    /// Cached in DoAwaken; TriggerPlaymakerBodyEvent scans their active states for body-event
    /// listeners.
    /// </summary>
    [NonSerialized]
    private PlayMakerFSM[] m_playMakerFSMs;
    /// <summary>
    /// When true, KillHighlightEffect leaves the renderer's materials as they are; nothing in this
    /// class sets it.
    /// </summary>
    [NonSerialized]
    protected bool m_isBeingCarriedByPlayer;
    /// <summary>
    /// Baseline for the velocity sample in FixedUpdateBody and the last-resort collider center. It
    /// is reset on awake, start, enable, teleport and post-load, so jumps are never read as motion.
    /// </summary>
    [NonSerialized]
    private Vector3 m_positionLastFrame;
    /// <summary>
    /// Displacement per scaled second from the last FixedUpdateBody; zero while paused or on very
    /// short steps.
    /// </summary>
    [NonSerialized]
    private Vector3 m_currentVelocity;

    /// <summary>
    /// Set at the end of Start; all three update entry points return early until then.
    /// </summary>
    [NonSerialized]
    private bool m_bHasStarted;
    /// <summary>
    /// The first UpdateBody after Start only runs FirstUpdate; visibility, shield and the derived
    /// update begin on the next call.
    /// </summary>
    [NonSerialized]
    private bool m_bHasHadFirstUpdate;
    /// <summary>
    /// Null for bodies without a CharacterController; the sight, head, feet, radius and height
    /// queries all branch on it.
    /// </summary>
    [NonSerialized]
    protected CharacterController m_charController;
    /// <summary>
    /// Last non-null perpetrator passed to TakeDamage; here it only feeds the debug text.
    /// </summary>
    [NonSerialized]
    private BodyComponentNPC m_lastKnownAttacker;
    //
    // CHARACTER MOTION STATE
    //
    [NonSerialized]
    private Dictionary<GameObject, VelocityMotorTracker> m_trackedVelocityMotors = new Dictionary<GameObject, VelocityMotorTracker>();

    /// <summary>
    /// Enumerator stored as a field and reassigned at the start of each pass in
    /// ExtractFromVelocityMotors.
    /// </summary>
    [NonSerialized]
    private Dictionary<GameObject, VelocityMotorTracker>.Enumerator m_trackedVelocityMotorsIterator;
    /// <summary>
    /// Written by SetImpulseVelocity and zeroed by ClearVelocityMotorsAndImpulses; IsBeingImpulsed
    /// treats speeds under 0.1 as none.
    /// </summary>
    [NonSerialized]
    protected Vector3 m_impulseVelocity = Vector3.zero;
    /// <summary>
    /// True from PreLoadComponent until PostLoadComponent; while set, TriggerPlaymakerBodyEvent
    /// fires nothing and returns false.
    /// </summary>
    [NonSerialized]
    private bool m_loadingFromASaveFile;
    /// <summary>
    /// Snapshot of IsAliveAndWell, taken in Start and in each unpaused UpdateBody after the first.
    /// </summary>
    [NonSerialized]
    private bool m_wasAliveAndWellLastFrame;
    /// <summary>
    /// Snapshot of CanBeTargetedByAI from the last unpaused UpdateBody; CanBeTeleportedByOther
    /// reads this rather than a live check.
    /// </summary>
    [NonSerialized]
    private bool m_wasSuitabletargetLastFrame;
    /// <summary>
    /// Written by CalculateBodyVisibility; stays false until the second UpdateBody call.
    /// </summary>
    [NonSerialized]
    protected bool m_wasVisibleLastFrame;
    /// <summary>
    /// Set by TeleporterClaim and cleared by TeleportUnclaim; while set, only that teleporter's
    /// owning body passes CanBeTeleportedByOther.
    /// </summary>
    [NonSerialized]
    protected SpecialAttributeTeleportOther m_teleporterAffectingMe;
    /// <summary>
    /// Makes DoAwaken run once even though SaveComponent and PreLoadComponent may call it before
    /// Unity's Awake.
    /// </summary>
    [NonSerialized]
    private bool m_bHasAwakened;

    /// <summary>
    /// Each listener appears at most once; inspection and damage events are sent to them in
    /// registration order.
    /// </summary>
    [NonSerialized]
    protected List<TMCBodyEventListener> m_bodyEventListeners = new List<TMCBodyEventListener>();
    /// <summary>
    /// Reassigned before every listener pass instead of declaring a local enumerator.
    /// </summary>
    [NonSerialized]
    protected List<TMCBodyEventListener>.Enumerator m_bodyEventListenersIterator;

    /*
     * OVERRIDABLE METHODS
     */
    // Can be player. can also be NPC.
    public abstract GroupID GetSelfIdentifierFromBody();

    public abstract bool ShouldDisplayName();

    public abstract bool CanHaveNounTaken();

    //
    // MOVEMENT RELATED
    // These should only be called from LastUpdate()
    //
    public abstract bool IsOnGround();

    //
    // BODY PARTS
    //
    public abstract Vector3 GetHeadPosition();

    //
    // OVERRIDABLE METHOD EVENTS
    //
    protected abstract void AwakeBody();

    /// <summary>
    /// Returns the behaviour set for this body, either its own or the group's when bUseGroupThink
    /// is set.
    /// </summary>
    public abstract BehaviorComponent GetBehaviorCapabilities(bool bUseGroupThink);

    /// <summary>
    /// Also consulted by CanBeInteractedWith, after the highlight and frob checks.
    /// </summary>
    public abstract bool CanBePickedUp(bool PlayerGhosted);

    /// <summary>
    /// CanBeFrobbed only asks this when m_Frobbable is already true.
    /// </summary>
    protected abstract bool CanBeFrobbedDerived(BodyComponent frobber);
    /// <summary>
    /// Called from Start after the body center and motion baseline are set and before the first
    /// alive snapshot.
    /// </summary>
    protected abstract void StartBody();

    /// <summary>
    /// Skipped, like the destroy hook, while GlobalManagers reports shutdown.
    /// </summary>
    protected abstract void OnDisableBodyDerived();

    protected abstract void OnEnableBodyDerived();

    protected abstract void OnDestroyBodyDerived();

    /// <summary>
    /// Called exactly once, on the first UpdateBody after Start.
    /// </summary>
    protected abstract void FirstUpdate();

    /// <summary>
    /// Still called while the world is paused, with isWorldPaused set; the base class only freezes
    /// shields and snapshots.
    /// </summary>
    protected abstract void UpdateBodyDerived(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused);

    /// <summary>
    /// Runs before the base class samples velocity, so any movement made here counts toward this
    /// step's velocity.
    /// </summary>
    protected abstract void FixedUpdateBodyDerived(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused);

    protected abstract void LateUpdateBodyDerived(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused);

    /*
     * BEHAVIOR
     */
    public abstract bool IsIdle();

    public abstract void BecomeGhosted(BodyComponentNPC perpetrator, bool instantly);

    protected abstract bool CanBeAffectedByTractorBeam();

    /// <summary>
    /// Planted bodies ignore ApplyVelocityMotor and fail CanBeTeleportedByOther.
    /// </summary>
    public abstract bool IsPlanted();

    /*
     * INSPECTION
     */
    public abstract bool CanBeInspected(Vector3 inspectorPosition);

    public abstract void OnBeginInspectionDerived(bool bBehaviorComesFromRemoteTarget);
    public abstract void OnEndInspectionDerived(bool bBehaviorComesFromRemoteTarget);

    /*
     * DEBUGGING
     */
    protected abstract string DoBodyDebugInfo();

    /*
     * DAMAGE, DYING, AND THE LIKE
     */
    protected abstract void TakeDamageDerived(int damageAmount, BodyComponentNPC perpetrator, DamageType damageType, Vector3 impulse, float impulseDuration, bool shielded);

    /*
    * WHETHER WE CAN DO WHAT WE WANT TO TO ANOTHER BODY
    */
    protected abstract bool CanBeTargetedByAI();

    /// <summary>
    /// Last of the CanBeTeleportedByOther checks, reached only when the base conditions already
    /// hold.
    /// </summary>
    protected abstract bool CanBeTeleportedByOtherDerived(BodyComponentNPC creatureWithTeleportOther);

    public abstract bool CanBeTargetedByPlayer();

    public abstract bool IsGhosted();

    /// <summary>
    /// The default IsAliveAndWell is the negation of this.
    /// </summary>
    public abstract bool ShouldBeGhosted();

    // DECIDING WHAT TO DO
    /*
     * LIFEFILL/DRAIN
     */
    // if this is to be drained it will only be called if this body CanBeDrained.
    // checks if there is any life to drain
    // This kind of logic is needed to determine whether or not we have targeted something drainable.
    public abstract bool CanStartDrain(Vector3 DrainerPosition);

    public abstract void StartLifeDrain();
    /// <summary>
    /// Returns the life taken this call; DoLifeDrain credits it to the draining player.
    /// </summary>
    protected abstract int DoLifeDrainDerived();

    public abstract void StopLifeDrain();

    // same as above, but for filling.
    protected abstract bool CanStartFillDerived();

    public abstract void StartLifeFill();

    // fill amount is normalized over body max
    // returns the actual amount of life that has been filled this frame
    protected abstract int DoLifeFillDerived();

    public abstract void StopLifeFill();

    /* MOVEMENT & COLLISION */
    public abstract bool ShouldSaveLoadTheTransform();

    /* SAVE/LOAD */
    protected abstract void SaveBodyDerived(ES2Writer activeWriter, string savedInstanceID);
    /// <summary>
    /// Called while the loading flag is already set, before velocity motors are cleared.
    /// </summary>
    protected abstract void PreLoadBodyDerived();

    protected abstract void LoadBodyDerived(ES2Reader activeReader, string savedInstanceID);
    /// <summary>
    /// Called after the loading flag is cleared, so PlayMaker events raised here do fire.
    /// </summary>
    protected abstract void PostLoadBodyDerived();

    /* TRAPS! */
    public abstract void OnTrapActivation();
    public abstract void OnTrapDeactivation();

    /*
     * CONCRETE METHODS
     */
    public virtual bool IsPlayer()
    {
        return false;
    }

    /* OVERRIDABLE METHODS */
    public string GetDisplayName()
    {
        string displayNam = m_Description;

        if (displayNam.Length == 0) // m_Description isn't overwritten
        {
            // With no description set, the localized group name is used; if the group is null the
            // empty string is returned.
            GroupID grouIDForSelf = GetSelfIdentifierFromBody();
            if (null != grouIDForSelf)
            {
                displayNam = grouIDForSelf.GetLocalizedGroupName();
            }
        }
        return displayNam;
    }

    //
    // TELEPORTER RELATED STUFF
    //
    public void TeleporterClaim(SpecialAttributeTeleportOther teleporter)
    {
        // Every material or effect swap is bracketed by OverlayChangePreparation/Postparation so
        // subclasses can handle the transition.
        OverlayChangePreparation();
        m_teleporterAffectingMe = teleporter;
        // Only one teleport-stage effect plays at a time, so any earlier stage is stopped first.
        FXManager.StopEffect(m_curTeleportFX);
        m_curTeleportFX = FXManager.PlayEffect(this.gameObject, m_teleportWarmUpFX);
        OverlayChangePostparation();
    }

    public void TeleportUnclaim()
    {
        OverlayChangePreparation();
        FXManager.StopEffect(m_curTeleportFX);
        // Restores the original materials unless a fill or drain is in progress.
        ResetMeshMaterials();

        m_curTeleportFX = FXManager.PlayEffect(m_BodyCenter, m_teleportCoolDownFX, false);

        // Releasing always leaves the CharacterController enabled, whatever had switched it off.
        if (!m_charController.enabled)
        {
            m_charController.enabled = true;
        }

        m_teleporterAffectingMe = null;
        OverlayChangePostparation();
    }

    public SpecialAttributeTeleportOther GetAffectingTeleporter()
    {
        return m_teleporterAffectingMe;
    }

    /// <summary>
    /// Reports the value computed in the last UpdateBody, so it lags by one update and is false
    /// before the second one.
    /// </summary>
    public bool IsBodyVisibleToAnyCamera()
    {
        bool result = m_wasVisibleLastFrame;
        return result;
    }

    public Renderer GetEffectiveRenderer()
    {
        // Prefers the mesh renderer while it is visible; otherwise returns the blood renderer
        // whether visible or not, or null.
        if (null != m_meshRenderer && m_meshRenderer.isVisible)
        {
            return m_meshRenderer;
        }
        return null != m_VisibleBlood ? m_VisibleBlood.renderer : null; // won't be blood after serialization
    }

    protected virtual void CalculateBodyVisibility()
    {
        // Renderer.isVisible is true when any camera renders the object, so either the mesh or the
        // blood counts.
        m_wasVisibleLastFrame = m_meshRenderer && m_meshRenderer.isVisible || m_VisibleBlood && m_VisibleBlood.renderer.isVisible;
    }

    /// <summary>
    /// Picks the point on the vertical line through the cached controller bounds that a watcher
    /// should aim at; bodies with only a Collider use the nearest bounds point, and others use the
    /// cached center.
    /// </summary>
    public Vector3 GetPositionForSight(Transform transformOfTheOneLookingForMe)
    {
        //
        // The basic script is going to initially use the center of the character controller as the sighting target.
        //
        Vector3 sightTargetPosition = GetColliderCenter();

        //
        // We have to overwrite it if the cc exists, because that is the most accurate depiction of body center
        //
        if (null != m_charController) // creatures and players only
        {
            // Uses the bounds cached by CalculateColliderCenter, not the controller's live bounds.
            Vector3 worldSpaceControllerCenter = m_calculatedColliderCenter;
            float halfControllerHeight = m_calculatedColliderBounds.extents.y;
            //
            // Calculate top and bottom of the ccs bounds in world space.
            //
            Vector3 worldSpaceControllerTop = worldSpaceControllerCenter;
            worldSpaceControllerTop.y += halfControllerHeight;
            Vector3 worldSpaceControllerBottom = worldSpaceControllerCenter;
            worldSpaceControllerBottom.y -= halfControllerHeight;
            //
            // Convert those key points into the watcher's space.
            //
            Vector3 localSpaceControllerCenter = UtilityMethods.ConvertPositionFromWorldToLocal(worldSpaceControllerTop, transformOfTheOneLookingForMe);
            // The variable named for the center actually holds the top's position in the watcher's
            // space; the tests below compare top and bottom.
            Vector3 localSpaceControllerBottom = UtilityMethods.ConvertPositionFromWorldToLocal(worldSpaceControllerBottom, transformOfTheOneLookingForMe);

            //
            // Now for the object to be visible, something has to allow the sight target to be anything on this ray.
            // Challenges:
            // 1. We need to determine where exactly on the cc's vertical line is visible to the watcher.
            // If the cc's entire vertical line appears above the watcher, then the cc can only be visible at its
            // "top" as it appears relative to the watcher. if it's center and bottom happen to be above
            // the watcher(x,z), then you know we can be visible only at our top.
            //
            if (localSpaceControllerCenter.y < 0.0) // our entire vertical line is above the watcher
            {
                // The top's local y is below zero, so the top itself is the target.
                sightTargetPosition = worldSpaceControllerTop;
            }
            //
            // Alternately, if the cc's entire vertical line appears below the watcher, then the cc can only be visible
            // at is "bottom" as it appears relative to the watcher. if its top and center happen to be above the watcher(x,z),
            // then you know we can only be visible at our bottom.
            //
            else if (localSpaceControllerBottom.y > 0.0) // our entire vertical line is below the watcher
            {
                // The bottom's local y is above zero, so the bottom is the target.
                sightTargetPosition = worldSpaceControllerBottom;
            }
            else
            {
                //
                // The other two options (that the cc is split across the watcher's (x,z) position)
                //
                // Then the "visible" line is somewhere between, so this would require us to determine that point on 
                // the vertical line that just so happens to belong to a close enough side of the character controller.
                // This requires a lot more work, so we used a linear approximation.
                //
                float localSpaceTotalHeight = localSpaceControllerCenter.y - localSpaceControllerBottom.y;
                // t is where local y crosses zero between bottom and top. With bottom y -1 and top
                // y 3, t = 1/4, so the target is a quarter of the way up from the bottom.
                float visibleLinePosition = -localSpaceControllerBottom.y / localSpaceTotalHeight; // to normalized vertical scalar
                sightTargetPosition = Vector3.Lerp(worldSpaceControllerBottom, worldSpaceControllerTop, visibleLinePosition);
            }
        }
        else if (null != collider)
        {
            // Without a controller, the target is the point on the collider's bounds closest to
            // the watcher.
            sightTargetPosition = collider.ClosestPointOnBounds(transformOfTheOneLookingForMe.position);
        }

        return sightTargetPosition;
    }

    /// <summary>
    /// Falls back from controller bounds to body center to last-frame position. Bounds are
    /// refreshed only when a controller exists; otherwise they stay at their default.
    /// </summary>
    private void CalculateColliderCenter()
    {
        if (null != m_charController)
        {
            m_calculatedColliderBounds = m_charController.bounds;
            m_calculatedColliderCenter = m_calculatedColliderBounds.center;
        }
        else if (null != m_BodyCenter)
        {
            m_calculatedColliderCenter = m_BodyCenter.position;
        }
        else
        {
            m_calculatedColliderCenter = m_positionLastFrame;
        }
    }

    /// <summary>
    /// Returns the value cached at the last CalculateColliderCenter call, such as the last fixed
    /// step, teleport or enable.
    /// </summary>
    public Vector3 GetColliderCenter()
    {
        return m_calculatedColliderCenter;
    }

    public Vector3 GetBodyHeadTopPosition()
    {
        if (null != m_charController)
        {
            // Taken from the cached controller bounds; a body without a controller reports its
            // transform position for both head top and feet.
            return UtilityMethods.GetHeadTopPosition(m_calculatedColliderBounds);
        }
        else
        {
            return transform.position;
        }
    }

    public Vector3 GetBodyFeetPosition()
    {
        if (null != m_charController)
        {
            return UtilityMethods.GetFeetPosition(m_calculatedColliderBounds);
        }
        else
        {
            return transform.position;
        }
    }

    private void Awake()
    {
        // The work lives in DoAwaken so save/load can run it early if needed.
        DoAwaken();
    }

    private void DoAwaken()
    {
        // Guard so the setup runs once even when called from SaveComponent or PreLoadComponent as
        // well as Awake.
        if (m_bHasAwakened)
        {
            return;
        }


        m_bHasHadFirstUpdate = false;
        m_bHasStarted = false;

        m_playMakerFSMs = GetComponents<PlayMakerFSM>();
        m_charController = GetComponent<CharacterController>();

        // Both masks are loaded by path; a missing asset leaves the field null through the
        // as-cast.
        m_FillMask = Resources.Load("Textures/DigitalMask_MASK") as Texture2D;
        m_teleportMask = Resources.Load("Textures/TeleportDissolve_MASK") as Texture2D;


        // A skinned mesh anywhere in the children wins over a plain MeshRenderer on this object.
        m_meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        if (null == m_meshRenderer)
        {
            m_meshRenderer = GetComponent<MeshRenderer>();
        }

        if (m_meshRenderer && m_allowTouchMaterials)
        {
            OriginalMaterials = m_meshRenderer.sharedMaterials;
            OriginalShaders = new Shader[m_meshRenderer.sharedMaterials.Length];
        }

        // A missing tag reads as "False", and the comparison is exact and case-sensitive, so any
        // material not tagged exactly "true" disables highlighting for the whole body.
        for (int i = 0; i < OriginalMaterials.Length; ++i)
        {
            string touchVal = OriginalMaterials[i].GetTag("SelectionEffect", false, "False");
            if ("true" != touchVal)
            {
                m_canDoHighlight = false;
            }
        }

        // Builds three parallel arrays of fresh materials, one per slot, so later swaps only copy
        // properties into them.
        int max = OriginalMaterials.Length;
        if (max > 0)
        {
            SelectedMaterials = new Material[max];
            FillDrainMaterials = new Material[max];
            TeleportMaterials = new Material[max];
            Shader selectedShader = Shader.Find("Custom/SketchSelected");
            Shader fillOrDrain = Shader.Find("Custom/SketchFillDrain");
            Shader teleportPadShader = Shader.Find("FX/CreatureTeleportShader");
            for (int i = 0; i < max; ++i)
            {

                // A null slot is reported before its shader is read into OriginalShaders.
                UtilityMethods.Assert(null != OriginalMaterials[i], "null material detected within m_meshRenderer.sharedMaterials", gameObject);
                OriginalShaders[i] = OriginalMaterials[i].shader;
                SelectedMaterials[i] = new Material(selectedShader);
                FillDrainMaterials[i] = new Material(fillOrDrain);
                TeleportMaterials[i] = new Material(teleportPadShader);
            }
        }

        // Defaults are loaded only when the inspector left the prefab unset.
        if (!m_teleportWarmUpFX)
        {
            m_teleportWarmUpFX = Resources.Load("Prefabs/FX/TeleportCreatureWarmUp") as GameObject;
        }

        if (!m_teleportFX)
        {
            m_teleportFX = Resources.Load("Prefabs/FX/TeleportCreatureTeleport") as GameObject;
        }

        if (!m_teleportCoolDownFX)
        {
            m_teleportCoolDownFX = Resources.Load("Prefabs/FX/TeleportCreatureCoolDown") as GameObject;
        }

        // Seeds the motion baseline and cached center so the first fixed step measures real
        // movement, not a jump from the origin.
        m_positionLastFrame = transform.position;
        CalculateColliderCenter();
        m_currentVelocity = Vector3.zero;

        m_wasAliveAndWellLastFrame = false;

        // Start and the highlight code read the BreakApart collapse center, so the component is
        // guaranteed here.
        m_BreakApartComponent = UtilityMethods.EnsureComponent<BreakApart>(gameObject);


        // Runs after the cached components and materials exist, so the derived setup can use them.
        AwakeBody();

        m_StolenEffectInstance = null;
        m_bHasAwakened = true;
    }

    public virtual string GetUseLabel()
    {
        return TMCStrings.USE_TAKE;
    }

    public float GetFrobDistanceOverride()
    {
        return m_frobDistanceOverride;
    }

    public bool CanBeFrobbed(BodyComponent frobber)
    {
        return m_Frobbable && CanBeFrobbedDerived(frobber);
    }

    /// <summary>
    /// bWorthyOfHighlight is true for inspectable, drainable or fillable bodies. The result also
    /// counts frobbing by the player body and picking up. Both use short-circuit evaluation, so
    /// later checks are skipped once one passes, and the fill out-value is discarded.
    /// </summary>
    public bool CanBeInteractedWith(Vector3 inspectorPosition, bool bPlayerGhosted, out bool bWorthyOfHighlight)
    {
        bool canFill;
        bWorthyOfHighlight = CanBeInspected(inspectorPosition) || CanStartDrain(inspectorPosition) || CanStartFill(out canFill);
        bool result = bWorthyOfHighlight || CanBeFrobbed(WorldManager.s_PlayerBody) || CanBePickedUp(bPlayerGhosted);
        return result;
    }

    public void OnFrob(BodyComponent frobber)
    {
        if (!CanBeFrobbed(frobber))
            return;

        // The frob stops here unless some FSM's active state is listening for body events.
        if (!TriggerPlaymakerBodyEvent(PlaymakerBodyEventType.Frob))
            return;

        // Bodies on the SpaceDungeonPathMask layer also play the configured door cue at their
        // position.
        if (LayerMask.NameToLayer("SpaceDungeonPathMask") == gameObject.layer)
        {
            TMCConfigAudio config = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;

            SECTR_AudioSystem.Play(config.m_frobSpaceDoorCue, transform, Vector3.zero, false);
        }
    }

    public void EndFrob(BodyComponent frobber)
    {
    }

    /// <summary>
    /// Sends the event to every TMCListenForBodyEvents action in each FSM's active state and
    /// returns true if at least one got it; it returns false while loading or before DoAwaken has
    /// cached the FSMs.
    /// </summary>
    public bool TriggerPlaymakerBodyEvent(PlaymakerBodyEventType bodyEventType)
    {
        if (m_loadingFromASaveFile)
            return false;

        if (null == m_playMakerFSMs)
            return false;
        bool wasEventFound = false;

        int max;

        max = m_playMakerFSMs.Length;
        for (int i = 0; i < max; ++i)
        {
            PlayMakerFSM playMakerFSM = m_playMakerFSMs[i];
            FsmState state = playMakerFSM.Fsm.ActiveState;
            if (null != state)
            {
                int actionMax = state.Actions.Length;
                for (int a = 0; a < actionMax; ++a)
                {
                    HutongGames.PlayMaker.Actions.TMCListenForBodyEvents bodyAction = state.Actions[a] as HutongGames.PlayMaker.Actions.TMCListenForBodyEvents;
                    if (null != bodyAction)
                    {
                        bodyAction.TriggerBodyEvent(bodyEventType, this);
                        wasEventFound = true;
                    }
                }
            }
        }
        return wasEventFound;
    }

    public BreakApart GetBreakApartComponent()
    {
        return m_BreakApartComponent;
    }

    private void Start()
    {
        m_shieldingAllies.Clear();
        // The inspector body center is replaced by the BreakApart collapse center.
        m_BodyCenter = m_BreakApartComponent.CollapseScript.ObjectCenterWorld;

        m_currentVelocity = Vector3.zero;

        m_positionLastFrame = transform.position;
        CalculateColliderCenter();
        StartBody();

        // Taken after StartBody so the derived setup is reflected in the first snapshot.
        m_wasAliveAndWellLastFrame = IsAliveAndWell();

        // -1 marks both countdowns inactive, so a fresh body can regenerate its shield at once.
        m_ShieldRegenDelayCountdown = -1.0f;
        m_ShieldLeakDelayCountdown = -1.0f;

        m_bHasStarted = true;
    }

    public bool HasBodyStarted()
    {
        return m_bHasStarted;
    }

    private void OnDisable()
    {
        // During global shutdown the derived disable hook is skipped.
        if (GlobalManagers.AreShuttingDown())
        {
            return;
        }
        OnDisableBodyDerived();
    }

    private void OnEnable()
    {
        // Moving while disabled must not show up as velocity on the next fixed step, so the
        // baseline is reset here.
        m_currentVelocity = Vector3.zero;
        m_positionLastFrame = transform.position;
        CalculateColliderCenter();

        OnEnableBodyDerived();

    }

    private void OnDestroy()
    {
        if (GlobalManagers.AreShuttingDown())
        {
            return;
        }
        OnDestroyBodyDerived();
    }

    public void UpdateBody(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused)
    {
        // Order each call after the first: visibility, then the shield and alive/target snapshots
        // (only when unpaused), then the derived update.
        if (!m_bHasStarted) // only would not be started if disabled
        {
            return;
        }

        if (!m_bHasHadFirstUpdate)
        {
            FirstUpdate();
            m_bHasHadFirstUpdate = true;
        }
        else
        {

            CalculateBodyVisibility();

            //
            // SHIELDS
            //
            if (!isWorldPaused)
            {
                UpdateShield(scaledDeltaSeconds);

                m_wasAliveAndWellLastFrame = IsAliveAndWell();
                m_wasSuitabletargetLastFrame = CanBeTargetedByAI();

            }
            UpdateBodyDerived(scaledDeltaSeconds, unscaledDeltaSeconds, isWorldPaused);
        }
    }

    public void FixedUpdateBody(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused)
    {
        if (!m_bHasStarted) // only would not be started if disabled
        {
            return;
        }
        // The derived step moves the object first; the base then samples the resulting
        // displacement.
        FixedUpdateBodyDerived(scaledDeltaSeconds, unscaledDeltaSeconds, isWorldPaused);

        //
        // Game object has been moved, so let's do our final calculations
        //

        // For all of the frame delay debugging, I needed to be able to zero out these velocity computations
        // when paused. Before, we would just always provide these results, but in default Unity when you pause,
        // two things happen to suspend movement:

        //1. Time.timeScale to 0 (we've avoided using this before... message pause works fine)
        //2. Physics system is disabled (we've avoided this too.. when paused we try to stick to message pause)

        //So one solution would be to disable physics system while paused, then order messages pause for all behaviors.
        //Then the player would need a setting to unpause physics system in case they don't want champion enemies to
        //comprimise their fun.

        if (isWorldPaused)
        {
            m_currentVelocity = Vector3.zero;
        }
        else if (scaledDeltaSeconds < 0.01f)
        {
            m_currentVelocity = Vector3.zero;
        }
        else
        {
            m_currentVelocity = (transform.position - m_positionLastFrame) / scaledDeltaSeconds;
        }

        // The baseline is updated even while paused, so unpausing does not produce a spike.
        m_positionLastFrame = transform.position;

        CalculateColliderCenter();
    }

    public void LateUpdateBody(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused)
    {
        if (!m_bHasStarted) // only would not be started if disabled
        {
            return;
        }
        // Gated by m_bHasStarted like the other update entry points.
        LateUpdateBodyDerived(scaledDeltaSeconds, unscaledDeltaSeconds, isWorldPaused);
    }

    /// <summary>
    /// A filled shield holds for the leak delay, then drains at the configured rate per scaled
    /// second down to zero. The FX stops on the next update after it is empty. The regen countdown
    /// steps down while it is at least zero, so a 2 s delay with 0.5 s steps runs 1.5, 1.0, 0.5,
    /// 0.0, -0.5 and then stops.
    /// </summary>
    private void UpdateShield(float scaledDeltaSeconds)
    {
        if (m_ShieldCurrent > 0)
        {
            if (m_ShieldLeakDelayCountdown > 0)
            {
                m_ShieldLeakDelayCountdown -= scaledDeltaSeconds;
            }
            else
            {
                m_ShieldCurrent -= scaledDeltaSeconds * GlobalManagers.GetInstance().m_globalInfoComponent.m_abilitiesConfigPrefab.m_ShieldLeakPerSecond;
                if (m_ShieldCurrent < 0.0f)
                {
                    m_ShieldCurrent = 0.0f;
                }
            }
        }
        else if (m_playingShieldFX)
        {
            FXManager.StopEffect(m_playingShieldFX);
            m_playingShieldFX = null;
        }

        if (m_ShieldRegenDelayCountdown >= 0.0f)
        {
            m_ShieldRegenDelayCountdown -= scaledDeltaSeconds;
        }
    }

    // Returns this body's current velocity as of the last FixedUpdateBody call.
    public Vector3 GetCurrentVelocity()
    {
        return m_currentVelocity;
    }

    public bool IsHorizontallyStill()
    {
        Vector3 planarVelocity = m_currentVelocity;
        planarVelocity.y = 0;
        // handles slight floating-point imprecision issues
        bool stillEnough = planarVelocity.sqrMagnitude < 0.1f;
        return stillEnough;
    }

    public bool IsVerticallyStill()
    {
        // Vertical speed below 0.1 units/s counts as still.
        return Mathf.Abs(m_currentVelocity.y) < 0.1f;
    }

    // IDebuggable Interface
    public string DoDebugInfo()
    {
        // Builds a multi-line text of position, health, shield, last attacker, teleporter and
        // controller state, then appends the derived text.
        string body_debug = "=== BODY [" + name + "] ===\n";
        body_debug += "\tCurrent Position: " + transform.position.ToString() + "\n";
        body_debug += "\tHealth: " + GetCurrentHealth().ToString() + "/" + GetMaxHealth().ToString() + "\n";
        body_debug += (m_ShieldCurrent > 0.0f) ? "\tShield: " + m_ShieldCurrent.ToString("0.0") + "/" + m_ShieldMax.ToString("0.0") + "\n" : "\tNo Shield\n";
        body_debug += (null == m_lastKnownAttacker) ? "\tLastKnownAttacker: Unknown\n" : "\tLastKnownAttacker: " + m_lastKnownAttacker.name + "\n";
        if (null != m_teleporterAffectingMe)
        {
            body_debug += "\tTeleporterAffectingMe: " + m_teleporterAffectingMe.GetOwningBody().name + "\n";
        }
        if (null != m_charController && !m_charController.enabled)
        {
            body_debug += "\tCharController Disabled\n";
        }

        body_debug += DoBodyDebugInfo();

        return body_debug;
    }

    //
    // CHARACTER MOTION STATE
    //
    public void SetAffectedByTractorBeam(bool wantTractorBeam, object tractorBeamInfluence)
    {
        // Adding ignores duplicates; removal ignores a null key.
        if (wantTractorBeam)
        {
            if (!m_tractorBeamInfluences.Contains(tractorBeamInfluence))
            {
                m_tractorBeamInfluences.Add(tractorBeamInfluence);
            }
        }
        else if (null != tractorBeamInfluence)
        {
            m_tractorBeamInfluences.Remove(tractorBeamInfluence);
        }
    }

    public bool IsAffectedByTractorBeam()
    {
        // Influences are ignored while the derived class says beams cannot affect this body.
        return CanBeAffectedByTractorBeam() && m_tractorBeamInfluences.Count > 0;
    }

    public bool IsBeingImpulsed()
    {
        // A squared magnitude above 0.01 means a speed above 0.1.
        return m_impulseVelocity.sqrMagnitude > 0.01f;
    }

    public bool HasActiveVelocityMotors()
    {
        return m_trackedVelocityMotors.Count > 0;
    }

    /// <summary>
    /// Keeps one tracker per source object: a repeat from the same source resets that tracker
    /// instead of stacking a second. Planted bodies ignore motors.
    /// </summary>
    public void ApplyVelocityMotor(GameObject impulseSource, Vector3 impulse, float duration)
    {
        if (IsPlanted()) // only freeform bodies are prevented from being impulsed
        {
            return;
        }

        VelocityMotorTracker tracker;
        if (m_trackedVelocityMotors.TryGetValue(impulseSource, out tracker))
        {
            tracker.ResetVelocity(impulse, duration);
        }
        else
        {
            m_trackedVelocityMotors.Add(impulseSource, new VelocityMotorTracker(impulse, duration));
        }
    }

    public void SetImpulseVelocity(Vector3 impulseVelocity)
    {
        m_impulseVelocity = impulseVelocity;
    }

    /// <summary>
    /// Used by teleports and before loading, so no leftover push carries across.
    /// </summary>
    public void ClearVelocityMotorsAndImpulses()
    {
        m_trackedVelocityMotors.Clear();
        m_impulseVelocity = Vector3.zero;
    }

    /// <summary>
    /// Cached by CalculateColliderCenter and read by the sight, head, feet and fill/drain
    /// focal-point queries.
    /// </summary>
    [NonSerialized]
    private Vector3 m_calculatedColliderCenter = Vector3.zero;
    /// <summary>
    /// Stays a zero-size box at the origin for bodies without a CharacterController.
    /// </summary>
    [NonSerialized]
    private Bounds m_calculatedColliderBounds = new Bounds();

    /// <summary>
    /// Static scratch list shared by all bodies, cleared at the start of each extraction.
    /// </summary>
    private static List<GameObject> s_keysToRemove = new List<GameObject>();
    private List<GameObject>.Enumerator s_keysToRemoveIterator;

    /// <summary>
    /// Sums this step's movement from every motor, then caps the length at the largest single
    /// motor's. Motors (3,0,0) and (0,4,0) sum to length 5, which is scaled to length 4 along
    /// (0.6,0.8); (2,0,0) twice gives (4,0,0), capped to (2,0,0). Returns whether any motors
    /// existed at the start, even if all ran out now.
    /// </summary>
    protected bool ExtractFromVelocityMotors(float deltaSeconds, out Vector3 accumulatedMovement)
    {
        accumulatedMovement = Vector3.zero;
        bool anyMotorsAffectedUs = m_trackedVelocityMotors.Count > 0;
        if (anyMotorsAffectedUs)
        {
            s_keysToRemove.Clear();
            m_trackedVelocityMotorsIterator = m_trackedVelocityMotors.GetEnumerator();
            KeyValuePair<GameObject, VelocityMotorTracker> kvp;
            VelocityMotorTracker tracker;
            float longestMovementExtraction = 0.0f;
            while (m_trackedVelocityMotorsIterator.MoveNext())
            {
                kvp = m_trackedVelocityMotorsIterator.Current;
                tracker = kvp.Value;
                Vector3 extractedVelocity = tracker.ExtractVelocity(deltaSeconds);
                longestMovementExtraction = Mathf.Max(longestMovementExtraction, extractedVelocity.magnitude);
                accumulatedMovement += extractedVelocity;

                // Depleted motors are collected and removed after the loop, because the dictionary
                // cannot change while it is being enumerated.
                if (tracker.IsVelocityDepleted())
                {
                    s_keysToRemove.Add(kvp.Key);
                }
            }

            //
            // Cap our movement for this frame at max
            //
            if (accumulatedMovement.magnitude > longestMovementExtraction)
            {
                accumulatedMovement = longestMovementExtraction * accumulatedMovement.normalized;
            }

            s_keysToRemoveIterator = s_keysToRemove.GetEnumerator();
            while (s_keysToRemoveIterator.MoveNext())
            {
                m_trackedVelocityMotors.Remove(s_keysToRemoveIterator.Current);
            }
        }
        return anyMotorsAffectedUs;
    }

    public virtual void TeleportBody(Vector3 newLocation, Quaternion newRotation, bool notifyAllTeleportPadsOfThis, bool clearImpulses)
    {
        if (clearImpulses)
        {
            ClearVelocityMotorsAndImpulses();
        }
        // Velocity, baseline and cached center are reset so the jump is not read as motion on the
        // next fixed step.
        transform.position = newLocation;
        transform.rotation = newRotation;
        m_currentVelocity = Vector3.zero;

        m_positionLastFrame = newLocation;
        CalculateColliderCenter();

        if (notifyAllTeleportPadsOfThis)
        {
            // The global NPC manager is told only when the caller asks for it.
            GlobalManagers.GetInstance().m_NPCManager.NotifyAllTeleportersOfTeleportedBody(this);
        }
    }

    public virtual void ShowHighlightEffect()
    {
        //Check to see if this npc or item is being filled and if it is Don't bother with the rest
        if ((bCurrentlyHighlighted) ||
            (false == m_VisibleHighlight) ||
            (m_currentlyFilling) ||
            (m_currentlyDraining) ||
            (false == m_canDoHighlight))
        {
            return;
        }

        OverlayChangePreparation();

        Transform center = m_BreakApartComponent.CollapseScript.ObjectCenterWorld;
        // The highlight effect is attached at the collapse center, using the player body's
        // highlight prefab.
        m_HighlightObject = FXManager.PlayEffect(center.gameObject, WorldManager.s_PlayerBody.m_TargetHighlightEffect);

        if (null != SelectedMaterials && 0 != SelectedMaterials.Length)
        {
            if (m_meshRenderer != null)
            {
                m_BodyCenter = m_BreakApartComponent.CollapseScript.ObjectCenterWorld;
                Vector3 loc = m_BodyCenter.position;

                // The current shared materials are captured as the originals, so whatever is on
                // the renderer now is what KillHighlightEffect restores.
                OriginalMaterials = m_meshRenderer.sharedMaterials;

                int max = SelectedMaterials.Length;
                for (int i = 0; i < max; ++i)
                {
                    SelectedMaterials[i].CopyPropertiesFromMaterial(OriginalMaterials[i]);
                    SelectedMaterials[i].SetVector("_InspectLoc", new Vector4(loc.x, loc.y, loc.z, 1.0f));
                    if (m_meshRenderer)
                    {
                        // _Bounds is the mean of the renderer's half-extents, capped at 1.5:
                        // extents (1, 2, 0.6) give 1.2, and (3, 3, 3) give 1.5.
                        SelectedMaterials[i].SetFloat("_Bounds", Mathf.Min(1.5f, (m_meshRenderer.bounds.extents.x + m_meshRenderer.bounds.extents.y + m_meshRenderer.bounds.extents.z) / 3.0f));
                    }
                }
                m_meshRenderer.sharedMaterials = SelectedMaterials;
            }

            bCurrentlyHighlighted = true;
            // The coroutine keeps the inspect location current until the highlight ends or a fill
            // starts.
            StartCoroutine(UpdateSelectionMaterial());
        }

        OverlayChangePostparation();
    }

    public virtual void KillHighlightEffect()
    {
        if (!bCurrentlyHighlighted)
        {
            return;
        }

        bCurrentlyHighlighted = false;
        OverlayChangePreparation();
        FXManager.StopEffect(m_HighlightObject);
        m_HighlightObject = null;
        // Each original is rebuilt on its stored shader and takes its properties from the material
        // now shown, the highlight copy, then the set goes back on the renderer. This is skipped
        // while carried or when no originals were captured.
        if (!m_isBeingCarriedByPlayer && 0 != OriginalMaterials.Length)
        {
            for (int i = 0; i < OriginalMaterials.Length; ++i)
            {
                OriginalMaterials[i] = new Material(OriginalShaders[i]);
                OriginalMaterials[i].CopyPropertiesFromMaterial(m_meshRenderer.sharedMaterials[i]);
            }
            m_meshRenderer.sharedMaterials = OriginalMaterials;
        }
        OverlayChangePostparation();
    }


    IEnumerator UpdateSelectionMaterial()
    {



        // Jitter strength follows Lerp(1, 0, timer/0.4): it starts at 0 and climbs toward 1 as the
        // timer counts down in real time, so it also runs while the game is paused.
        float FadeInTime = 0.4f;
        float FadeInTimerCur = FadeInTime;
        while (bCurrentlyHighlighted && !m_currentlyFilling)
        {
            if (m_meshRenderer)
            {
                Vector3 InspectLocation = m_BodyCenter.position;
                int max = SelectedMaterials.Length;
                for (int i = 0; i < max; ++i)
                {
                    SelectedMaterials[i].SetVector("_InspectLoc", new Vector4(InspectLocation.x, InspectLocation.y, InspectLocation.z, 1.0f));
                    if (FadeInTimerCur > 0.0f)
                    {
                        SelectedMaterials[i].SetFloat("_JitterStrength", Mathf.Lerp(1.0f, 0.0f, (FadeInTimerCur / FadeInTime)));
                        FadeInTimerCur -= UtilityMethods.GetSafeDeltaRealTime();
                    }
                }
            }
            // Updates once per frame until the highlight flag clears or filling begins.
            yield return null;
        }
    }

    public void RegisterBodyEventListener(TMCBodyEventListener bodyEventListener)
    {
        // Registering the same listener twice has no effect.
        if (!m_bodyEventListeners.Contains(bodyEventListener))
        {
            m_bodyEventListeners.Add(bodyEventListener);
        }
    }

    public void UnRegisterBodyEventListener(TMCBodyEventListener bodyEventListener)
    {
        m_bodyEventListeners.Remove(bodyEventListener);
    }

    public void OnBeginInspection(bool bBehaviorComesFromRemoteTarget)
    {
        // Listeners hear about the inspection before the derived hook runs; the end path keeps the
        // same order.
        m_bodyEventListenersIterator = m_bodyEventListeners.GetEnumerator();
        while (m_bodyEventListenersIterator.MoveNext())
        {
            m_bodyEventListenersIterator.Current.OnBodyBeginInspection(this);
        }

        OnBeginInspectionDerived(bBehaviorComesFromRemoteTarget);
    }

    public void OnEndInspection(bool bBehaviorComesFromRemoteTarget)
    {
        m_bodyEventListenersIterator = m_bodyEventListeners.GetEnumerator();
        while (m_bodyEventListenersIterator.MoveNext())
        {
            m_bodyEventListenersIterator.Current.OnBodyEndInspection(this);
        }

        OnEndInspectionDerived(bBehaviorComesFromRemoteTarget);
    }

    public virtual void ShowNameStolenEffect()
    {
        m_nameTaken = true;
        // Any earlier stolen-name effect is destroyed before a new one is spawned.
        if (m_StolenEffectInstance)
        {
            Destroy(m_StolenEffectInstance);
        }
        m_StolenEffectInstance = Instantiate(GlobalManagers.GetInstance().m_WorldManager.m_stolenEffect, m_BodyCenter.position, Quaternion.identity) as GameObject;
        m_StolenEffectInstance.transform.SetParent(m_BodyCenter);
        float bodyMagnitude = m_meshRenderer.bounds.size.magnitude;
        // Scale is the length of the render bounds' diagonal divided by this object's x scale: a
        // size of (1, 2, 2) has length 3, and with x scale 1.5 that gives 2 on each axis.
        m_StolenEffectInstance.transform.localScale = new Vector3(bodyMagnitude, bodyMagnitude, bodyMagnitude) / transform.localScale.x;

        StartCoroutine(FadeInStolenEffect());
    }

    private IEnumerator FadeInStolenEffect()
    {
        float fCountdownTime = 0.25f;
        float fcurTime = fCountdownTime;

        while (fcurTime > 0.0f)
        {
            // Brightness follows Lerp(2, 0, remaining/0.25), so it rises from 0 to 2 over 0.25 s
            // of real time before the fade-out begins.
            m_StolenEffectInstance.renderer.material.SetFloat("_Brightness", Mathf.Lerp(2.0f, 0.0f, (fcurTime / fCountdownTime)));
            fcurTime -= UtilityMethods.GetSafeDeltaRealTime();
            yield return null;
        }
        StartCoroutine(FadeOutStolenEffect());
    }

    private IEnumerator FadeOutStolenEffect()
    {
        float fCountdownTime = 2.0f;
        float fcurTime = fCountdownTime;

        while (fcurTime > 0.0f)
        {
            // Brightness falls from 2 back to 0 over 2 s of real time, and then the instance is
            // destroyed and the field cleared.
            m_StolenEffectInstance.renderer.material.SetFloat("_Brightness", Mathf.Lerp(0.0f, 2.0f, (fcurTime / fCountdownTime)));
            fcurTime -= UtilityMethods.GetSafeDeltaRealTime();
            yield return null;
        }

        Destroy(m_StolenEffectInstance);
        m_StolenEffectInstance = null;
    }

    /* SHIELDS! */
    public float GetVisibleShieldPercentage()
    {
        // Dividing by the larger of current and max keeps the ratio at most 1 when current exceeds
        // max: current 30 and max 20 give 1, while 10 and 40 give 0.25. It gives 0 when both are
        // zero.
        float max = Mathf.Max(m_ShieldCurrent, m_ShieldMax);

        return (max <= 0) ? 0 : (m_ShieldCurrent / max);
    }

    public float GetCurrentShielding()
    {
        return m_ShieldCurrent;
    }

    public void AddShieldCapacity(BodyComponentNPC ally)
    {
        // Only a new ally raises capacity; max is recomputed from the count, not incremented.
        if (!m_shieldingAllies.Contains(ally))
        {
            m_shieldingAllies.Add(ally);
            m_ShieldMax = m_shieldingAllies.Count * kShieldCapacityPerAlly;
        }
    }

    public void RemoveShieldCapacity(BodyComponentNPC ally)
    {
        if (m_shieldingAllies.Contains(ally))
        {
            // Lowers capacity without trimming the current shield.
            m_shieldingAllies.Remove(ally);
            m_ShieldMax = m_shieldingAllies.Count * kShieldCapacityPerAlly;
        }
    }

    public bool CanBenefitFromShield(float percentSatisfaction)
    {
        // No benefit during the regen delay or with zero capacity; otherwise there is a benefit
        // when the fill ratio is below the threshold. Max 40, current 30 and threshold 0.8 give
        // 0.75, so true.
        if (m_ShieldRegenDelayCountdown > 0.0f)
        {
            return false;
        }
        else if (m_ShieldMax <= 0.0f)
        {
            return false;
        }

        bool benefitWillBeApplied = (m_ShieldCurrent / m_ShieldMax) < percentSatisfaction;
        return benefitWillBeApplied;
    }

    public bool RegenerateShield(float regenAmount)
    {
        // A threshold of 1 means any shield that is not full accepts regeneration.
        bool benefitWillBeApplied = CanBenefitFromShield(1.0f);

        if (benefitWillBeApplied)
        {
            FXManager.StopEffect(m_playingShieldFX);
            m_playingShieldFX = FXManager.PlayEffect(gameObject, m_ShieldedFX);
            // Clamped to capacity: max 40, current 35 and regen 10 give 40. The leak delay
            // restarts so the new shield holds for a while.
            m_ShieldCurrent = Mathf.Min(m_ShieldMax, m_ShieldCurrent + regenAmount);
            m_ShieldLeakDelayCountdown = GlobalManagers.GetInstance().m_globalInfoComponent.m_abilitiesConfigPrefab.m_ShieldLeakDelayAfterFill;
        }

        return benefitWillBeApplied;
    }

    /* CONSUMABLES, DAMAGE, ETC */
    public void Heal(int healAmount)// called by regenerate power
    {
        // Capped at max health; a negative amount lowers health with no floor.
        int newHealth = System.Math.Min(GetMaxHealth(), GetCurrentHealth() + healAmount);
        SetCurrentHealth(newHealth);

    }

    public void TakeDamage(int damageAmount, BodyComponentNPC perpetrator, DamageType damageType, Vector3 impulse = default(Vector3), float impulseDuration = 0f)
    {
        // Bodies that are not alive and well ignore all damage, including zero.
        if (!IsAliveAndWell())
        {
            return;
        }

        bool bShielded = false;
        if (0 < damageAmount)
        {
            GlobalManagers lm = GlobalManagers.GetInstance();
            bool shouldIgnoreShield = false;
            // These damage types go straight through any shield.
            switch (damageType)
            {
                case DamageType.Vacuum:
                case DamageType.Suicide:
                case DamageType.Scripted:
                case DamageType.Parasite:
                    shouldIgnoreShield = true;
                    break;
            }
            // A shield absorbs the whole hit no matter how little is left: shield 5 against 30
            // damage ends with shield 0 and damage 0. The impulse is dropped and the regen delay
            // restarts.
            if (!shouldIgnoreShield && m_ShieldCurrent > 0)
            {
                m_ShieldCurrent -= damageAmount;
                if (m_ShieldCurrent < 0)
                {
                    m_ShieldCurrent = 0;
                }
                damageAmount = 0;
                m_ShieldRegenDelayCountdown = lm.m_globalInfoComponent.m_abilitiesConfigPrefab.m_ShieldRegenDelayAfterDamage;
                bShielded = true;
                impulse = Vector3.zero;
            }

            // The Damage event fires for any positive hit, even one fully absorbed by the shield.
            TriggerPlaymakerBodyEvent(PlaymakerBodyEventType.Damage);

            TMCFinalShippingGame game = lm.GetFinalShippingGame();
            if (null != game)
            {
                // The post-shield amount is passed on, so it is 0 when the shield took the hit.
                game.PassInDamage(perpetrator, damageAmount);
            }
        }

        // The derived hook and listeners always run, also for zero or negative amounts, and get
        // the post-shield damage plus whether the shield took it.
        TakeDamageDerived(damageAmount, perpetrator, damageType, impulse, impulseDuration, bShielded);

        m_bodyEventListenersIterator = m_bodyEventListeners.GetEnumerator();
        while (m_bodyEventListenersIterator.MoveNext())
        {
            m_bodyEventListenersIterator.Current.OnBodyDamageTaken(this, perpetrator, damageType, damageAmount);
        }

        // A null perpetrator leaves the previous attacker recorded.
        if (null != perpetrator)
        {
            m_lastKnownAttacker = perpetrator;
        }

    }

    public void Suicide()
    {
        // Deals exactly the current health as Suicide damage, which skips shields; the perpetrator
        // is this body as an NPC, or null when this body is not one.
        TakeDamage(GetCurrentHealth(), this as BodyComponentNPC, DamageType.Suicide, Vector3.zero, 0f);
    }

    public virtual bool IsAliveAndWell()
    {
        return !ShouldBeGhosted();
    }

    public bool WasAliveAndWellLastFrame()
    {
        return m_wasAliveAndWellLastFrame;
    }

    public bool CanBeTeleportedByOther(BodyComponentNPC creatureWithTeleportOther)
    {
        // Uses last frame's AI-target snapshot; a body already claimed by a teleporter can only be
        // taken by that teleporter's owner; the body must be idle and not planted before the
        // derived check runs.
        bool isTeleportable = m_wasSuitabletargetLastFrame &&
                              ((null == m_teleporterAffectingMe) || (creatureWithTeleportOther == m_teleporterAffectingMe.GetOwningBody())) &&
                              (IsIdle() && !IsPlanted()) &&
                              CanBeTeleportedByOtherDerived(creatureWithTeleportOther);
        return isTeleportable;
    }

    public bool WasSuitableTargetLastFrame()
    {
        return m_wasSuitabletargetLastFrame;
    }

    public virtual bool CanHaveMindSwapped(bool isPerpetrator)
    {
        return false;
    }

    public virtual bool CanBeTrapped()
    {
        return false;
    }

    /// <summary>
    /// Heal, fill and drain all go through these virtual accessors, so overrides change their
    /// arithmetic.
    /// </summary>
    public virtual int GetCurrentHealth()
    {
        return m_HealthCurrent;
    }

    public virtual int GetMaxHealth()
    {
        return m_HealthMax;
    }

    public virtual void SetCurrentHealth(int actualHealth)
    {
        m_HealthCurrent = actualHealth;
    }
    public GameObject GetOwningObject()
    {
        return gameObject;
    }

    // FillDrainInterface
    public Vector3 GetFillDrainFocalPoint()
    {
        // Prefers the body center transform; falls back to the cached collider center.
        if (null != m_BodyCenter)
        {
            return m_BodyCenter.position;
        }
        return m_calculatedColliderCenter;
    }

    public virtual float GetEffectiveRadius()
    {
        // Without a controller, a fixed radius of 0.25 and height of 1.0 are reported.
        return (null == m_charController) ? 0.25f : m_charController.radius;
    }

    public virtual float GetEffectiveHeight()
    {
        return (null == m_charController) ? 1.0f : m_charController.height;
    }

    public bool DoLifeDrain(BodyComponentPlayer drainingPlayer)
    {
        // The derived drain runs first; its amount is then credited to the player, with overflow
        // going to the collective reserve. With the player at 20/25 and 8 drained, the player gets
        // 5 to reach 25 and 3 goes to the reserve. With no player, nothing is credited.
        int amountDrained = DoLifeDrainDerived();

        if (null != drainingPlayer)
        {
            int currentLife = drainingPlayer.GetCurrentHealth();
            int maxLife = drainingPlayer.GetMaxHealth();

            // Will this put the player over max life? If so, put any overflow into the collective reserve.
            int maxAmountDrainable = maxLife - currentLife;
            if (amountDrained > maxAmountDrainable)
            {
                int overflowLife = amountDrained - maxAmountDrainable;
                GlobalManagers.GetInstance().m_LifePoolManager.AddCollectiveLifeReserve(overflowLife);
                drainingPlayer.SetCurrentHealth(maxLife);
            }
            else
            {
                drainingPlayer.SetCurrentHealth(currentLife + amountDrained);
            }
        }
        bool drainedSomething = amountDrained > 0;
        return drainedSomething;
    }

    /// <summary>
    /// Checks in order: derived permission, the global player not ghosted and able to see ghosts,
    /// the body missing life, and then supply. notifyInsufficientLife is true only when that last
    /// supply check fails.
    /// </summary>
    public bool CanStartFill(out bool notifyInsufficientLife)
    {
        if (!CanStartFillDerived())
        {
            notifyInsufficientLife = false;
            return false;
        }

        bool canFill = !WorldManager.s_PlayerObjectScript.isGhosted && WorldManager.s_PlayerBody.CanSeeGhosts();
        if (!canFill)
        {
            notifyInsufficientLife = false;
            return false;
        }

        LifePoolManager lifePoolManager = GlobalManagers.GetInstance().m_LifePoolManager;
        int lifeNeeded = GetMaxHealth() - GetCurrentHealth();
        canFill = lifeNeeded > 0;
        if (!canFill)
        {
            notifyInsufficientLife = false;
            return false;
        }

        int currentLife = WorldManager.s_PlayerBody.GetCurrentHealth();
        // The player must keep 1 health, so only current minus one is offered. Needing 10 with the
        // player at 6 and a reserve of 5 gives 5 + 5 = 10, which is enough.
        if (currentLife > 1)
        {
            int lifeAvailableFromPlayer = currentLife - 1;
            int collectiveReserve = lifePoolManager.GetCollectiveLifeReserve();
            int canSupplyLifeNeeded = lifeAvailableFromPlayer + collectiveReserve;
            canFill = (canSupplyLifeNeeded >= lifeNeeded);
        }
        else
        {
            canFill = false;
        }
        notifyInsufficientLife = !canFill;
        return canFill;
    }

    /// <summary>
    /// Charges the full missing life up front, from the player first and the reserve for the rest,
    /// and only then runs the derived fill. It returns true only if that fill reports more than
    /// zero.
    /// </summary>
    public bool DoLifeFill(BodyComponentPlayer fillingPlayer)
    {
        bool canFill = true;
        LifePoolManager lifePoolManager = GlobalManagers.GetInstance().m_LifePoolManager;
        int lifeNeeded = GetMaxHealth() - GetCurrentHealth();

        int currentLife = fillingPlayer.GetCurrentHealth();
        int lifeAvailableFromPlayer = currentLife - 1;
        int collectiveReserve = lifePoolManager.GetCollectiveLifeReserve();
        int canSupplyLifeNeeded = lifeAvailableFromPlayer + collectiveReserve;
        canFill = (canSupplyLifeNeeded >= lifeNeeded);

        if (canFill)
        {
            // Needing 10 with the player at 6: the player drops to 1 and the reserve is changed by
            // 5 - 10 = -5. Needing 3 with the player at 6: the player drops to 3 and the reserve
            // is untouched.
            if (lifeAvailableFromPlayer < lifeNeeded)
            {
                fillingPlayer.SetCurrentHealth(1);
                int lifeNeededFromReserve = lifeAvailableFromPlayer - lifeNeeded; // negative
                lifePoolManager.AddCollectiveLifeReserve(lifeNeededFromReserve);
            }
            else
            {
                fillingPlayer.SetCurrentHealth(currentLife - lifeNeeded);
            }
        }

        int amountFilled = canFill ? DoLifeFillDerived() : 0;

        canFill = amountFilled > 0;
        return canFill;
    }

    /// <summary>
    /// No default death handling at this level.
    /// </summary>
    public virtual void OnDeath(BodyComponentNPC perpetratorBody, DamageType causeOfDeath)
    {
    }

    public CharacterController GetCharController()
    {
        return m_charController;
    }



    // SaveLoadComponentInterface
    string SaveLoadComponentInterface.CreateSaveTag(string savedInstanceID, string propertyName)
    {
        return CreateSaveTag(savedInstanceID, propertyName);
    }
    /// <summary>
    /// Tags are the instance ID, ".Body." and the property name, so "abc" and "m_HealthMax" give
    /// "abc.Body.m_HealthMax".
    /// </summary>
    public static string CreateSaveTag(string savedInstanceID, string propertyName)
    {
        string createdTag = savedInstanceID + ".Body." + propertyName;
        return createdTag;
    }

    public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
    {
        DoAwaken(); // It's possible that this can get called due to script execution order - e.g. PropGroup at end of game.

        // this cannot be disabled in the designer
        activeWriter.Write<bool>(enabled, CreateSaveTag(savedInstanceID, "enabled"));

        // The enabled tag written first is the marker LoadComponent checks before reading anything
        // else.
        activeWriter.Write<int>(m_HealthCurrent, CreateSaveTag(savedInstanceID, "m_HealthCurrent"));
        activeWriter.Write<int>(m_HealthMax, CreateSaveTag(savedInstanceID, "m_HealthMax"));

        activeWriter.Write<bool>(m_Frobbable, CreateSaveTag(savedInstanceID, "m_Frobbable"));

        activeWriter.Write<bool>(m_nameTaken, CreateSaveTag(savedInstanceID, "m_nameTaken"));
        activeWriter.Write<string>(m_Description, CreateSaveTag(savedInstanceID, "m_Description"));

        // Derived data is written after the base fields under the same instance ID.
        SaveBodyDerived(activeWriter, savedInstanceID);
    }

    public void PreLoadComponent()
    {
        DoAwaken(); // Due to script execution order (I have seen in PropGroup during checkpoint load), need to double-check?
        // Set before the derived preload so PlayMaker body events stay silent for the whole load.
        m_loadingFromASaveFile = true;
        PreLoadBodyDerived();

        // Motors and impulses from before the load are dropped.
        ClearVelocityMotorsAndImpulses();
    }

    public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
    {
        // this cannot be disabled in the designer
        string enabled_str = CreateSaveTag(savedInstanceID, "enabled");
        // Without the enabled tag, loading stops here, and neither the base fields nor the derived
        // data are read.
        bool enabled_exists = activeReader.TagExists(enabled_str);
        if (!enabled_exists)
        {
            // these will not be save-loaded for non-game-related bodies (deadtoxicwaste, emitshockwave, etc.)
            return;
        }

        bool emptyWasEnabled = activeReader.Read<bool>(enabled_str);
        // Assigning enabled makes Unity run OnEnable or OnDisable when the state changes.
        if (emptyWasEnabled != enabled)
        {
            enabled = emptyWasEnabled;
        }

        m_HealthCurrent = activeReader.Read<int>(CreateSaveTag(savedInstanceID, "m_HealthCurrent"));
        m_HealthMax = activeReader.Read<int>(CreateSaveTag(savedInstanceID, "m_HealthMax"));

        m_Frobbable = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "m_Frobbable"));

        m_nameTaken = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "m_nameTaken"));
        // The description goes through UtilityMethods.SafeRead, unlike the other fields.
        UtilityMethods.SafeRead(ref m_Description, activeReader, CreateSaveTag(savedInstanceID, "m_Description"));

        LoadBodyDerived(activeReader, savedInstanceID);
    }

    public void PostLoadComponent()
    {
        // Cleared before the derived post-load so events raised there go through.
        m_loadingFromASaveFile = false;
        PostLoadBodyDerived();
        // Loaded positions are adopted as the new baseline so they do not show up as velocity.
        m_currentVelocity = Vector3.zero;
        m_positionLastFrame = transform.position;
        CalculateColliderCenter();
    }

    public void ResetMeshMaterials()
    {
        // Skipped during fill or drain and for bodies with touch materials disabled.
        if (!m_currentlyFilling && !m_currentlyDraining && m_allowTouchMaterials)
        {
            m_meshRenderer.sharedMaterials = OriginalMaterials; // otherwise fill/drain process will always create a gl call
        }
    }

    public void PlayTeleportFX()
    {
        OverlayChangePreparation();
        FXManager.StopEffect(m_curTeleportFX);
        // The highlight is killed first so the teleport materials copy their properties from the
        // restored originals.
        KillHighlightEffect();
        m_curTeleportFX = FXManager.PlayEffect(m_BodyCenter, m_teleportFX, false);
        if (null != TeleportMaterials && 0 != TeleportMaterials.Length && m_meshRenderer)
        {
            Material[] _SharedMaterials = m_meshRenderer.sharedMaterials;
            Vector3 loc = m_BodyCenter.position;

            for (int i = 0; i < TeleportMaterials.Length; ++i)
            {
                TeleportMaterials[i].CopyPropertiesFromMaterial(_SharedMaterials[i]);
                TeleportMaterials[i].SetVector("_InspectLoc", new Vector4(loc.x, loc.y, loc.z, 1.0f));
                TeleportMaterials[i].SetTexture("_FillMask", m_teleportMask);
                if (m_meshRenderer)
                {
                    // _Bounds here is the largest half-extent, unlike the capped mean used for
                    // highlighting: extents (1, 2, 0.6) give 2.
                    TeleportMaterials[i].SetFloat("_Bounds", Mathf.Max(m_meshRenderer.bounds.extents.x, Mathf.Max(m_meshRenderer.bounds.extents.y, m_meshRenderer.bounds.extents.z)));
                }
            }
            m_meshRenderer.sharedMaterials = TeleportMaterials;
        }
        OverlayChangePostparation();
    }

    // This function is here to provide default empty methods so existing code will work, but newer
    // code will need to override these methods specifically to manage transition time between overlays
    // when they switch mesh/material combos. namely, for the shadows
    public virtual void OverlayChangePreparation()
    {
    }

    /// <summary>
    /// Empty by default; it is always called as the closing pair of OverlayChangePreparation around
    /// a material or effect swap.
    /// </summary>
    public virtual void OverlayChangePostparation()
    {
    }


}
