/*
 * Runs a non-player creature body: it owns a CharacterController, an animator, a ten-state body
 * FSM, an AI brain, and the movement mode, action ability and special attributes spawned from
 * behaviour data. That data comes from the creature's own BehaviorComCreature or from a
 * group-think owner within range, and a change of source makes the next frame update rebuild
 * movement, action and specials. UpdateBodyDerived decides intent, rotation, trap and death
 * checks, FixedUpdateBodyDerived moves the controller from that intent, and LateUpdateBodyDerived
 * ticks sockets and the FSM late. Damage, parasites, carrying, platforms, mounting, life drain and
 * fill, and save and load are also handled here, often through pending flags that a later pass
 * consumes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fields marked NonSerialized are runtime state that Unity's serializer does not keep, so they
/// start from their field initializers and are filled in by AwakeBody, StartBody and the update
/// passes below.
/// </summary>
public class BodyComponentNPC : BodyComponent
{
    /// <summary>
    /// Setup happens in AwakeBody and StartBody rather than in this empty constructor.
    /// </summary>
    public BodyComponentNPC()
    {
    }

    /// <summary>
    /// Replaces the first stored override whose exact runtime type matches the new one, then
    /// appends the new one. Because GetType is compared exactly, a subclass and its base count as
    /// different kinds. A replaced entry does not keep its old position: it is removed and the
    /// newcomer goes to the end of the list.
    /// </summary>
    public void AddOrReplaceSpecialOverride(SpecialData specialOverride)
    {
        // The enumerator lives in a static field shared by every NPC instance, not in a local
        // variable.
        BodyComponentNPC.s_specialDataIterator = this.m_SpecialOverrides.GetEnumerator();
        while (BodyComponentNPC.s_specialDataIterator.MoveNext())
        {
            SpecialData current = BodyComponentNPC.s_specialDataIterator.Current;
            if (current.GetType() == specialOverride.GetType())
            {
                // The loop exits right after Remove, so the enumerator of the now-modified list is
                // not advanced again.
                this.m_SpecialOverrides.Remove(current);
                break;
            }
        }
        // Runs whether or not a match was removed, so a list with no entry of this type simply
        // grows by one.
        this.m_SpecialOverrides.Add(specialOverride);
    }

    /// <summary>
    /// Same replace-then-append rule as AddOrReplaceSpecialOverride, applied to movement data and
    /// keyed on the exact runtime type.
    /// </summary>
    public void AddOrReplaceMovementOverride(MovementData movementOverride)
    {
        BodyComponentNPC.s_movementDataIterator = this.m_MovementOverrides.GetEnumerator();
        while (BodyComponentNPC.s_movementDataIterator.MoveNext())
        {
            MovementData current = BodyComponentNPC.s_movementDataIterator.Current;
            if (current.GetType() == movementOverride.GetType())
            {
                this.m_MovementOverrides.Remove(current);
                break;
            }
        }
        this.m_MovementOverrides.Add(movementOverride);
    }

    /// <summary>
    /// Same replace-then-append rule as AddOrReplaceSpecialOverride, applied to action data and
    /// keyed on the exact runtime type.
    /// </summary>
    public void AddOrReplaceActionOverride(ActionData actionOverride)
    {
        BodyComponentNPC.s_actionDataIterator = this.m_ActionOverrides.GetEnumerator();
        while (BodyComponentNPC.s_actionDataIterator.MoveNext())
        {
            ActionData current = BodyComponentNPC.s_actionDataIterator.Current;
            if (current.GetType() == actionOverride.GetType())
            {
                this.m_ActionOverrides.Remove(current);
                break;
            }
        }
        this.m_ActionOverrides.Add(actionOverride);
    }

    /// <summary>
    /// Parents this body under a platform's box collider so it rides along with it. Nothing happens
    /// if it is already on that platform or while a teleporter is affecting the body; otherwise any
    /// previous platform is dropped first.
    /// </summary>
    public void AttachToPlatform(UnityEngine.BoxCollider platform)
    {
        if (this.m_platform == platform)
        {
            return;
        }
        if (this.m_teleporterAffectingMe != null)
        {
            return;
        }
        if (this.m_platform)
        {
            this.DetachFromPlatform();
        }
        UnityEngine.Transform platformTransform = platform.transform;
        // Only a platform transform with exactly unit local scale becomes the parent.
        // Vector3.Equals compares components exactly, so a scale of 1.0001 also fails and leaves
        // the body unparented.
        if (platformTransform.localScale.Equals(Vector3.one))
        {
            this.m_platform = platform;
            base.transform.SetParent(platformTransform, true);
        }
        else
        {
            this.DetachFromPlatform();
        }
    }

    public bool IsStandingOnMovingPlatform()
    {
        // True whenever a platform collider is recorded; the collider itself is not checked for
        // motion.
        return null != this.m_platform;
    }

    /// <summary>
    /// Decides whether a body parented to a platform still stands on it, using three tests in turn.
    /// First the feet are tested against the box with the step offset and this step's vertical
    /// travel. Failing that, a terrain-layer ray from under the feet toward the platform centre
    /// that hits some other collider means the body is off. Otherwise the feet point is pushed
    /// horizontally toward the centre by the effective radius, so a body overhanging the edge by
    /// less than its radius still counts as on.
    /// </summary>
    private bool IsStillOnPlatformBounds(float deltaSeconds)
    {
        if (null == this.m_platform)
        {
            return false;
        }
        Vector3 bodyFeetPosition = this.GetBodyFeetPosition();
        Bounds bounds = this.m_platform.bounds;
        if (UtilityMethods.AreFeetReasonablyOnBoxCollider(bodyFeetPosition, this.m_charController.stepOffset, this.GetCurrentVelocity().y * deltaSeconds, bounds))
        {
            return true;
        }
        // Lowers the ray origin by the platform's half-height before casting toward its centre.
        bodyFeetPosition.y -= bounds.extents.y;
        Vector3 center = this.m_platform.bounds.center;
        Vector3 direction = center - bodyFeetPosition;
        RaycastHit raycastHit;
        // The ray length is the distance to the centre, so only colliders lying between the feet
        // and the platform centre can cause a false result here.
        if (Physics.Raycast(bodyFeetPosition, direction, out raycastHit, direction.magnitude, WorldManager.s_terrainLayerMask) && raycastHit.collider != this.m_platform)
        {
            return false;
        }
        // Zeroing y before Normalize keeps the nudge horizontal; for example, with radius 0.5 and
        // the centre due east, the probe moves 0.5 east. If the centre is straight below, the
        // flattened vector is zero and the probe stays put.
        direction.y = 0f;
        direction.Normalize();
        direction *= this.GetEffectiveRadius();
        bodyFeetPosition += direction;
        return bounds.Contains(bodyFeetPosition);
    }

    /// <summary>
    /// Unparents to the scene root while keeping world position, and zeroes falling speed so any
    /// fall restarts from rest. Does nothing when no platform is recorded, so callers in movement
    /// and teleport code call it freely.
    /// </summary>
    private void DetachFromPlatform()
    {
        if (null != this.m_platform)
        {
            base.transform.SetParent(null, true);
            this.m_platform = null;
            this.m_fallingVelocity = 0f;
        }
    }

    /// <summary>
    /// Read by throw code outside this class; the default is 1.
    /// </summary>
    public float GetThrowStrengthMultiplier()
    {
        return this.m_throwStrengthMultiplier;
    }

    /// <summary>
    /// A negative hover multiplier, the default -1, means unset and falls back to the general throw
    /// multiplier. Zero counts as set and is returned as is.
    /// </summary>
    public float GetThrowStrengthMultiplierForHover()
    {
        if (this.m_throwStrengthMultiplierForHover < 0f)
        {
            return this.m_throwStrengthMultiplier;
        }
        return this.m_throwStrengthMultiplierForHover;
    }

    /// <summary>
    /// An infected creature is cleared to Vulnerable, while a Carrier keeps its status. The
    /// creature is sent home only if it is alive and well, can navigate, and no teleport is in
    /// progress on it.
    /// </summary>
    public void OnPlayerReset()
    {
        if (this.m_parasiteStatus == ParasiteStatus.Infected)
        {
            this.SetParasiteStatus(ParasiteStatus.Vulnerable);
        }
        if (this.IsAliveAndWell() && this.CanNavigate() && this.CanBeSafelySummoned())
        {
            this.TeleportToSpawnPoint();
        }
    }

    /// <summary>
    /// Without a CharacterController the transform origin is returned. Otherwise the result starts
    /// at the controller's world bounds centre and moves along the body's up axis by 0.42 of the
    /// controller height; for height 2 that is 0.84 units above the centre.
    /// </summary>
    public override Vector3 GetHeadPosition()
    {
        Vector3 result = base.transform.position;
        if (null != this.m_charController)
        {
            result = this.m_charController.bounds.center;
            result += base.transform.up * 0.42f * this.m_charController.height;
        }
        return result;
    }

    /// <summary>
    /// Parasite state transition: it returns early on no change, tears down what the old state
    /// created, stores the new state, then builds what the new state needs. Only Infected has side
    /// effects: a looping effect, a looping audio cue, a parasite attachment parented to its
    /// socket, and a damage timer reset to 0. The riding box is detached during the change and
    /// reattached at the end.
    /// </summary>
    public void SetParasiteStatus(ParasiteStatus parasiteStatus)
    {
        if (this.m_parasiteStatus == parasiteStatus)
        {
            return;
        }
        // Unparents the riding box while attachments under the body change;
        // OverlayChangePostparation at the end restores its recorded parent.
        this.OverlayChangePreparation();
        GlobalManagers instance = GlobalManagers.GetInstance();
        TMCConfigAudio audioConfigPrefab = instance.m_globalInfoComponent.m_audioConfigPrefab;
        NPCManager nPCManager = instance.m_NPCManager;
        switch (this.m_parasiteStatus)
        {
            case ParasiteStatus.Vulnerable:
                break;
            case ParasiteStatus.Carrier:
                break;
            case ParasiteStatus.Infected:
                // Leaving Infected stops the effect, the loop cue and the attachment that entering
                // it created.
                FXManager.StopEffect(this.m_infectedEffectInstance);
                this.m_infectedEffectInstance = null;
                if (this.m_infectedLoopAudioInstance)
                {
                    this.m_infectedLoopAudioInstance.Stop(false);
                }
                if (this.m_parasiteAttachmentInstance)
                {
                    // Unparented before Destroy because Destroy only takes effect at the end of
                    // the frame; unparenting removes the object from the body's hierarchy at once.
                    this.m_parasiteAttachmentInstance.transform.SetParent(null);
                    UnityEngine.Object.Destroy(this.m_parasiteAttachmentInstance);
                    this.m_parasiteAttachmentInstance = null;
                }
                break;
            default:
                break;
        }
        this.m_parasiteStatus = parasiteStatus;
        switch (parasiteStatus)
        {
            case ParasiteStatus.Vulnerable:
                break;
            case ParasiteStatus.Carrier:
                break;
            case ParasiteStatus.Infected:
                // Stops any leftover effect instance before starting a new one, so an old instance
                // is not left running.
                FXManager.StopEffect(this.m_infectedEffectInstance);
                this.m_infectedEffectInstance = FXManager.PlayEffect(base.gameObject, this.m_infectedEffect);
                // A timer of 0 means UpdateParasite's first countdown goes negative straight away,
                // so the first damage tick lands on the next update.
                this.m_parasiteTimer = 0f;
                // Started with looping on; it is stopped only when the status leaves Infected.
                this.m_infectedLoopAudioInstance = SECTR_AudioSystem.Play(audioConfigPrefab.m_parasiteLoopCue, base.transform, Vector3.zero, true);
                if (this.m_parasiteAttachmentInstance)
                {
                    this.m_parasiteAttachmentInstance.transform.SetParent(null);
                    UnityEngine.Object.Destroy(this.m_parasiteAttachmentInstance);
                }
                // Spawned at the socket's world pose and then parented to the socket so it follows
                // the body.
                this.m_parasiteAttachmentInstance = (UnityEngine.Object.Instantiate(nPCManager.m_parasiteAttachment, this.m_bodySockets.m_parasiteAttachmentPoint.position, this.m_bodySockets.m_parasiteAttachmentPoint.rotation) as GameObject);
                this.m_parasiteAttachmentInstance.transform.SetParent(this.m_bodySockets.m_parasiteAttachmentPoint);
                break;
            default:
                break;
        }
        this.OverlayChangePostparation();
    }

    /// <summary>
    /// While Infected, deals one damage tick per second of scaled time: the timer counts down and,
    /// once below zero, resets to 1. Damage is the ceiling of max health times the configured
    /// per-second fraction; for example, max health 30 at 0.05 gives ceil(1.5) = 2. A frame longer
    /// than one second still yields a single tick. The damage has no perpetrator and type Parasite.
    /// </summary>
    private void UpdateParasite(float deltaSeconds)
    {
        switch (this.m_parasiteStatus)
        {
            case ParasiteStatus.Vulnerable:
                break;
            case ParasiteStatus.Carrier:
                break;
            case ParasiteStatus.Infected:
                this.m_parasiteTimer -= deltaSeconds;
                if (this.m_parasiteTimer < 0f)
                {
                    this.m_parasiteTimer = 1f;
                    int parasiteDamage = Mathf.CeilToInt(this.GetMaxHealth() * GlobalManagers.GetInstance().m_globalInfoComponent.m_abilitiesConfigPrefab.m_percentageParasiteDamagePerSecond);
                    this.TakeDamage(parasiteDamage, null, DamageType.Parasite, Vector3.zero, 0f);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Linear scan of the acquired inventory using SpecialAttribute.IsOfSameType. Intrinsic
    /// attributes in m_intrinsicSpecialAttributes are not consulted.
    /// </summary>
    public bool HasSpecialAttribute(SpecialData specialData)
    {
        bool result = false;
        this.m_specialAttributeIterator = this.m_specialAttributeInventory.GetEnumerator();
        while (this.m_specialAttributeIterator.MoveNext())
        {
            SpecialAttribute current = this.m_specialAttributeIterator.Current;
            if (current.IsOfSameType(specialData))
            {
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Matches the exact runtime type, so an attribute of a subclass of T is not returned. Gives
    /// null, the default for a reference type, when nothing matches. Only the acquired inventory is
    /// searched.
    /// </summary>
    public T GetSpecialAttribute<T>() where T : SpecialAttribute
    {
        this.m_specialAttributeIterator = this.m_specialAttributeInventory.GetEnumerator();
        while (this.m_specialAttributeIterator.MoveNext())
        {
            SpecialAttribute current = this.m_specialAttributeIterator.Current;
            if (current.GetType() == typeof(T))
            {
                return current as T;
            }
        }
        return default(T);
    }

    /// <summary>
    /// Spawns the runtime attribute from its data, runs its acquire hook, and then stores it. The
    /// ref parameter is not reassigned; it only selects which list receives the new attribute.
    /// </summary>
    private void AddSpecialAttributeInternal(ref List<SpecialAttribute> listToAddTo, SpecialData sd)
    {
        SpecialAttribute specialAttribute = sd.SpawnSpecialAttribute(this);
        specialAttribute.OnSpecialAttributeAcquired();
        listToAddTo.Add(specialAttribute);
    }

    /// <summary>
    /// Adds nothing when an attribute of the same kind is already in the acquired inventory, so
    /// duplicates are dropped silently.
    /// </summary>
    public void AddSpecialAttribute(SpecialData specialData)
    {
        if (!this.HasSpecialAttribute(specialData))
        {
            this.AddSpecialAttributeInternal(ref this.m_specialAttributeInventory, specialData);
        }
    }

    /// <summary>
    /// Runs the unacquire hook of every acquired attribute before clearing the list, so each one
    /// can undo its effect while still stored. Intrinsic attributes are left in place.
    /// </summary>
    public void RemoveAllSpecials()
    {
        this.m_specialAttributeIterator = this.m_specialAttributeInventory.GetEnumerator();
        while (this.m_specialAttributeIterator.MoveNext())
        {
            SpecialAttribute current = this.m_specialAttributeIterator.Current;
            current.OnSpecialAttributeUnacquired();
        }
        this.m_specialAttributeInventory.Clear();
    }

    /// <summary>
    /// Removes only the first matching attribute, after its unacquire hook runs; the loop breaks
    /// right after Remove, so the enumerator of the modified list is not advanced again.
    /// </summary>
    public void RemoveSpecialAttribute(SpecialData specialData)
    {
        this.m_specialAttributeIterator = this.m_specialAttributeInventory.GetEnumerator();
        while (this.m_specialAttributeIterator.MoveNext())
        {
            SpecialAttribute current = this.m_specialAttributeIterator.Current;
            if (current.IsOfSameType(specialData))
            {
                current.OnSpecialAttributeUnacquired();
                this.m_specialAttributeInventory.Remove(current);
                break;
            }
        }
    }

    public CreatureVoice GetVoice()
    {
        return this.m_creatureVoice;
    }

    /// <summary>
    /// Identity comes from the creature's own behaviour component, not from a group-think owner
    /// that may be driving it.
    /// </summary>
    public override GroupID GetSelfIdentifierFromBody()
    {
        return this.m_selfBehaviorComCreature.GetSelfIdentifierFromBehavior();
    }

    /// <summary>
    /// The name is shown exactly when the noun can be taken, that is, when the creature is not
    /// flagged immune to external noun taking.
    /// </summary>
    public override bool ShouldDisplayName()
    {
        return this.CanHaveNounTaken();
    }

    public override bool CanHaveNounTaken()
    {
        return !this.m_ImmuneToExternalNounTaking;
    }

    /// <summary>
    /// While set, GetMovementSpeed caps the result at kWalkingSpeed.
    /// </summary>
    public void ForceWalkingSpeed(bool wantWalkingSpeed)
    {
        this.m_isForcedToUseWalkingSpeed = wantWalkingSpeed;
    }

    /// <summary>
    /// A failed path only requests a trap check; UpdateTrapChecking decides on the next frame
    /// update.
    /// </summary>
    public void OnPathfindFailure()
    {
        this.InduceTrapCheck();
    }

    /// <summary>
    /// Brain multiplier times the mode's base speed, capped at kWalkingSpeed (1) while forced to
    /// walk. For example, multiplier 1.5 and base speed 4 give 6, or 1 when forced. Without a
    /// movement mode the result is 0.
    /// </summary>
    public float GetMovementSpeed()
    {
        if (this.m_movementMode == null)
        {
            return 0f;
        }
        float movementSpeed = this.m_brain.GetMovementSpeedMultiplier() * this.m_movementMode.GetMovementModeSpeed();
        if (this.m_isForcedToUseWalkingSpeed)
        {
            movementSpeed = Mathf.Min(BodyComponentNPC.kWalkingSpeed, movementSpeed);
        }
        return movementSpeed;
    }

    /// <summary>
    /// Fraction from 0 to 1 of the mode's base speed reached by the current velocity, with faster
    /// speeds clamped to 1; for example, speed 2 against base 4 gives 0.5. Brain multipliers play
    /// no part here, and Mathf.InverseLerp returns 0 when the base speed is 0.
    /// </summary>
    public float GetMovementSpeedPercent()
    {
        if (this.m_movementMode == null)
        {
            return 0f;
        }
        float currentSpeed = this.GetCurrentVelocity().magnitude;
        float movementModeSpeed = this.m_movementMode.GetMovementModeSpeed();
        if (currentSpeed > movementModeSpeed)
        {
            currentSpeed = movementModeSpeed;
        }
        return Mathf.InverseLerp(0f, movementModeSpeed, currentSpeed);
    }

    /// <summary>
    /// One-time setup: caches components, makes sure a CharacterController exists, wakes the
    /// behaviour component, starts the body FSM, adds the brain, snapshots renderer materials and
    /// builds the damage multiplier lookup. The controller's original height and centre are
    /// recorded here because PrepareCollisionForThrow shrinks them and ResetCollisionAfterThrow
    /// restores these stored values.
    /// </summary>
    protected override void AwakeBody()
    {
        this.m_storedMovement = 0f;
        this.m_creatureVoice = new CreatureVoice(this);
        // The random green channel gives each creature's group-think beam its own tint, anywhere
        // from magenta (0) to white (1).
        this.m_groupThinkBeamColor = new UnityEngine.Color(1f, UnityEngine.Random.Range(0f, 1f), 1f, 1f);
        this.m_Animator = base.GetComponent<Animator>();
        this.m_damageDecalScript = base.GetComponent<DamageSplatter>();

        if (null != this.m_Animator)
        {
            // Root motion is off, so only this code moves the transform, and Normal update mode
            // runs the animator in step with scaled time.
            this.m_Animator.applyRootMotion = false;
            this.m_Animator.updateMode = AnimatorUpdateMode.Normal;
        }
        this.m_animTreeDriver.InitializeAnimDriver(this.m_Animator);
        // With no controller assigned, one is created in place of any existing collider: the
        // collider's world centre becomes the controller's local centre, the collider is
        // destroyed, and a tiny 0.05 radius and height with step offset 1 are used.
        if (null == this.m_charController)
        {
            UnityEngine.Vector3 center = Vector3.zero;
            float defaultRadius = 0.05f;
            float defaultHeight = 0.05f;
            if (null != base.collider)
            {
                UnityEngine.Bounds bounds = base.collider.bounds;
                center = UtilityMethods.ConvertPositionFromWorldToLocal(bounds.center, base.transform);
                UnityEngine.Object.Destroy(base.collider);
            }
            this.m_charController = base.gameObject.AddComponent<CharacterController>();
            this.m_charController.center = center;
            this.m_charController.radius = defaultRadius;
            this.m_charController.height = defaultHeight;
            this.m_charController.stepOffset = 1f;
        }
        this.m_startingStepOffset = this.m_charController.stepOffset;
        // Height is raised to at least the radius; for example, radius 0.5 with height 0.3 becomes
        // 0.5.
        this.m_charController.height = Mathf.Max(this.m_charController.height, this.m_charController.radius);
        this.m_originalControllerHeight = this.m_charController.height;
        this.m_originalControllerCenter = this.m_charController.center;
        // A kinematic rigidbody without gravity leaves movement to the CharacterController.
        if (null != base.rigidbody)
        {
            base.rigidbody.isKinematic = true;
            base.rigidbody.useGravity = false;
        }
        // Ensures the creature's own behaviour component exists and wakes it; it also starts as
        // the cached capabilities source, so no group-think owner drives the body until the first
        // UpdateBodyDerived.
        this.m_selfBehaviorComCreature = UtilityMethods.EnsureComponent<BehaviorComCreature>(base.gameObject);
        this.m_selfBehaviorComCreature.AwakeBehavior();
        this.m_cachedBehaviorCapabilities = this.m_selfBehaviorComCreature;
        // The ten states are handed to the FSM in this order; the FSM's field initializer supplies
        // an Idle request as the starting state.
        List<IFSMStateInterface> bodyStates = new List<IFSMStateInterface>();
        bodyStates.Add(this.m_bodyStateIdle);
        bodyStates.Add(this.m_bodyStateHop);
        bodyStates.Add(this.m_bodyStateMeleeAttack);
        bodyStates.Add(this.m_bodyStateRangedAction);
        bodyStates.Add(this.m_bodyStateHitReaction);
        bodyStates.Add(this.m_bodyStateTrapped);
        bodyStates.Add(this.m_bodyStateBeingCarried);
        bodyStates.Add(this.m_bodyStateBeingMindSwapped);
        bodyStates.Add(this.m_bodyStateGhosted);
        bodyStates.Add(this.m_bodyStateScripted);
        this.m_creatureBodyFSM.InitAndStartBodyFSM(this, bodyStates);
        this.m_brain = UtilityMethods.EnsureComponent<BrainComponentAI>(base.gameObject);
        this.m_desiredUpAxis = Vector3.up;
        this.m_skinnedRenderers = base.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        // Arrays are sized only when a mesh renderer is set; without one, m_OriginalMaterials
        // keeps its empty initializer and the copy loop below is skipped.
        if (null != this.m_meshRenderer)
        {
            this.m_OriginalMaterials = new UnityEngine.Material[this.m_meshRenderer.sharedMaterials.Length];
            this.m_OriginalShaders = new UnityEngine.Shader[this.m_meshRenderer.sharedMaterials.Length];
        }
        int materialCount = this.m_OriginalMaterials.Length;
        if (materialCount != 0)
        {
            this.m_SelectedMaterials = new UnityEngine.Material[materialCount];
            for (int i = 0; i < materialCount; i++)
            {
                this.m_OriginalMaterials[i] = this.m_meshRenderer.sharedMaterials[i];
                this.m_OriginalShaders[i] = this.m_OriginalMaterials[i].shader;
                // Each slot gets its own new Material built from the shader found by name, so the
                // selected materials are not shared between creatures.
                this.m_SelectedMaterials[i] = new UnityEngine.Material(UnityEngine.Shader.Find("Custom/SketchSelected"));
            }
        }
        this.m_currentlyBeingThrownOrCarried = false;
        this.m_currentlyHasPlayerAsAlly = false;
        this.m_playerAllegianceColor = Color.red;
        this.m_trapCheckPending = false;
        // With no starting pose clip, the pose hold is released at once, so IsPlanted, IsSentient
        // and GetStartingPose ignore it.
        if (null == this.m_startingPose)
        {
            this.m_holdStartingPose = false;
        }
        // Builds the lookup from the serialized list; Dictionary.Add throws if the list holds two
        // entries for the same damage type.
        this.m_damageMultipliersIterator = this.m_damageMultipliers.GetEnumerator();
        while (this.m_damageMultipliersIterator.MoveNext())
        {
            DamageMultiplier current = this.m_damageMultipliersIterator.Current;
            this.m_damageMultiplierLookup.Add(current.m_damageType, current.m_multiplier);
        }
    }

    /// <summary>
    /// Second setup pass. It starts behaviour, measures the pickup carry radius from child
    /// colliders, finds the riding box, registers with the world and NPC managers, and initialises
    /// the brain. A creature at zero health is ghosted unless a save is being restored. It also
    /// spawns intrinsic specials, prepares sockets, and queues a behaviour init and a collidability
    /// refresh for later updates.
    /// </summary>
    protected override void StartBody()
    {
        this.m_selfBehaviorComCreature.StartBehavior();
        this.m_pickupCarryRadius = 0f;
        this.m_playerIsRidingMeLikeAPony = false;
        this.m_receptiveToMounting = false;
        UnityEngine.Collider[] childColliders = base.GetComponentsInChildren<UnityEngine.Collider>();
        int colliderCount = childColliders.Length;
        for (int i = 0; i < colliderCount; i++)
        {
            UnityEngine.Collider collider = childColliders[i];
            // Reports, through UtilityMethods.Assert, any child collider that is disabled at
            // startup.
            UtilityMethods.Assert(collider.enabled, "Disabled colliders detected upon startup, which can cause problems with Pickup", base.gameObject);
            BoxCollider boxCollider = collider as UnityEngine.BoxCollider;
            if (null != boxCollider)
            {
                // Trigger boxes carrying a PlayMaker FSM are skipped entirely: they neither become
                // the riding box nor count toward the carry radius.
                if (boxCollider.isTrigger)
                {
                    if (null != boxCollider.GetComponent<PlayMakerFSM>())
                    {
                        continue;
                    }
                }
                // The box named with the creature-box identifier becomes the riding box, and its
                // parent is remembered so OverlayChangePostparation can put it back. If several
                // boxes match, the last one found wins.
                if (boxCollider.name.Equals(TMCStrings.CREATURE_BOX_IDENTIFIER))
                {
                    this.m_ridingBox = boxCollider;
                    this.m_ridingBoxParent = boxCollider.transform.parent;
                }
            }
            // Carry radius is the largest world-space z half-extent among the counted colliders;
            // extents of 0.3 and 0.7 give 0.7.
            if (collider.bounds.extents.z > this.m_pickupCarryRadius)
            {
                this.m_pickupCarryRadius = collider.bounds.extents.z;
            }
        }
        GlobalManagers instance = GlobalManagers.GetInstance();
        instance.m_WorldManager.RegisterBody(this);
        instance.m_NPCManager.RegisterNPCBody(this);
        this.m_brain.InitBrain();
        // During a save restore this is skipped, and PostLoadBodyDerived decides ghosting from the
        // saved flags instead.
        if (this.GetCurrentHealth() == 0 && !instance.m_SaveLoadManager.IsRestoringSceneFromSaveFile())
        {
            this.BecomeGhosted(null, true);
        }
        // Behaviours are initialised in the next UpdateBodyDerived, after that pass has worked out
        // which behaviour source applies.
        this.m_behaviorsNeedInitializing = true;
        this.m_specialDataIterator = this.m_intrinsicSpecialData.GetEnumerator();
        while (this.m_specialDataIterator.MoveNext())
        {
            SpecialData current = this.m_specialDataIterator.Current;
            // Intrinsic specials go to their own list, so HasSpecialAttribute,
            // RemoveSpecialAttribute and RemoveAllSpecials do not touch them.
            this.AddSpecialAttributeInternal(ref this.m_intrinsicSpecialAttributes, current);
        }
        this.m_bodySockets.InitBodySockets(this);
        this.InduceCollidabilityRefresh();
        // An empty ID means no platform was saved; PostLoadBodyDerived checks its length.
        this.m_savedPlatformID = string.Empty;
        this.m_savedPlatformOffset = Vector3.zero;
    }

    /// <summary>
    /// Returns the pose clip only while the pose is still held; after RelaxStartingPose, for
    /// example on teleport or a tractor beam hit, it returns null.
    /// </summary>
    public AnimationClip GetStartingPose()
    {
        if (!this.m_holdStartingPose)
        {
            return null;
        }
        return this.m_startingPose;
    }

    /// <summary>
    /// Once released, the hold stays off unless a save load reads it back as true.
    /// </summary>
    public void RelaxStartingPose()
    {
        this.m_holdStartingPose = false;
    }

    protected override void FirstUpdate()
    {
    }

    /// <summary>
    /// Blends the renderer's _Allegiance colour toward red for Enemy, green for Ally or yellow
    /// otherwise. The blend weight is the elapsed unscaled time capped at 1, so with 0.016 s frames
    /// the colour closes about 1.6% of the remaining gap per frame. When the ally flag flips,
    /// collidability with the player is refreshed, because DoRefreshCollidability lets allies pass
    /// through the player.
    /// </summary>
    private void SetBodyAllegiance(TMCAllegiance allegiance, float unscaledTime)
    {
        Color allegianceColor = Color.yellow;
        bool isAlly = false;
        switch (allegiance)
        {
            case TMCAllegiance.Enemy:
                allegianceColor = Color.red;
                break;
            case TMCAllegiance.Ally:
                isAlly = true;
                allegianceColor = Color.green;
                break;
            default:
                break;
        }
        float t = Mathf.Min(unscaledTime, 1f);
        this.m_playerAllegianceColor = Color.Lerp(this.m_playerAllegianceColor, allegianceColor, t);
        // Accessing renderer.material gives this renderer its own material instance, so the colour
        // change does not spread to other creatures sharing the asset.
        this.m_meshRenderer.material.SetColor("_Allegiance", this.m_playerAllegianceColor);
        this.m_bodySockets.EnsureProperAllegianceColors(this.m_playerAllegianceColor);
        if (this.m_currentlyHasPlayerAsAlly != isAlly)
        {
            this.m_currentlyHasPlayerAsAlly = isAlly;
            this.InduceCollidabilityRefresh();
        }
    }

    /// <summary>
    /// Detaches the riding box from the hierarchy; OverlayChangePostparation puts it back under the
    /// parent recorded in StartBody. Callers bracket attachment changes with this pair.
    /// </summary>
    public override void OverlayChangePreparation()
    {
        if (null != this.m_ridingBox)
        {
            this.m_ridingBox.transform.SetParent(null);
        }
    }

    /// <summary>
    /// Restores the riding box under the parent recorded in StartBody.
    /// </summary>
    public override void OverlayChangePostparation()
    {
        if (null != this.m_ridingBox)
        {
            this.m_ridingBox.transform.SetParent(this.m_ridingBoxParent);
        }
    }

    /// <summary>
    /// Resets the _Fireproof float to 0 on each skinned renderer, skipping null entries.
    /// InitializeBehaviors runs this before the specials are applied, so a special can set the
    /// value again.
    /// </summary>
    private void InitializeSpecialOverlays()
    {
        int i = 0;
        int rendererCount = this.m_skinnedRenderers.Length;
        while (i < rendererCount)
        {
            SkinnedMeshRenderer skinnedMeshRenderer = this.m_skinnedRenderers[i];
            if (null != skinnedMeshRenderer)
            {
                skinnedMeshRenderer.material.SetFloat("_Fireproof", 0f);
            }
            i++;
        }
    }

    /// <summary>
    /// Reapplies the current behaviour source. Action and movement are replaced only when their
    /// data type differs, overlays are reset before specials reapply, and the brain is reset
    /// without a full wipe. Sockets, the infected effect and group-think propagation are then
    /// refreshed, all between the riding box detach and reattach.
    /// </summary>
    private void InitializeBehaviors()
    {
        this.OverlayChangePreparation();
        this.m_intendedAbilityTarget = null;
        this.SetActionAbility(this.m_cachedBehaviorCapabilities.m_actionData);
        this.SetMovementMode(this.m_cachedBehaviorCapabilities.m_movementData);
        this.InitializeSpecialOverlays();
        this.m_cachedBehaviorCapabilities.InitializeSpecialsOnBody(this);
        this.m_brain.ResetBrain(false);
        // A running infected effect is stopped and started again; a body with no effect instance
        // is left without one.
        if (null != this.m_infectedEffectInstance)
        {
            FXManager.StopEffect(this.m_infectedEffectInstance);
            this.m_infectedEffectInstance = FXManager.PlayEffect(base.gameObject, this.m_infectedEffect);
        }
        // The sentience socket shows only while the body has an action or a movement mode and no
        // held starting pose.
        if (null != this.m_bodySockets.m_sentienceAttachmentSocket)
        {
            bool active = this.IsSentient();
            this.m_bodySockets.m_sentienceAttachmentSocket.gameObject.SetActive(active);
        }
        if (this.IsGhosted())
        {
            this.m_bodySockets.OnBodySocketsDrained();
        }
        else
        {
            this.m_bodySockets.OnBodySocketsFilled();
        }
        this.EnsureGroupthinkPropagation();
        this.OverlayChangePostparation();
        this.m_bodySockets.EnsureProperAllegianceColors(this.m_playerAllegianceColor);
    }

    /// <summary>
    /// Only the live group-think owner of its own group asks NPCManager to refresh the creatures
    /// that follow it; any other creature does nothing here.
    /// </summary>
    private void EnsureGroupthinkPropagation()
    {
        GlobalManagers instance = GlobalManagers.GetInstance();
        BehaviorComCreature aliveAndWellGroupThinkOwner = instance.m_NPCManager.GetAliveAndWellGroupThinkOwner(this.m_selfBehaviorComCreature.GetSelfIdentifierFromBehavior() as GroupIDCreature);
        if (this.m_selfBehaviorComCreature == aliveAndWellGroupThinkOwner)
        {
            instance.m_NPCManager.RefreshGroupThinkSubjects(this);
        }
    }

    /// <summary>
    /// A carried body is not grounded. Otherwise the controller's isGrounded flag counts, or a
    /// grace counter from ApplyMovement: a grounded move sets it to 1 and each later move that is
    /// not grounded decrements it, so one ungrounded move is tolerated.
    /// </summary>
    public override bool IsOnGround()
    {
        return !this.m_isBeingCarriedByPlayer && (this.m_charController.isGrounded || this.m_numStepsUntilConsideredOffGround > 0);
    }

    /// <summary>
    /// Ticks both the acquired and the intrinsic specials with the same two flags: whether the body
    /// was alive and well last frame, and a forward flag that is false only when the body was not
    /// alive last frame and is ghosted now.
    /// </summary>
    private void UpdateBodySpecials(float scaledDeltaSeconds)
    {
        bool wasAliveAndWell = this.WasAliveAndWellLastFrame();
        bool forwardToSpecialRecipient = wasAliveAndWell || !this.IsGhosted();

        this.m_specialAttributeIterator = this.m_specialAttributeInventory.GetEnumerator();
        while (this.m_specialAttributeIterator.MoveNext())
        {
            SpecialAttribute current = this.m_specialAttributeIterator.Current;
            current.UpdateSpecialAttribute(scaledDeltaSeconds, wasAliveAndWell, forwardToSpecialRecipient);
        }

        this.m_specialAttributeIterator = this.m_intrinsicSpecialAttributes.GetEnumerator();
        while (this.m_specialAttributeIterator.MoveNext())
        {
            SpecialAttribute intrinsicAttribute = this.m_specialAttributeIterator.Current;
            intrinsicAttribute.UpdateSpecialAttribute(scaledDeltaSeconds, wasAliveAndWell, forwardToSpecialRecipient);
        }
    }

    /// <summary>
    /// Main per-frame pass, in a fixed order. The behaviour source is resolved and behaviours
    /// rebuilt if it changed; LOD dormancy can then end the frame early. Otherwise specials,
    /// ability, movement, voice and brain update, allegiance and rotation are set when not carried,
    /// and trap, parasite and death checks run before the FSM ticks. m_creatureCanMove gates
    /// translation in FixedUpdateBodyDerived.
    /// </summary>
    protected override void UpdateBodyDerived(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused)
    {
        // Cleared first, so a paused, dormant, carried or planted frame leaves the next physics
        // step with no translation.
        this.m_creatureCanMove = false;
        if (isWorldPaused)
        {
            return;
        }
        BehaviorComCreature behaviorCapabilities = this.CalculateBehaviorCapabilities();
        // A new source makes the brain think again and forces the behaviour rebuild just below.
        if (behaviorCapabilities != this.m_cachedBehaviorCapabilities)
        {
            this.m_cachedBehaviorCapabilities = behaviorCapabilities;
            this.m_brain.InduceThink();
            this.m_behaviorsNeedInitializing = true;
        }
        if (this.m_behaviorsNeedInitializing)
        {
            this.InitializeBehaviors();
            this.m_behaviorsNeedInitializing = false;
        }
        // While another creature's behaviour drives this one, a beam is drawn to that owner; once
        // control returns, an existing beam is hidden.
        if (this.m_cachedBehaviorCapabilities != this.m_selfBehaviorComCreature)
        {
            this.UpdateGroupThinkFX(this.m_cachedBehaviorCapabilities.GetOwningBody() as BodyComponentNPC);
        }
        else if (this.m_GroupThinkFX != null)
        {
            this.m_GroupThinkFX.gameObject.SetActive(false);
        }

        // Distance feeds the LOD, which may put the creature to sleep and end this update before
        // specials, brain and FSM run.
        this.m_distanceFromPlayer = (WorldManager.s_PlayerBody.transform.position - base.transform.position).magnitude;
        this.m_creatureLOD.EvaluateAndUpdate(this.m_wasVisibleLastFrame, this.m_distanceFromPlayer, this.m_brain, scaledDeltaSeconds);
        if (this.m_creatureLOD.IsDormant())
        {
            return;
        }

        this.UpdateBodySpecials(scaledDeltaSeconds);
        if (this.m_actionAbility != null)
        {
            this.CheckForAbilityUsageRequest();
            this.m_actionAbility.UpdateActionWhileAttached(scaledDeltaSeconds);
        }
        if (this.m_movementMode != null)
        {
            this.m_movementMode.UpdateMovementMode();
        }
        GlobalManagers instance = GlobalManagers.GetInstance();
        this.m_creatureVoice.UpdateCreatureVoiceLogic(scaledDeltaSeconds);
        this.m_brain.UpdateBrain(scaledDeltaSeconds);
        if (!this.m_isBeingCarriedByPlayer)
        {
            TMCAllegiance allegiance = this.m_cachedBehaviorCapabilities.DetermineAllegianceToHero();
            this.SetBodyAllegiance(allegiance, unscaledDeltaSeconds);
            // On the frame the body enters the trapped state, teleporter pickup, movement intent
            // and rotation are skipped; the flag is cleared near the end of this method.
            if (!this.m_enteringTrappedState)
            {
                instance.m_NPCManager.CheckForTeleporterAcquisition(this);
                BodyState currentBodyState = this.m_creatureBodyFSM.GetCurrentBodyState();
                // Planted bodies keep m_creatureCanMove false and do not rotate.
                if (currentBodyState != null && !this.IsPlanted())
                {
                    this.m_velocityIntentionInWorldSpace = currentBodyState.GetVelocityIntention();
                    this.m_creatureCanMove = true;
                    // In the air, the remembered ground normal eases back toward world up at up to
                    // pi radians per second, or snaps to up while the player rides this creature.
                    if (!this.IsOnGround())
                    {
                        if (this.IsBeingRiddenLikeAPonyByThePlayer())
                        {
                            this.m_lastGroundNormal = Vector3.up;
                        }
                        else
                        {
                            this.m_lastGroundNormal = Vector3.RotateTowards(this.m_lastGroundNormal, Vector3.up, Mathf.PI * scaledDeltaSeconds, 0f);
                        }
                    }
                    if (!this.m_alwaysUpright)
                    {
                        // 6.2831855 is two pi, so the body's up axis tilts toward the ground
                        // normal at up to one full turn per second.
                        float max_angle_delta = 6.2831855f * scaledDeltaSeconds;
                        this.m_desiredUpAxis = Vector3.RotateTowards(this.m_desiredUpAxis, this.m_lastGroundNormal, max_angle_delta, 0f);
                    }

                    // A thrown or carried body keeps its current rotation instead of the state's
                    // intended one.
                    Quaternion intendedRotation = (!this.m_currentlyBeingThrownOrCarried) ? currentBodyState.GetIntendedBodyRotation() : base.transform.rotation;
                    this.DoBodyRotation(intendedRotation, scaledDeltaSeconds);
                }
            }
            Vector3 lookPos = Vector3.zero;
            // Head look is applied only for a live, sentient body with a look bone whose brain
            // supplies a look point; every other case clears the focus.
            if (this.WasAliveAndWellLastFrame() &&
                null != this.m_bodySockets.m_lookBone &&
                this.IsSentient() &&
                this.m_brain.GetLookIntentionFromMovement(out lookPos))
            {
                this.m_bodySockets.SetLookFocus(lookPos);
            }
            else
            {
                this.m_bodySockets.ClearLookFocus();
            }
        }
        this.UpdateTrapChecking();
        this.UpdateParasite(scaledDeltaSeconds);
        // Deaths are resolved here at most once per frame, using the perpetrator and type from the
        // latest InduceDeathCheck. A body that is no longer alive and well, whether out of health
        // or trapped, barks, becomes a ghost and runs OnDeath. The flag is cleared even when the
        // body survived.
        if (this.m_pendingDeathCheck)
        {
            if (!this.IsAliveAndWell())
            {
                this.m_bodyStateHitReaction.PlayDeathBark();
                this.BecomeGhosted(this.m_pendingDeathPerp, false);
                this.OnDeath(this.m_pendingDeathPerp, this.m_pendingDeathDamageType);
            }
            this.m_pendingDeathCheck = false;
        }
        this.m_enteringTrappedState = false;
        this.m_creatureBodyFSM.TickFSM(scaledDeltaSeconds);
        this.m_bodySockets.UpdateBodySockets(scaledDeltaSeconds);
    }

    /// <summary>
    /// Cached by UpdateBodyDerived, which skips the update while the world is paused.
    /// </summary>
    public float GetDistanceFromPlayer()
    {
        return this.m_distanceFromPlayer;
    }

    /// <summary>
    /// Physics-step half of movement. A carried body is unparented from any platform and has its
    /// fall speed zeroed while the carrier positions it. Otherwise translation runs only if this
    /// frame's update allowed it, and it is skipped, along with the steps after it, while paused or
    /// for a scaled step under 0.01 s. A pending collidability refresh and the riding box update
    /// run unless the creature is dormant.
    /// </summary>
    protected override void FixedUpdateBodyDerived(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused)
    {
        if (this.m_isBeingCarriedByPlayer)
        {
            this.DetachFromPlatform();
            this.m_fallingVelocity = 0f;
        }
        else
        {
            if (isWorldPaused || scaledDeltaSeconds < 0.01f)
            {
                return;
            }
            if (this.m_creatureCanMove)
            {
                BodyState currentBodyState = this.m_creatureBodyFSM.GetCurrentBodyState();
                this.DoBodyTranslation(this.m_velocityIntentionInWorldSpace, currentBodyState, scaledDeltaSeconds);
            }
        }
        if (!this.m_creatureLOD.IsDormant())
        {
            // The pending flag stays set until DoRefreshCollidability succeeds, so a refresh
            // blocked by an inactive body or controller is retried on later steps.
            if (this.m_collidabilityRefreshPending && this.DoRefreshCollidability())
            {
                this.m_collidabilityRefreshPending = false;
            }
            this.UpdateRidingBox();
        }
    }

    /// <summary>
    /// Visible if the mesh is visible, the blood overlay is visible, or the sockets are doing a
    /// camera look; the LOD reads this value in the next update.
    /// </summary>
    protected override void CalculateBodyVisibility()
    {
        this.m_wasVisibleLastFrame = ((null != this.m_meshRenderer && this.m_meshRenderer.isVisible) || (null != this.m_VisibleBlood && this.m_VisibleBlood.renderer.isVisible) || this.m_bodySockets.IsDoingCameraLook());
    }

    /// <summary>
    /// Sockets get their late tick every time and are told whether to do their full work; the FSM's
    /// late tick is skipped while paused or dormant.
    /// </summary>
    protected override void LateUpdateBodyDerived(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused)
    {
        bool isPausedOrDormant = isWorldPaused || this.m_creatureLOD.IsDormant();
        this.m_bodySockets.LateUpdateBodySockets(scaledDeltaSeconds, !isPausedOrDormant);
        if (isPausedOrDormant)
        {
            return;
        }
        this.m_creatureBodyFSM.LateTickFSM(scaledDeltaSeconds);
    }

    /// <summary>
    /// Tells the killer's brain it scored a kill and the ally's brain that its ally died, then
    /// resolves the parasite: a Carrier may launch a revenge spore at the killer, and an Infected
    /// body spawns a parasite through NPCManager before being cleared to Vulnerable.
    /// </summary>
    public override void OnDeath(BodyComponentNPC perpetratorBody, DamageType causeOfDeath)
    {
        if (perpetratorBody)
        {
            BrainComponentAI brain = perpetratorBody.GetBrain();
            if (brain)
            {
                brain.ReceiveBrainStim(new BrainStimYouKilledMe(this));
            }
        }
        if (this.m_brain)
        {
            BodyComponentNPC allyBody = this.m_brain.GetAllyBody() as BodyComponentNPC;
            if (allyBody)
            {
                BrainComponentAI allyBrain = allyBody.GetBrain();
                if (allyBrain)
                {
                    allyBrain.ReceiveBrainStim(new BrainStimAllyDied(this, perpetratorBody));
                }
            }
        }
        switch (this.m_parasiteStatus)
        {
            case ParasiteStatus.Vulnerable:
                break;
            case ParasiteStatus.Carrier:
                this.CheckForParasiteRevenge(perpetratorBody, causeOfDeath);
                break;
            case ParasiteStatus.Infected:
                GlobalManagers.GetInstance().m_NPCManager.SpawnParasite(this);
                this.SetParasiteStatus(ParasiteStatus.Vulnerable);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// No revenge for a self-inflicted death or for deaths by Spore or Suicide. Otherwise the first
    /// parasite special in the acquired inventory plays its spore effect and fires one spore at the
    /// perpetrator; with no parasite special, nothing happens.
    /// </summary>
    private void CheckForParasiteRevenge(BodyComponentNPC perpetratorBody, DamageType causeOfDeath)
    {
        if (perpetratorBody == this)
        {
            return;
        }
        switch (causeOfDeath)
        {
            case DamageType.Spore:
            case DamageType.Suicide:
                break;
            default:
                this.m_specialAttributeIterator = this.m_specialAttributeInventory.GetEnumerator();
                while (this.m_specialAttributeIterator.MoveNext())
                {
                    SpecialAttribute current = this.m_specialAttributeIterator.Current;
                    if (current is SpecialAttributeParasite)
                    {
                        SpecialDataParasite specialDataParasite = current.m_specialData as SpecialDataParasite;
                        FXManager.PlayEffect(base.gameObject, specialDataParasite.m_sporeFX);
                        TMCProjectileParasiteSpore.SpawnParasiteSpore(this, perpetratorBody);
                        break;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Always false for immortal bodies and bodies flagged against swapping. As a victim, a body
    /// under group-think control cannot be swapped; the perpetrator side skips that test.
    /// </summary>
    public override bool CanHaveMindSwapped(bool isPerpetrator)
    {
        return this.m_canHaveMindSwapped && !this.m_immortal && (isPerpetrator || !this.IsBeingControlledByGroupThink());
    }

    /// <summary>
    /// True only when the body was alive last frame, is in the ranged-action state, that state is
    /// driven by a mind-swap ability, and the ability has a victim. In every false case victimBody
    /// is null.
    /// </summary>
    public bool IsDoingMindSwap(out BodyComponent victimBody)
    {
        victimBody = null;
        if (!this.WasAliveAndWellLastFrame())
        {
            return false;
        }
        BodyStateRangedAction bodyStateRangedAction = this.m_creatureBodyFSM.GetCurrentBodyState() as BodyStateRangedAction;
        if (bodyStateRangedAction == null)
        {
            return false;
        }
        ActionAbilityMindSwap actionAbilityMindSwap = bodyStateRangedAction.GetDrivingAction() as ActionAbilityMindSwap;
        if (actionAbilityMindSwap == null)
        {
            return false;
        }
        victimBody = actionAbilityMindSwap.GetTargetVictim();
        return null != victimBody;
    }

    /// <summary>
    /// Deferred request; UpdateTrapChecking reads and clears it in the next frame update.
    /// </summary>
    public void InduceTrapCheck()
    {
        this.m_trapCheckPending = true;
    }

    /// <summary>
    /// Eligibility seen from outside; ShouldBeTrapped also excludes carried bodies and consults
    /// LifePoolManager but does not require a live body.
    /// </summary>
    public override bool CanBeTrapped()
    {
        return !this.m_tooBigToTrap && this.WasAliveAndWellLastFrame() && !this.CanFly();
    }

    private bool ShouldBeTrapped()
    {
        return !this.m_tooBigToTrap && !this.m_isBeingCarriedByPlayer && !this.CanFly() && GlobalManagers.GetInstance().m_LifePoolManager.ShouldBeTrapped(this);
    }

    /// <summary>
    /// A trapped body is re-tested every frame and released through TrapGiveUpCallback once it no
    /// longer qualifies. An untrapped body is tested only when a check was requested, and the
    /// request is consumed whatever the outcome.
    /// </summary>
    private void UpdateTrapChecking()
    {
        if (this.IsTrapped())
        {
            if (!this.ShouldBeTrapped())
            {
                this.TrapGiveUpCallback();
            }
        }
        else if (this.m_trapCheckPending)
        {
            if (this.ShouldBeTrapped())
            {
                this.TrapConfirmedCallback();
            }
            this.m_trapCheckPending = false;
        }
    }

    /// <summary>
    /// Turns the body toward the intended facing at a capped rate. The facing becomes a point 1000
    /// units ahead, shared by the animator's look-at and the forward vector. Unless the body flies,
    /// is in combat, and is neither ridden nor mountable, forward is made perpendicular to the
    /// desired up axis so the body stays aligned to the ground; a fighting flyer may pitch freely.
    /// </summary>
    private void DoBodyRotation(Quaternion intendedRotation, float fDeltaSeconds)
    {
        Vector3 lookTarget = base.transform.position + 1000f * (intendedRotation * Vector3.forward);
        if (null != this.m_Animator)
        {
            this.m_Animator.SetLookAtPosition(lookTarget);
        }
        bool isRiddenByPlayer = this.IsBeingRiddenLikeAPonyByThePlayer();
        Vector3 upAxis = this.m_desiredUpAxis;
        Vector3 forward = lookTarget - base.transform.position;
        if (this.m_receptiveToMounting || isRiddenByPlayer || !this.CanFly() || !this.m_brain.IsInCombat())
        {
            Vector3.OrthoNormalize(ref upAxis, ref forward);
        }
        Quaternion targetRotation = Quaternion.LookRotation(forward, upAxis);

        BodyComponentPlayer player = WorldManager.s_PlayerBody;
        Quaternion riderRotation = Quaternion.identity;
        if (isRiddenByPlayer)
        {
            riderRotation = player.transform.rotation;
        }

        // Cap is the mode's turn speed, or 180 degrees per second without a mode, times the step
        // and the brain's turn multiplier; 90 degrees per second at 0.02 s allows 1.8 degrees this
        // step.
        float maxTurnDegrees = (this.m_movementMode == null) ? (180f * fDeltaSeconds * this.m_brain.GetTurnSpeedMultiplier()) : (this.m_movementMode.GetMovementModeTurnSpeedDeg() * fDeltaSeconds * this.m_brain.GetTurnSpeedMultiplier());

        base.transform.rotation = Quaternion.RotateTowards(base.transform.rotation, targetRotation, maxTurnDegrees);
        // The riding player is parented to this transform, so its world rotation is saved before
        // turning and written back afterward to keep it from turning with the creature.
        if (isRiddenByPlayer)
        {
            player.transform.rotation = riderRotation;
        }
    }

    /// <summary>
    /// Extends a freeze but does not shorten one: freezing for 2 s while 3 s remain keeps 3.
    /// DoBodyTranslation counts the timer down and skips translation while it is positive.
    /// </summary>
    public void FreezeMovement(float duration)
    {
        // This will be called to stop the creature from moving
        this.m_movementFreezeTimer = Mathf.Max(this.m_movementFreezeTimer, duration);
    }

    /// <summary>
    /// Builds this physics step's movement. A teleporting body only drops its platform and a frozen
    /// body only counts down. A thrown body settles once motors finish and the impulse fades.
    /// Grounded walkers have their intent redirected along the ground. The movement mode converts
    /// intent plus motor movement into the step's movement, the current state may adjust it, and
    /// ApplyMovement performs it.
    /// </summary>
    private void DoBodyTranslation(Vector3 intendedVelocityThisFrame, BodyState currentBodyState, float fDeltaSeconds)
    {
        if (this.m_teleporterAffectingMe != null)
        {
            this.DetachFromPlatform();
            return;
        }

        if (this.m_movementFreezeTimer > 0f)
        {
            this.m_movementFreezeTimer -= fDeltaSeconds;
            return;
        }

        Vector3 motorMovement;
        bool hasVelocityMotors = this.ExtractFromVelocityMotors(fDeltaSeconds, out motorMovement);
        // A thrown body lands once it is no longer carried, no velocity motor is active and the
        // impulse's squared speed is under 0.1: collision shape is restored and NPCs within 8
        // units are told they saw a throw.
        if (this.m_currentlyBeingThrownOrCarried && !this.m_isBeingCarriedByPlayer && !hasVelocityMotors && this.m_impulseVelocity.sqrMagnitude < 0.1f)
        {
            this.m_currentlyBeingThrownOrCarried = false;
            this.ResetCollisionAfterThrow();
            GlobalManagers.GetInstance().m_NPCManager.BroadcastBrainStimToAllNPCs(this, new BrainStimWitnessThrown(this), this.GetHeadPosition(), 8f, true);
        }
        bool canFly = this.CanFly();
        if (!canFly && this.IsOnGround())
        {
            Vector3 groundNormal = this.m_lastGroundNormal;
            Vector3 movementDirection = intendedVelocityThisFrame;
            // OrthoNormalize makes the direction perpendicular to the ground normal, and the
            // original speed is then put back, so 3 units per second up a slope stays 3 units per
            // second along it.
            Vector3.OrthoNormalize(ref groundNormal, ref movementDirection);
            intendedVelocityThisFrame = intendedVelocityThisFrame.magnitude * movementDirection;
        }
        bool isAffectedByTractorBeam = this.IsAffectedByTractorBeam();
        // Stored for the wall and step tests in OnControllerColliderHit, which runs during the
        // coming controller move.
        this.m_intendedMovementThisFrame = fDeltaSeconds * intendedVelocityThisFrame;
        this.m_bumpDetected = false;
        Vector3 velocity;
        if (this.WasAliveAndWellLastFrame() && this.m_movementMode != null)
        {
            // A tractor-beamed or thrown body adds no intent of its own; only motor movement
            // reaches the mode.
            Vector3 movedPosition = (!isAffectedByTractorBeam && !this.m_currentlyBeingThrownOrCarried) ? this.m_intendedMovementThisFrame : Vector3.zero;
            this.m_movementMode.DoMovementTranslation(out velocity, movedPosition + motorMovement, ref this.m_impulseVelocity, currentBodyState, fDeltaSeconds);
        }
        else
        {
            // A dead body, or one without a movement mode, moves by velocity motors only.
            velocity = motorMovement;
        }
        currentBodyState.AlterMovementTranslation(ref velocity, motorMovement, ref this.m_impulseVelocity, currentBodyState, fDeltaSeconds);
        // Gravity applies only to non-flyers outside a tractor beam whose current state allows it.
        bool applyGravity = !canFly && !isAffectedByTractorBeam && currentBodyState.IsAffectedByGravity();
        this.ApplyMovement(velocity, applyGravity, fDeltaSeconds);
    }

    /// <summary>
    /// Combines this step's displacement with the impulse and falling velocities, scaled by the
    /// step, and moves the controller once. Falling speed grows by gravity each step and is clamped
    /// at kTerminalVelocity; with Unity's default gravity of -9.81 that is -19.62, reached about
    /// two seconds from rest. Afterwards, a grounded step with no slide or live impulse primes the
    /// ground grace counter and resets fall speed to half of one second's gravity.
    /// </summary>
    private void ApplyMovement(Vector3 netMovement, bool applyGravity, float fDeltaSeconds)
    {
        Vector3 impulseAndFallVelocity = this.m_impulseVelocity;
        float gravityStep = fDeltaSeconds * BodyComponentNPC.kFallingSpeed;
        if (applyGravity)
        {
            this.m_fallingVelocity += gravityStep;
            // Gravity is negative, so a value below the terminal velocity means falling faster
            // than allowed.
            if (this.m_fallingVelocity < BodyComponentNPC.kTerminalVelocity)
            {
                this.m_fallingVelocity = BodyComponentNPC.kTerminalVelocity;
            }
            impulseAndFallVelocity.y += this.m_fallingVelocity;

            // Leaving the platform's footprint drops the parent; this is only tested while gravity
            // applies, and the no-gravity branch below detaches without testing.
            if (!this.IsStillOnPlatformBounds(fDeltaSeconds))
            {
                this.DetachFromPlatform();
            }
            bool isOnGround = this.IsOnGround();
            // Pushing against a low step cancels the vertical velocity while grounded so the
            // controller can step up; the flag is consumed either way.
            if (this.m_pushingAgainstStep)
            {
                if (isOnGround)
                {
                    impulseAndFallVelocity.y = 0f;
                }
                this.m_pushingAgainstStep = false;
            }
            else
            {
                if (this.m_slideDownAnIncline)
                {
                    if (isOnGround)
                    {
                        // The incline push is at least half the vertical speed: the factor is the
                        // normal's up component, but not below 0.5. For example, a normal with up
                        // 0.3 at vertical speed -10 adds 5 along that normal.
                        float inclineFactor = Mathf.Max(0.5f, Vector3.Dot(this.m_slideDownAnInclineNormal, Vector3.up));
                        impulseAndFallVelocity += Mathf.Abs(impulseAndFallVelocity.y) * inclineFactor * this.m_slideDownAnInclineNormal;
                    }
                    this.m_slideDownAnIncline = false;
                }
            }
        }
        else
        {
            this.m_fallingVelocity = 0f;
            this.DetachFromPlatform();
        }

        // A head bump from the last collision cuts the step offset to 0.25 for this one move;
        // otherwise the step offset captured in AwakeBody is put back.
        if (this.m_headBumpDetected)
        {
            this.m_charController.stepOffset = 0.25f;
            this.m_headBumpDetected = false;
        }
        else
        {
            this.m_charController.stepOffset = this.m_startingStepOffset;
        }

        // Sampled before Move because OnControllerColliderHit, called during Move, can change the
        // impulse.
        bool hasLiveImpulse = this.m_impulseVelocity.sqrMagnitude > 0.01f;
        // Move is skipped entirely when there is nothing to move.
        if (impulseAndFallVelocity.magnitude > 0f || netMovement.magnitude > 0f)
        {
            netMovement += fDeltaSeconds * impulseAndFallVelocity;
            this.m_charController.Move(netMovement);
        }
        if (!this.m_slideDownAnIncline && !hasLiveImpulse && this.m_charController.isGrounded)
        {
            // Priming the counter to 1 gives IsOnGround one extra step of grace, and the reset
            // fall speed keeps the controller pressed to the ground.
            this.m_numStepsUntilConsideredOffGround = 1;
            this.m_fallingVelocity = 0.5f * BodyComponentNPC.kFallingSpeed;
        }
        else
        {
            this.m_numStepsUntilConsideredOffGround--;
        }
    }

    /// <summary>
    /// Drops any platform first so the new position is not taken relative to it. Upright bodies get
    /// the requested rotation flattened to a pure yaw. If the body is idle after the move, the
    /// starting pose is released and idle animations are set up again.
    /// </summary>
    public override void TeleportBody(Vector3 newLocation, Quaternion cameraRotation, bool notifyAllTeleportPadsOfThis, bool clearImpulses)
    {
        this.DetachFromPlatform();

        if (this.m_alwaysUpright)
        {
            Vector3 v = cameraRotation * Vector3.forward;
            // Project v onto the xz plane
            v.y = 0f;
            cameraRotation = Quaternion.LookRotation(v.normalized, Vector3.up);
        }

        base.TeleportBody(newLocation, cameraRotation, notifyAllTeleportPadsOfThis, clearImpulses);
        if (this.m_bodyStateIdle == this.m_creatureBodyFSM.GetCurrentBodyState())
        {
            this.RelaxStartingPose();
            this.m_bodyStateIdle.SetupAnimations();
        }
    }

    /// <summary>
    /// Asks the player body to check whether it should detach from this transform, then deactivates
    /// brain, voice and sockets.
    /// </summary>
    protected override void OnDisableBodyDerived()
    {
        WorldManager.s_PlayerBody.CheckForPlatformDetachment(base.transform);
        BrainComponentAI brain = this.GetBrain();
        if (null != brain)
        {
            brain.DeActivateBrain();
        }
        if (this.m_creatureVoice != null)
        {
            this.m_creatureVoice.OnCreatureVoiceShutdown();
        }
        if (this.m_bodySockets != null)
        {
            this.m_bodySockets.OnBodySocketShutdown();
        }
    }

    /// <summary>
    /// Reactivates the brain, queues a collidability refresh for the next physics step, and
    /// notifies the FSM.
    /// </summary>
    protected override void OnEnableBodyDerived()
    {
        BrainComponentAI brain = this.GetBrain();
        if (null != brain)
        {
            brain.ReActivateBrain();
        }
        this.InduceCollidabilityRefresh();
        if (this.m_creatureBodyFSM != null)
        {
            this.m_creatureBodyFSM.OnBodyEnabled();
        }
    }

    /// <summary>
    /// Unacquires intrinsic and then acquired specials, drops the action and movement mode so their
    /// unacquire hooks run, and unregisters from both managers.
    /// </summary>
    protected override void OnDestroyBodyDerived()
    {
        this.m_specialAttributeIterator = this.m_intrinsicSpecialAttributes.GetEnumerator();
        while (this.m_specialAttributeIterator.MoveNext())
        {
            this.m_specialAttributeIterator.Current.OnSpecialAttributeUnacquired();
        }
        this.m_intrinsicSpecialAttributes.Clear();
        this.RemoveAllSpecials();
        this.SetActionAbility(null);
        this.SetMovementMode(null);
        GlobalManagers instance = GlobalManagers.GetInstance();
        instance.m_WorldManager.UnRegisterBody(this);
        instance.m_NPCManager.UnRegisterNPCBody(this);
    }

    /// <summary>
    /// The pickup carry radius measured in StartBody doubles as the body's effective radius.
    /// </summary>
    public override float GetEffectiveRadius()
    {
        return this.m_pickupCarryRadius;
    }

    /// <summary>
    /// Larger of carry radius plus controller radius and controller height; 0.7 + 0.5 = 1.2 against
    /// height 2 gives 2.
    /// </summary>
    public override float GetEffectiveHeight()
    {
        return Mathf.Max(this.m_pickupCarryRadius + this.m_charController.radius, this.m_charController.height);
    }

    /// <summary>
    /// Carry point relative to the camera: forward by the carry radius plus offset z, up by offset
    /// y, and along the arm's right axis by -1.25 times the carry radius plus offset x, which is to
    /// the left for a positive radius. With radius 0.4 and zero offset the point is 0.4 ahead and
    /// 0.5 to the left.
    /// </summary>
    private Vector3 CalculateCarryingPosition(Transform lookTransform, Transform bodyTransform)
    {
        Vector3 sideOffset = bodyTransform.right * (-1.25f * this.m_pickupCarryRadius + this.m_pickupCarryOffset.x);
        Vector3 upOffset = lookTransform.up * this.m_pickupCarryOffset.y;
        Vector3 forwardOffset = lookTransform.forward * (this.m_pickupCarryRadius + this.m_pickupCarryOffset.z);
        Vector3 result = lookTransform.position + sideOffset + upOffset + forwardOffset;
        return result;
    }

    public bool IsObstructedDuringPickup()
    {
        return this.m_obstructedDuringPickup;
    }

    /// <summary>
    /// Fallback point at the player's collider centre, lowered by m_obstructedCarryVerticalOffset
    /// (default 0.35 down), used while the carry point is blocked.
    /// </summary>
    private Vector3 GetSafeCarryPosition()
    {
        Vector3 safeCarryPosition = WorldManager.s_PlayerBody.GetColliderCenter();
        safeCarryPosition.y += this.m_obstructedCarryVerticalOffset;
        return safeCarryPosition;
    }

    /// <summary>
    /// Moves a carried body toward its carry point each frame. Obstruction has hysteresis: once
    /// set, it clears only when the line from the player to the carry point is clear; while clear,
    /// it is set when the line to the body's current position is blocked. Rotation turns toward the
    /// arm's facing, tilted by the carry rotation, at up to 720 degrees per second.
    /// </summary>
    public void PositionSelfDuringCarry(float fDeltaSeconds, Transform armTransform)
    {
        Transform cameraTransform = WorldManager.s_worldCamera.transform;
        Vector3 position = base.transform.position;
        Vector3 carryPosition = this.CalculateCarryingPosition(cameraTransform, armTransform);
        RaycastHit raycastHit;
        if (this.m_obstructedDuringPickup)
        {
            this.m_obstructedDuringPickup = !UtilityMethods.HasClearLineFromSelf(WorldManager.s_PlayerBody, carryPosition, out raycastHit, true, base.gameObject, WorldManager.s_attackLayerMaskIgnoreZapWall);
        }
        else
        {
            this.m_obstructedDuringPickup = !UtilityMethods.HasClearLineFromSelf(WorldManager.s_PlayerBody, position, out raycastHit, false, base.gameObject, WorldManager.s_attackLayerMaskIgnoreZapWall);
        }
        // Easing is 12 times the step, clamped to between 0.01 and 1, which is about 0.2 at 60
        // fps; it jumps to 0.8 while the player is moving unnaturally fast.
        float easeFactor = Mathf.Clamp(12f * fDeltaSeconds, 0.01f, 1f);
        if (WorldManager.s_PlayerBrain.IsMovingUnnaturallyFast())
        {
            easeFactor = 0.8f;
        }
        // An obstructed body is placed by setting the transform directly, bypassing collision; an
        // unobstructed one moves through the controller so walls can stop it.
        if (this.m_obstructedDuringPickup)
        {
            carryPosition = this.GetSafeCarryPosition();
            carryPosition = Vector3.Lerp(position, carryPosition, easeFactor);
            base.transform.position = carryPosition;
        }
        else
        {
            carryPosition = Vector3.Lerp(position, carryPosition, easeFactor);
            this.m_charController.Move(carryPosition - position);
        }
        Quaternion carryRotation = Quaternion.Euler(this.m_pickupCarryRotationDeg);
        Quaternion targetRotation = Quaternion.LookRotation(carryRotation * armTransform.forward, armTransform.up);
        base.transform.rotation = Quaternion.RotateTowards(base.transform.rotation, targetRotation, 720f * fDeltaSeconds);
    }

    public bool IsBumpingAgainstSomething()
    {
        return this.m_bumpDetected;
    }

    /// <summary>
    /// Unity callback for each collider the controller touches during Move. Ignored contacts are
    /// sorted out first; the impulse is then damped or ricocheted and throw collision restored. The
    /// surface is classified: walkable hits may attach a platform and tilt the ground normal, steep
    /// hits start a slide, and hits facing down mark a head bump. Finally a step climb may be
    /// flagged, the movement mode reacts, and stored hover movement is cleared.
    /// </summary>
    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // While carried, any hit makes the controller and riding box ignore the player's
        // controller and marks the carry obstructed, so PositionSelfDuringCarry switches to the
        // safe point.
        if (this.m_isBeingCarriedByPlayer)
        {
            CharacterController charController = WorldManager.s_PlayerBody.GetCharController();
            UtilityMethods.SafeIgnoreCollision(this.m_charController, charController, true);
            UtilityMethods.SafeIgnoreCollision(this.m_ridingBox, charController, true);
            this.m_obstructedDuringPickup = true;
            return;
        }
        Collider collider = hit.collider;
        if (null != collider)
        {
            if (collider.transform.IsChildOf(base.transform))
            {
                // Collisions with the body's own child colliders are turned off and the hit is
                // dropped.
                UtilityMethods.SafeIgnoreCollision(this.m_charController, collider, true);
                return;
            }
            // Hits on layers outside the attack mask end the handling with no other effect.
            if (!UtilityMethods.CollidesWithLayer(collider.gameObject, WorldManager.s_attackLayerMaskIgnoreZapWall))
            {
                return;
            }
        }
        // With no collider on the hit, the cast yields null and the rest runs as a hit on plain
        // geometry.
        BoxCollider boxCollider = collider as BoxCollider;
        // Another creature's riding box is made to ignore this creature's controller and riding
        // box, and the hit is dropped.
        if (null != boxCollider && boxCollider.name.Equals(TMCStrings.CREATURE_BOX_IDENTIFIER))
        {
            UtilityMethods.SafeIgnoreCollision(this.m_charController, boxCollider, true);
            UtilityMethods.SafeIgnoreCollision(this.m_ridingBox, boxCollider, true);
            return;
        }
        if (this.WasAliveAndWellLastFrame())
        {
            // A live body bounces off with factor 0.5 when moving faster than 0.1 and stops below
            // that; a dead body simply stops.
            if (this.m_impulseVelocity.magnitude > 0.1f)
            {
                this.m_impulseVelocity = UtilityMethods.CalculateRicochet(this.m_impulseVelocity, hit.normal, 0.5f);
            }
            else
            {
                this.m_impulseVelocity = Vector3.zero;
            }
        }
        else
        {
            this.m_impulseVelocity = Vector3.zero;
        }
        this.ResetCollisionAfterThrow();
        Vector3 bodyFeetPosition = this.GetBodyFeetPosition();
        float stepOffset = this.m_charController.stepOffset;
        bool isWalkable = false;
        bool isUnwalkable = false;
        // An upward-facing normal means floor or slope.
        if (hit.normal.y > 0f)
        {
            // Platform attach is tried only for a box that is not already the platform, while no
            // teleporter acts, and when the feet are judged on top of it.
            if (null != boxCollider && this.m_platform != boxCollider && this.m_teleporterAffectingMe == null)
            {
                if (UtilityMethods.AreFeetReasonablyOnBoxCollider(bodyFeetPosition, stepOffset, this.GetCurrentVelocity().y * UtilityMethods.GetSafeDeltaScaledTime(), boxCollider.bounds))
                {
                    this.AttachToPlatform(boxCollider);
                }
            }
            float surfaceUpDot = Vector3.Dot(hit.normal, Vector3.up);
            // Walkable when the normal's up component exceeds the cosine of the slope limit; a 45
            // degree limit needs more than about 0.707.
            float maxDotProductForSlopeLimit = Mathf.Cos(this.m_charController.slopeLimit * Mathf.Deg2Rad);
            isWalkable = surfaceUpDot > maxDotProductForSlopeLimit;
            isUnwalkable = !isWalkable;
            
            if (isWalkable)
            {
                // The ground normal turns toward the hit at pi radians per smoothed second, halved
                // when the new surface is steeper than the remembered one.
                float max_angle_delta = Mathf.PI * Time.smoothDeltaTime;
                if (Vector3.Dot(this.m_lastGroundNormal, Vector3.up) > surfaceUpDot)
                {
                    max_angle_delta *= 0.5f;
                }
                this.m_lastGroundNormal = Vector3.RotateTowards(this.m_lastGroundNormal, hit.normal, max_angle_delta, 0f);
            }
            else
            {
                // A too-steep slope starts a slide only if this move actually covered some
                // distance.
                this.m_slideDownAnIncline = (hit.moveLength > 0f);
                this.m_slideDownAnInclineNormal = hit.normal;
            }
        }
        else
        {
            // A normal with y at or below zero, including a vertical wall, counts as unwalkable
            // and flags a head bump for the next ApplyMovement.
            isUnwalkable = true;
            this.m_headBumpDetected = true;
        }
        // A queued footstep, set on drop or by QueueFootstepSound, plays on this contact.
        if (this.m_footstepSoundQueued)
        {
            this.PlayFootstepSound();
        }
        
        // Am I trying to walk into a wall
        if (isUnwalkable && null == base.transform.parent && (this.m_intendedMovementThisFrame.magnitude > 0.5f && Vector3.Dot(hit.normal, this.m_intendedMovementThisFrame) < 0f) && !this.m_brain.IsNearDestination() && this.IsOnGround())
        {
            // Runs only for an unwalkable hit on an unparented, grounded body that is not near its
            // destination and whose intended move is longer than 0.5 and points into the surface.
            // A terrain ray from step height along the intended move, of twice the effective
            // radius, that finds nothing means the obstacle is below step height, so ApplyMovement
            // cancels vertical velocity to let the body climb.
            bodyFeetPosition.y += stepOffset;
            this.m_pushingAgainstStep = !Physics.Raycast(bodyFeetPosition, this.m_intendedMovementThisFrame, 2f * this.GetEffectiveRadius(), WorldManager.s_terrainLayerMask);
        }
        if (this.m_movementMode != null)
        {
            this.m_movementMode.OnMovementColliderHit(hit, this.m_intendedMovementThisFrame, ref this.m_bumpDetected);
        }
        // Every contact that gets this far discards stored hover movement.
        this.ClearMovementPotential();
    }

    /// <summary>
    /// Planted means rooted in place: always immobile, still holding the starting pose, static
    /// while currently immobile, or being mind swapped. Planted bodies skip rotation and movement
    /// intent, knockback from ordinary damage, and TeleportToSpawnPoint.
    /// </summary>
    public override bool IsPlanted()
    {
        return this.m_alwaysImmobile || this.m_holdStartingPose || (this.m_staticWhileImmobile && this.IsImmobile()) || this.m_bodyStateBeingMindSwapped == this.m_creatureBodyFSM.GetCurrentBodyState();
    }

    public bool IsBeingRiddenLikeAPonyByThePlayer()
    {
        return this.m_playerIsRidingMeLikeAPony;
    }

    public bool IsReceptiveToMounting()
    {
        return this.m_receptiveToMounting;
    }

    public bool CanBeMounted()
    {
        return null != this.m_ridingBox;
    }

    /// <summary>
    /// Manages the player standing on this creature. With a riding box and an enabled controller,
    /// the controller ignores its own box. The player rides when parented under this body, and the
    /// box is then kept at unit scale. Otherwise, with the player's controller enabled and no
    /// cutscene, the two controllers ignore each other, a carried creature's box ignores the
    /// player, and the box turns solid for an airborne player whose feet are above its centre.
    /// </summary>
    private void UpdateRidingBox()
    {
        if (null == this.m_ridingBox)
        {
            return;
        }
        if (!this.m_charController.enabled)
        {
            return;
        }
        Physics.IgnoreCollision(this.m_charController, this.m_ridingBox, true);
        BodyComponentPlayer bodyComponentPlayer = WorldManager.s_PlayerBody;
        if (bodyComponentPlayer.IsSkyBastard())
        {
            return;
        }
        this.m_playerIsRidingMeLikeAPony = bodyComponentPlayer.transform.IsChildOf(base.transform);
        if (this.m_playerIsRidingMeLikeAPony)
        {
            if (!this.m_ridingBox.transform.localScale.Equals(Vector3.one))
            {
                this.m_ridingBox.transform.localScale = Vector3.one;
            }
            return;
        }
        CharacterController charController = bodyComponentPlayer.GetCharController();
        if (!charController.enabled || bodyComponentPlayer.m_InCutscene || bodyComponentPlayer.m_InPartialCutscene)
        {
            return;
        }
        Physics.IgnoreCollision(charController, this.m_charController, true);
        if (this.m_isBeingCarriedByPlayer)
        {
            Physics.IgnoreCollision(charController, this.m_ridingBox, true);
            return;
        }
        bool playerIsOnGround = bodyComponentPlayer.IsOnGround();
        Vector3 bodyFeetPosition = bodyComponentPlayer.GetBodyFeetPosition();
        Vector3 center = this.m_ridingBox.bounds.center;
        float boxCenterY = center.y;
        bool isNotAliveAndWell = !this.WasAliveAndWellLastFrame();
        // Applies when the player is airborne and overlapping the box, the creature flies or is
        // dead, and the creature and the player are both alive or both dead. The player is pushed
        // horizontally toward the box centre, with speed from 0 at the centre up to 8 at the
        // extents' length. When the feet are below the centre there is also an upward boost of up
        // to 35, largest near the centre.
        if (!playerIsOnGround && (this.CanFly() || isNotAliveAndWell) && isNotAliveAndWell != bodyComponentPlayer.WasAliveAndWellLastFrame() && this.m_ridingBox.bounds.Intersects(charController.bounds))
        {
            Vector3 toBoxCenter = center - bodyFeetPosition;
            toBoxCenter.y = 0f;
            float horizontalDistance = toBoxCenter.magnitude;
            toBoxCenter.Normalize();
            float extentsLength = this.m_ridingBox.bounds.extents.magnitude;
            float distanceFraction = horizontalDistance / extentsLength;
            if (distanceFraction > 1f)
            {
                distanceFraction = 1f;
            }
            // For a distance fraction of 0.5 this gives a horizontal push of 4 and, with the feet
            // below the centre, an upward push of 17.5.
            float pushSpeed = Mathf.Lerp(0f, 8f, distanceFraction);
            Vector3 pushVelocity = pushSpeed * toBoxCenter;
            if (bodyFeetPosition.y < boxCenterY)
            {
                pushVelocity.y += (1f - distanceFraction) * 35f;
            }
            // Applied as a 0.1 s velocity motor on the player and renewed on each physics step
            // that the overlap lasts.
            bodyComponentPlayer.ApplyVelocityMotor(base.gameObject, pushVelocity, 0.1f);
        }
        this.m_receptiveToMounting = (!playerIsOnGround && bodyFeetPosition.y > boxCenterY);
        // The box is solid for the player only while the creature is receptive to mounting, so the
        // player can pass through it otherwise.
        Physics.IgnoreCollision(charController, this.m_ridingBox, !this.m_receptiveToMounting);
        if (this.m_receptiveToMounting)
        {
            if (!this.m_ridingBox.transform.localScale.Equals(Vector3.one))
            {
                this.m_ridingBox.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Returns false, so the refresh stays pending, while the player or this body is inactive or
    /// either controller is disabled. Otherwise the two controllers are set to pass through each
    /// other while this creature is thrown or carried, while the player's IsSkyBastard is true,
    /// while the creature is the player's ally, or whenever it has a riding box. A trap check is
    /// also requested.
    /// </summary>
    private bool DoRefreshCollidability()
    {
        if (null == WorldManager.s_PlayerBody || !WorldManager.s_PlayerBody.gameObject.activeInHierarchy || !base.gameObject.activeInHierarchy)
        {
            return false;
        }
        CharacterController charController = WorldManager.s_PlayerBody.GetCharController();
        if (!charController.enabled || !this.m_charController.enabled)
        {
            return false;
        }
        bool playerIsSkyBastard = WorldManager.s_PlayerBody.IsSkyBastard();
        Physics.IgnoreCollision(charController, this.m_charController, (this.m_currentlyBeingThrownOrCarried || playerIsSkyBastard || this.m_currentlyHasPlayerAsAlly || null != this.m_ridingBox));
        this.InduceTrapCheck();
        return true;
    }

    public void InduceCollidabilityRefresh()
    {
        this.m_collidabilityRefreshPending = true;
    }

    /// <summary>
    /// Exact negation of CanNavigate.
    /// </summary>
    public bool IsImmobile()
    {
        return this.m_alwaysImmobile || this.m_movementMode == null || !this.m_movementMode.CanMovementModeNavigate();
    }

    public bool CanNavigate()
    {
        return !this.m_alwaysImmobile && this.m_movementMode != null && this.m_movementMode.CanMovementModeNavigate();
    }

    /// <summary>
    /// Flying means having a movement mode that gravity does not affect, on a body that is not
    /// always immobile.
    /// </summary>
    public bool CanFly()
    {
        return !this.m_alwaysImmobile && this.m_movementMode != null && !this.m_movementMode.IsMovementModeAffectedByGravity();
    }

    /// <summary>
    /// True unless the body has a ground movement mode, has either no action or a melee action, and
    /// holds no acquired specials.
    /// </summary>
    public bool IsE4GuardWeird() {
        if (this.m_movementMode == null || ! (this.m_movementMode is MovementModeGround)) {
            return true;
        }
        if (this.m_actionAbility != null && !(this.m_actionAbility is ActionAbilityMelee)) {
            return true;
        }
        if (this.m_specialAttributeInventory.Count > 0) {
            return true;
        }
        return false;
    }


    /// <summary>
    /// True for a body whose movement mode is a hover mode, except when it is always immobile.
    /// </summary>
    public bool IsHovering()
    {
        if (this.m_alwaysImmobile)
        {
            return false;
        }
        MovementModeHover movementModeHover = this.m_movementMode as MovementModeHover;
        return !(null == movementModeHover);
    }

    /// <summary>
    /// CanAttack and HasSupportAction are complements when an action exists; both are false without
    /// one.
    /// </summary>
    public bool CanAttack()
    {
        return this.m_actionAbility != null && this.m_actionAbility.IsHostileAction();
    }

    public bool CanDoDamage()
    {
        return this.m_actionAbility != null && this.m_actionAbility.IsDamagingAction();
    }

    public bool HasSupportAction()
    {
        return this.m_actionAbility != null && !this.m_actionAbility.IsHostileAction();
    }

    public bool HasRangedAction()
    {
        return this.m_actionAbility != null && this.m_actionAbility.IsRangedAction();
    }

    public bool IsWithinActionRange(BodyComponent targetBody)
    {
        return this.m_actionAbility != null && this.m_actionAbility.IsWithinRange(targetBody);
    }

    public float GetEffectiveActionRange()
    {
        if (this.m_actionAbility == null)
        {
            return 0f;
        }
        return this.m_actionAbility.GetEffectiveActionRange();
    }

    /// <summary>
    /// A held starting pose makes the body non-sentient regardless; otherwise having either an
    /// action or a movement mode is enough.
    /// </summary>
    public bool IsSentient()
    {
        if (this.m_holdStartingPose)
        {
            return false;
        }
        if (this.m_actionAbility != null)
        {
            return true;
        }
        if (this.m_movementMode != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// An action lets even an always-immobile or mode-less body turn.
    /// </summary>
    public bool CanRotate()
    {
        if (this.m_actionAbility != null)
        {
            return true;
        }
        if (this.m_alwaysImmobile)
        {
            return false;
        }
        if (this.m_movementMode == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Chooses whose behaviour drives this body: its own, or that of its group's live group-think
    /// owner when one exists and is a different creature. While the player's IsSkyBastard is true,
    /// distance is ignored; otherwise the owner must be within its group-think range, compared
    /// squared, so a range of 10 is tested against 100. Status messages fire only on transitions:
    /// entering range, or leaving range while the previous owner is a player ally.
    /// </summary>
    private BehaviorComCreature CalculateBehaviorCapabilities()
    {
        GlobalManagers instance = GlobalManagers.GetInstance();
        BehaviorComCreature result = this.m_selfBehaviorComCreature;
        BehaviorComCreature aliveAndWellGroupThinkOwner = instance.m_NPCManager.GetAliveAndWellGroupThinkOwner(this.m_selfBehaviorComCreature.GetSelfIdentifierFromBehavior() as GroupIDCreature);
        if (null != aliveAndWellGroupThinkOwner && this.m_selfBehaviorComCreature != aliveAndWellGroupThinkOwner)
        {
            if (WorldManager.s_PlayerBody.IsSkyBastard())
            {
                result = aliveAndWellGroupThinkOwner;
            }
            else
            {
                float sqrGroupThinkRange = aliveAndWellGroupThinkOwner.GetGroupThinkRange();
                sqrGroupThinkRange *= sqrGroupThinkRange;
                float sqrMagnitude = (aliveAndWellGroupThinkOwner.transform.position - base.transform.position).sqrMagnitude;
                if (sqrMagnitude < sqrGroupThinkRange)
                {
                    // The entering message needs an owner that was not already driving this body,
                    // allied with the player, taking over a creature that is not.
                    if (this.m_cachedBehaviorCapabilities != aliveAndWellGroupThinkOwner && aliveAndWellGroupThinkOwner.IsAlly(GroupID.ThePlayerID) && !this.m_selfBehaviorComCreature.IsAlly(GroupID.ThePlayerID))
                    {
                        instance.m_screenManager.SetStatusMsg(this.GetDisplayName() + " " + TMCStrings.GROUPTHINK_RANGE_ENTERED, 5f, base.gameObject);
                    }
                    result = aliveAndWellGroupThinkOwner;
                }
                else
                {
                    // The leaving message fires when the owner drove this body until now and is
                    // allied with the player.
                    if (aliveAndWellGroupThinkOwner == this.m_cachedBehaviorCapabilities && aliveAndWellGroupThinkOwner.IsAlly(GroupID.ThePlayerID))
                    {
                        instance.m_screenManager.SetStatusMsg(this.GetDisplayName() + " " + TMCStrings.Groupthink_BeyondRange, 5f, base.gameObject);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Compares the source cached by the last UpdateBodyDerived with the creature's own component.
    /// </summary>
    public bool IsBeingControlledByGroupThink()
    {
        return this.m_cachedBehaviorCapabilities != this.m_selfBehaviorComCreature;
    }

    /// <summary>
    /// With bUseGroupThink false, the creature's own behaviour is returned even while an owner
    /// drives it.
    /// </summary>
    public override BehaviorComponent GetBehaviorCapabilities(bool bUseGroupThink = true)
    {
        return bUseGroupThink ? this.m_cachedBehaviorCapabilities : this.m_selfBehaviorComCreature;
    }

    /// <summary>
    /// Deferred; the next UpdateBodyDerived runs InitializeBehaviors.
    /// </summary>
    public void InduceBehaviorRefresh()
    {
        this.m_behaviorsNeedInitializing = true;
    }

    /// <summary>
    /// Creatures locked by an admin show no highlight.
    /// </summary>
    public override void ShowHighlightEffect()
    {
        if (this.m_selfBehaviorComCreature.m_lockedByAdmin)
        {
            return;
        }
        base.ShowHighlightEffect();
    }

    /// <summary>
    /// Inspection coming from a remote target fires no PlayMaker event.
    /// </summary>
    public override void OnBeginInspectionDerived(bool bBehaviorComesFromRemoteTarget)
    {
        if (bBehaviorComesFromRemoteTarget)
        {
            return;
        }
        this.TriggerPlaymakerBodyEvent(PlaymakerBodyEventType.InspectionBegin);
    }

    /// <summary>
    /// The brain reset and ability cancel happen for any inspection end; a local inspection also
    /// removes the treasure glow, marks the creature as owned with map summoning allowed, and fires
    /// the end event.
    /// </summary>
    public override void OnEndInspectionDerived(bool bBehaviorComesFromRemoteTarget)
    {
        this.GetBrain().ResetBrain(true);
        this.CancelAbilityUsage();
        if (bBehaviorComesFromRemoteTarget)
        {
            return;
        }
        this.RemoveMindSwapTreasureGlow();
        this.MarkAsOwnedByPlayer(true);
        this.TriggerPlaymakerBodyEvent(PlaymakerBodyEventType.InspectionEnd);
    }

    public bool CanBeSummonedFromMap()
    {
        return this.m_canBeSummonedFromMap;
    }

    public bool HasBeenMarkedByPlayer()
    {
        return this.m_hasBeenMarkedByPlayer;
    }

    /// <summary>
    /// Ignored for admin-locked creatures and creatures whose noun cannot be taken. Marks the body,
    /// and the first time summoning is allowed it registers with the map manager, unless its
    /// identity equals the tutorial manager's m_skyBastardID.
    /// </summary>
    public void MarkAsOwnedByPlayer(bool allowSummonFromMap)
    {
        if (this.m_selfBehaviorComCreature.m_lockedByAdmin)
        {
            return;
        }
        if (!this.CanHaveNounTaken())
        {
            return;
        }
        this.m_hasBeenMarkedByPlayer = true;
        if (!this.m_canBeSummonedFromMap && allowSummonFromMap)
        {
            GlobalManagers instance = GlobalManagers.GetInstance();
            if (this.m_selfBehaviorComCreature.GetSelfIdentifierFromBehavior() != instance.m_TutorialManager.m_skyBastardID)
            {
                this.m_canBeSummonedFromMap = true;
                instance.m_MapManager.AddEditedNPC(this);
            }
        }
    }

    /// <summary>
    /// Planted bodies stay where they are. Unless reset teleport is blocked, the body moves to its
    /// brain's home pose with impulses cleared. A creature allied with the player and not carried
    /// is then flung at 8 units per second for 0.8 s, in a direction 1 to 358 degrees off the
    /// player's facing, with 2.5 to 3 units of stored movement beyond its radius. The brain reset
    /// and ability cancel follow in every case that has a brain.
    /// </summary>
    public void TeleportToSpawnPoint()
    {
        if (this.IsPlanted())
        {
            return;
        }
        BrainComponentAI brain = this.GetBrain();
        if (null != brain)
        {
            if (!this.m_blockResetTeleport)
            {
                Vector3 pos;
                Quaternion rot;
                brain.GetHomeLocationAndRotation(out pos, out rot);
                this.TeleportBody(pos, rot, true, true);
                if (!this.m_isBeingCarriedByPlayer && WorldManager.s_PlayerBody == brain.GetAllyBody())
                {
                    Quaternion randomTurn = Quaternion.AngleAxis(UnityEngine.Random.Range(1, 359), Vector3.up);
                    Vector3 flingDirection = randomTurn * WorldManager.s_PlayerBody.transform.forward;
                    this.ApplyVelocityMotor(WorldManager.s_PlayerObject, flingDirection * 8f, 0.8f);
                    // InjectMovementPotential stores this only for hover bodies or ghosts; other
                    // bodies just get the fling.
                    this.InjectMovementPotential(this.GetEffectiveRadius() + UnityEngine.Random.Range(2.5f, 3f));
                }
            }
            brain.ResetBrain(true);
        }
        this.CancelAbilityUsage();
    }

    /// <summary>
    /// Null data matches only when there is no current mode; non-null data matches when the current
    /// mode is of the same type.
    /// </summary>
    public bool HasMovementMode(MovementData movementData)
    {
        bool result = null == movementData && null == this.m_movementMode;
        if (!result)
        {
            result = (this.m_movementMode != null && this.m_movementMode.IsOfSameType(movementData));
        }
        return result;
    }

    /// <summary>
    /// When no mode is active, the flight, ground and float sockets are hidden before anything new
    /// is spawned. The mode is replaced only when the data's type differs: the old mode's unacquire
    /// hook runs before the new mode's acquire hook, and null data leaves the body with no mode.
    /// </summary>
    private void SetMovementMode(MovementData movementData)
    {
        if (this.m_movementMode == null)
        {
            if (null != this.m_bodySockets.m_flightAttachmentSocket)
            {
                this.m_bodySockets.m_flightAttachmentSocket.gameObject.SetActive(false);
            }
            if (null != this.m_bodySockets.m_groundMoveAttachmentSocket)
            {
                this.m_bodySockets.m_groundMoveAttachmentSocket.gameObject.SetActive(false);
            }
            if (null != this.m_bodySockets.m_floatAttachmentSocket)
            {
                this.m_bodySockets.m_floatAttachmentSocket.gameObject.SetActive(false);
            }
        }
        if (!this.HasMovementMode(movementData))
        {
            if (this.m_movementMode != null)
            {
                this.m_movementMode.OnMovementUnacquired();
            }
            MovementMode movementMode = null;
            if (null != movementData)
            {
                movementMode = movementData.SpawnMovementMode(this);
                movementMode.OnMovementAcquired();
            }
            this.m_movementMode = movementMode;
        }
    }

    /// <summary>
    /// Same null-and-type matching as HasMovementMode, applied to the action ability.
    /// </summary>
    public bool HasActionAbility(ActionData actionData)
    {
        bool result = null == actionData && null == this.m_actionAbility;
        if (!result)
        {
            result = (this.m_actionAbility != null && this.m_actionAbility.IsOfSameType(actionData));
        }
        return result;
    }

    /// <summary>
    /// When no action is active, every action socket is hidden first. The action is replaced only
    /// when the data type differs, unacquire before acquire, and the pending ability target is
    /// cleared on replacement. The no-action socket is shown exactly when no action remains.
    /// </summary>
    private void SetActionAbility(ActionData actionData)
    {
        if (this.m_actionAbility == null)
        {
            if (null != this.m_bodySockets.m_firespurtAttachmentSocket)
            {
                this.m_bodySockets.m_firespurtAttachmentSocket.gameObject.SetActive(false);
            }
            if (null != this.m_bodySockets.m_firespurtFXSocket)
            {
                this.m_bodySockets.m_firespurtFXSocket.gameObject.SetActive(false);
            }
            if (null != this.m_bodySockets.m_meleeAttachmentSocket)
            {
                this.m_bodySockets.m_meleeAttachmentSocket.gameObject.SetActive(false);
            }
            if (null != this.m_bodySockets.m_mindswapAttachmentSocket)
            {
                this.m_bodySockets.m_mindswapAttachmentSocket.gameObject.SetActive(false);
            }
            if (null != this.m_bodySockets.m_mindswapFXAttachmentSocket)
            {
                this.m_bodySockets.m_mindswapFXAttachmentSocket.gameObject.SetActive(false);
            }
            if (null != this.m_bodySockets.m_railgunAttachmentSocket)
            {
                this.m_bodySockets.m_railgunAttachmentSocket.gameObject.SetActive(false);
            }
            if (null != this.m_bodySockets.m_repulsorAttachmentSocket)
            {
                this.m_bodySockets.m_repulsorAttachmentSocket.gameObject.SetActive(false);
            }
            if (null != this.m_bodySockets.m_ShieldAttachmentSocket)
            {
                this.m_bodySockets.m_ShieldAttachmentSocket.gameObject.SetActive(false);
            }
            if (null != this.m_bodySockets.m_ShieldFXSocket)
            {
                this.m_bodySockets.m_ShieldFXSocket.gameObject.SetActive(false);
            }
            if (null != this.m_bodySockets.m_tractorbeamAttachmentSocket)
            {
                this.m_bodySockets.m_tractorbeamAttachmentSocket.gameObject.SetActive(false);
            }
        }
        if (!this.HasActionAbility(actionData))
        {
            if (this.m_actionAbility != null)
            {
                this.m_actionAbility.OnActionAbilityUnacquired();
            }
            ActionAbility actionAbility = null;
            if (null != actionData)
            {
                actionAbility = actionData.SpawnActionAbility(this);
                actionAbility.OnActionAbilityAcquired();
            }
            this.m_actionAbility = actionAbility;
            this.m_intendedAbilityTarget = null;
        }
        if (null != this.m_bodySockets.m_noActionAttachmentSocket)
        {
            this.m_bodySockets.m_noActionAttachmentSocket.gameObject.SetActive(null == this.m_actionAbility);
        }
    }

    /// <summary>
    /// Base max plus the current behaviour source's MaxLife upgrade, cast to int, which truncates:
    /// 20 plus 4.7 gives 24. While a group-think owner drives the body, that owner's upgrades
    /// apply.
    /// </summary>
    public override int GetMaxHealth() {
        int maxHealth = this.m_HealthMax;
        if (this.m_cachedBehaviorCapabilities)
        {
            maxHealth += (int)this.m_cachedBehaviorCapabilities.GetUpgradeContribution(CreatureStatType.MaxLife);
        }
        return maxHealth;
    }

    public override bool IsGhosted()
    {
        return this.m_bodyStateGhosted == this.m_creatureBodyFSM.GetCurrentBodyState();
    }

    /// <summary>
    /// Depends on health alone, at or below zero, not on the FSM state.
    /// </summary>
    public override bool ShouldBeGhosted()
    {
        float currentHealth = this.GetCurrentHealth();
        return currentHealth <= 0f;
    }

    /// <summary>
    /// Idle counts only when the Idle state is current and no state change is queued.
    /// </summary>
    public override bool IsIdle()
    {
        return this.m_creatureBodyFSM.IsCurrentStateWithNoPendingRequests(this.m_bodyStateIdle);
    }

    public bool IsPerformingRangedAction()
    {
        return this.m_bodyStateRangedAction == this.m_creatureBodyFSM.GetCurrentBodyState();
    }

    public bool IsPerformingMeleeAction()
    {
        return this.m_bodyStateMeleeAttack == this.m_creatureBodyFSM.GetCurrentBodyState();
    }

    /// <summary>
    /// AI may target only an enabled, live creature that is not thrown or carried, has an active
    /// brain, and whose noun can be taken.
    /// </summary>
    protected override bool CanBeTargetedByAI()
    {
        return base.enabled && this.WasAliveAndWellLastFrame() && !this.m_currentlyBeingThrownOrCarried && this.m_brain.IsBrainActive() && this.CanHaveNounTaken();
    }

    /// <summary>
    /// During a swap, only the mind swapper already working on this body may keep attacking it.
    /// </summary>
    public bool CanBeAttackedByMindswapper(BodyComponentNPC mindSwapper)
    {
        return this.m_bodyStateBeingMindSwapped != this.m_creatureBodyFSM.GetCurrentBodyState() || this.m_bodyStateBeingMindSwapped.GetPerpetratorBody() == mindSwapper;
    }

    public override bool CanBeTargetedByPlayer()
    {
        return !this.m_isBeingCarriedByPlayer;
    }

    /// <summary>
    /// Juggernauts and bodies that themselves carry TeleportOther cannot be teleported by others.
    /// </summary>
    protected override bool CanBeTeleportedByOtherDerived(BodyComponentNPC creatureWithTeleportOther)
    {
        return !this.m_juggernaut && null == this.GetSpecialAttribute<SpecialAttributeTeleportOther>();
    }

    /// <summary>
    /// Zeroes health unless a save is being restored, then queues the ghost state; instantly is
    /// passed on to that state.
    /// </summary>
    public override void BecomeGhosted(BodyComponentNPC perpetrator, bool instantly)
    {
        GlobalManagers instance = GlobalManagers.GetInstance();
        if (!instance.m_SaveLoadManager.IsRestoringSceneFromSaveFile())
        {
            this.SetCurrentHealth(0);
        }
        FSMStateRequest stateChangeRequest = new BodyStateGhosted.Request(perpetrator, instantly);
        this.m_creatureBodyFSM.RequestStateChange(stateChangeRequest);
    }

    /// <summary>
    /// Does nothing for a body that is alive and well; otherwise it queues Idle and clears brain
    /// targets. Health is not restored here.
    /// </summary>
    public void Revive()
    {
        if (this.IsAliveAndWell())
        {
            return;
        }
        FSMStateRequest stateChangeRequest = new FSMStateRequest(typeof(BodyStateIdle));
        this.m_creatureBodyFSM.RequestStateChange(stateChangeRequest);
        this.GetBrain().ResetBrainTargets();
    }

    /// <summary>
    /// Checks run in order: an active object, a level that allows inspection, then god mode or the
    /// player's IsSkyBastard as an instant yes. A ghost needs a player who can see ghosts, and a
    /// live body needs a player who is not a ghost. Marked bodies are then tested by sight
    /// distance, unmarked ones by being dead and near.
    /// </summary>
    public override bool CanBeInspected(Vector3 inspectorPosition)
    {
        if (!base.gameObject.activeSelf)
        {
            return false;
        }
        TMCFinalShippingGame finalShippingGame = GlobalManagers.GetInstance().GetFinalShippingGame();
        if (null != finalShippingGame && !finalShippingGame.m_LevelLayoutControl.IsInspectionAllowed())
        {
            return false;
        }
        if (DebugConsoleScript.s_GodPlayerMode || WorldManager.s_PlayerBody.IsSkyBastard())
        {
            return true;
        }
        bool canBeInspected;
        if (this.IsGhosted())
        {
            if (!WorldManager.s_PlayerBody.CanSeeGhosts())
            {
                return false;
            }
        }
        else 
        {
            if (WorldManager.s_PlayerBody.IsGhosted())
            {
                return false;
            }
        }
        if (this.m_hasBeenMarkedByPlayer)
        {
            Vector3 positionForSight = this.GetPositionForSight(WorldManager.s_worldCamera.transform);
            float sqrMagnitude = (inspectorPosition - positionForSight).sqrMagnitude;
            // Sight distance is the larger of the player brain's sight distance and this body's
            // minimum, or the game's targeting distance when one is running; it is compared
            // squared against the camera sight point.
            float sightDistance = (null == finalShippingGame) ? Mathf.Max(WorldManager.s_PlayerBrain.m_sightDistance, this.m_minVisibilityDistance) : finalShippingGame.GetTargetingDistance();
            canBeInspected = (sqrMagnitude < sightDistance * sightDistance);
        }
        else
        {
            // An unmarked body is inspectable only when it was not alive last frame and is within
            // kInspectDistance of its body centre.
            canBeInspected = !this.WasAliveAndWellLastFrame();
            if (canBeInspected)
            {
                float sqrMagnitude = (inspectorPosition - this.m_BodyCenter.position).sqrMagnitude;
                canBeInspected = (sqrMagnitude < BodyComponentNPC.kInspectDistance * BodyComponentNPC.kInspectDistance);
            }
        }
        return canBeInspected;
    }

    /// <summary>
    /// A trapped creature counts as not alive and well, so checks that use this treat it like a
    /// dead one.
    /// </summary>
    public override bool IsAliveAndWell()
    {
        return !this.IsTrapped() && !this.ShouldBeGhosted();
    }

    public bool IsTrapped()
    {
        return (this.m_bodyStateTrapped == this.m_creatureBodyFSM.GetCurrentBodyState());
    }

    /// <summary>
    /// hasLooped is filled in only while the scripted state is current, and is false otherwise.
    /// </summary>
    public bool IsScripted(out bool hasLooped)
    {
        bool result = false;
        hasLooped = false;
        BodyStateScripted bodyStateScripted = this.m_creatureBodyFSM.GetCurrentBodyState() as BodyStateScripted;
        result = !(null == bodyStateScripted);
        if (result)
        {
            hasLooped = bodyStateScripted.HasLooped();
        }
        return result;
    }

    /// <summary>
    /// Sets m_enteringTrappedState so this frame's update skips movement intent and rotation,
    /// clears motors and impulses, and queues the trapped state; it does nothing if already
    /// trapped.
    /// </summary>
    public void BecomeTrapped()
    {
        if (this.IsTrapped())
        {
            return;
        }
        this.m_enteringTrappedState = true;
        this.ClearVelocityMotorsAndImpulses();
        FSMStateRequest stateChangeRequest = new BodyStateTrapped.Request();
        this.m_creatureBodyFSM.RequestStateChange(stateChangeRequest);
    }

    public void EnterScriptedState(AnimationClip anim, bool bInterruptableAnim, bool applyGravity, bool loopAnim)
    {
        FSMStateRequest stateChangeRequest = new BodyStateScripted.Request(anim, bInterruptableAnim, applyGravity, loopAnim);
        this.m_creatureBodyFSM.RequestStateChange(stateChangeRequest);
    }

    public void ExitScriptedState()
    {
        FSMStateRequest stateChangeRequest = new FSMStateRequest(typeof(BodyStateIdle));
        this.m_creatureBodyFSM.RequestStateChange(stateChangeRequest);
    }

    public void DoHop(Vector3 flattenedMovementIntention, float horizontal, float vertical)
    {
        FSMStateRequest stateChangeRequest = new BodyStateHop.Request(flattenedMovementIntention, horizontal, vertical);
        this.m_creatureBodyFSM.RequestStateChange(stateChangeRequest);
    }

    /// <summary>
    /// A body at zero health is left alone. The very first trap shows a modal tutorial chosen by
    /// input device and sets the global flag; later traps of a marked creature allied with the
    /// player try the pet editing tutorial.
    /// </summary>
    private void TrapConfirmedCallback()
    {
        if (this.ShouldBeGhosted())
        {
            return;
        }
        this.BecomeTrapped();
        LifePoolManager lifePoolManager = GlobalManagers.GetInstance().m_LifePoolManager;
        if (lifePoolManager.m_FirstTrapHasOccurred)
        {
            if (this.HasBeenMarkedByPlayer() && this.m_cachedBehaviorCapabilities.DetermineAllegianceToHero() == TMCAllegiance.Ally)
            {
                GlobalManagers.GetInstance().m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.FreeEditPets, null, null);
            }
        }
        else
        {
            string mouseTutorialText = UtilityMethods.GetLocalizedString("TrapTutorialMouse");
            string gamepadTutorialText = UtilityMethods.GetLocalizedString("TrapTutorialGamepad");
            string text = TMCInputManager.IsUsingMouseAndKeyboard() ? mouseTutorialText : gamepadTutorialText;
            MindSpaceUIManager.DisplayModalText(text, TMCModalDialogueScreen.Purpose.Notification, null);
            lifePoolManager.m_FirstTrapHasOccurred = true;
        }
    }

    /// <summary>
    /// A body with health left is released from the trap through Revive.
    /// </summary>
    private void TrapGiveUpCallback()
    {
        if (this.ShouldBeGhosted())
        {
            return;
        }
        this.Revive();
    }

    /// <summary>
    /// Debug drawing for one evaluated cell: the 2D position's y becomes world z at the body's
    /// height, and the line lasts 3 seconds, red if blocked and magenta if open.
    /// </summary>
    private void TrapCellEvaluationCallback(Vector2 position, bool bBlocked)
    {
        Vector3 cellPosition = new Vector3(position.x, base.transform.position.y, position.y);
        if (bBlocked)
        {
            Debug.DrawLine(base.transform.position, cellPosition, Color.red, 3f);
        }
        else
        {
            Debug.DrawLine(base.transform.position, cellPosition, Color.magenta, 3f);
        }
    }

    /// <summary>
    /// Only a body that is alive and well reacts: its brain gets a trap impulse stimulus and a trap
    /// check is requested.
    /// </summary>
    public override void OnTrapActivation()
    {
        if (!this.IsAliveAndWell())
        {
            return;
        }
        if (null != this.m_brain)
        {
            this.m_brain.ReceiveBrainStim(new BrainStimTrapImpulse());
        }
        this.m_trapCheckPending = true;
    }

    /// <summary>
    /// Only a trapped body requests a re-check, which may release it.
    /// </summary>
    public override void OnTrapDeactivation()
    {
        if (this.IsTrapped())
        {
            this.m_trapCheckPending = true;
        }
    }

    /// <summary>
    /// Builds a tab-indented, multi-line report, and draws the body's name in the world above it as
    /// a side effect.
    /// </summary>
    protected override string DoBodyDebugInfo()
    {
        UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, base.transform.position + base.transform.up, "Currently Debugging\n" + base.name, Color.cyan);
        string debugInfo = "\tDistance From Player: " + this.m_distanceFromPlayer.ToString("0.0") + "\n";
        debugInfo += this.m_creatureLOD.DoCreatureLODDebugInfo();
        debugInfo = debugInfo + "\tCanRotate: " + this.CanRotate() + "\n";
        if (this.m_movementMode == null)
        {
            debugInfo += "\tNo Movement\n";
        }
        else
        {
            debugInfo = debugInfo + "\tMovementMode: " + this.m_movementMode.GetType().ToString() + "\n";
            float magnitude = this.GetCurrentVelocity().magnitude;
            float movementModeSpeed = this.m_movementMode.GetMovementModeSpeed();
            debugInfo = debugInfo + "\tSpeed: " + magnitude.ToString("0.0") + "/" + movementModeSpeed.ToString("0.0");
            if (this.m_isForcedToUseWalkingSpeed)
            {
                debugInfo += " (forced to walk)\n";
            }
            else
            {
                debugInfo = debugInfo + " (" + (100f * magnitude / movementModeSpeed).ToString("0.0") + "%)\n";
            }
        }
        if (this.m_cachedBehaviorCapabilities != this.m_selfBehaviorComCreature)
        {
            debugInfo += "\t[GROUPTHINK]\n";
        }
        debugInfo = debugInfo + "\tIsVisibleToCamera: " + this.IsBodyVisibleToAnyCamera().ToString() + "\n";
        debugInfo = debugInfo + "\tBumpDetected: " + this.m_bumpDetected + "\n";
        debugInfo = debugInfo + "\tHeadBumpDetected: " + this.m_headBumpDetected + "\n";
        debugInfo = debugInfo + "\tPushingAgainstStep: " + this.m_pushingAgainstStep + "\n";
        if (this.HasActiveVelocityMotors())
        {
            debugInfo += "\tApplying Velocity Motors\n";
        }
        else
        {
            if (this.m_currentlyBeingThrownOrCarried)
            {
                debugInfo += "\tBeing Thrown or Carried";
                debugInfo = debugInfo + " | ObstructedDuringPickup: " + this.m_obstructedDuringPickup.ToString() + "\n";
            }
            else
            {
                // The check keeps Acos within its domain; 57.29578 converts radians to degrees, so
                // an up component of 0.866 reports 30.0.
                float groundUpDot = Vector3.Dot(this.m_lastGroundNormal, Vector3.up);
                float radians = 0f;
                if (groundUpDot <= 1f)
                {
                    radians = Mathf.Acos(groundUpDot);
                }
                float slopeDegrees = 57.29578f * radians;
                if (this.m_platform)
                {
                    debugInfo = debugInfo + "\tAttached To " + this.m_platform.name + " (" + slopeDegrees.ToString("0.0") + " degree slope)\n";
                }
                else
                {
                    debugInfo = debugInfo + "\tIsGrounded: " + this.IsOnGround().ToString() + " (" + slopeDegrees.ToString("0.0") + " degree slope)\n";
                }
            }
        }
        if (this.m_playerIsRidingMeLikeAPony)
        {
            debugInfo += "\tBeing a Pony\n";
        }
        else
        {
            debugInfo = debugInfo + "\tReceptiveToMounting: " + this.m_receptiveToMounting.ToString() + "\n";
        }
        debugInfo += this.m_creatureBodyFSM.DoBodyFSMDebugInfo();
        return debugInfo + this.m_brain.GetBrainDebugInfo();
    }

    /// <summary>
    /// Needs the drain debug switch on, health above zero and a player who is not a ghost. The body
    /// must then be marked, trapped or ghosted, or its current behaviour source has no movement
    /// data. Finally the drainer must be within m_DrainableDistance of the body centre, compared
    /// squared.
    /// </summary>
    public override bool CanStartDrain(Vector3 DrainerPosition)
    {
        if (!DebugConsoleScript.s_drainEnabled)
        {
            return false;
        }
        BodyState currentBodyState = this.m_creatureBodyFSM.GetCurrentBodyState();
        bool canStartDrain = this.GetCurrentHealth() > 0 && !WorldManager.s_PlayerObjectScript.isGhosted;
        if (canStartDrain)
        {
            bool isMarkedTrappedOrGhosted = this.m_hasBeenMarkedByPlayer || this.m_bodyStateTrapped == currentBodyState || this.m_bodyStateGhosted == currentBodyState;
            BehaviorComCreature behaviorComCreature = this.GetBehaviorCapabilities(true) as BehaviorComCreature;
            canStartDrain = (isMarkedTrappedOrGhosted || null == behaviorComCreature.m_movementData);
        }
        if (canStartDrain)
        {
            float sqrMagnitude = (this.m_BodyCenter.position - DrainerPosition).sqrMagnitude;
            canStartDrain = (sqrMagnitude <= this.m_DrainableDistance * this.m_DrainableDistance);
        }
        return canStartDrain;
    }

    public override void StartLifeDrain()
    {
    }

    /// <summary>
    /// Takes all remaining health at once and returns the amount taken, 0 when already empty;
    /// ghosting waits for StopLifeDrain.
    /// </summary>
    protected override int DoLifeDrainDerived()
    {
        int currentHealth = this.GetCurrentHealth();
        if (currentHealth > 0)
        {
            this.SetCurrentHealth(0);
        }
        return currentHealth;
    }

    public override void StopLifeDrain()
    {
        if (this.ShouldBeGhosted())
        {
            this.BecomeGhosted(null, false);
        }
    }

    /// <summary>
    /// Fill is allowed for a ghost, or for a creature whose current behaviour source is allied with
    /// the player.
    /// </summary>
    protected override bool CanStartFillDerived()
    {
        BodyState currentBodyState = this.m_creatureBodyFSM.GetCurrentBodyState();
        return this.m_bodyStateGhosted == currentBodyState || this.m_cachedBehaviorCapabilities.IsAlly(GroupID.ThePlayerID);
    }

    public override void StartLifeFill()
    {
        this.m_BreakApartComponent.DrainMesh();
        this.m_VisibleBlood.renderer.enabled = true;
    }

    /// <summary>
    /// Plays the fill effect, tops health up to max and returns the amount added; max 30 with 12
    /// current returns 18. When health is already at or above max, health is left unchanged.
    /// </summary>
    protected override int DoLifeFillDerived()
    {
        int currentHealth = this.GetCurrentHealth();
        FXManager.PlayEffect(base.gameObject, this.m_FillingFX);
        int maxHealth = this.GetMaxHealth();
        int healthAdded = maxHealth - currentHealth;
        if (healthAdded > 0)
        {
            this.SetCurrentHealth(maxHealth);
        }
        return healthAdded;
    }

    public override void StopLifeFill()
    {
        this.m_BreakApartComponent.ReviveMesh();
        this.m_VisibleBlood.renderer.enabled = false;
        this.RemoveMindSwapTreasureGlow();
    }

    public bool CanPickupBeToggled()
    {
        return !this.m_alwaysImmobile;
    }

    /// <summary>
    /// Checked in order: enabled, not always immobile, the behaviour allows pickup, a ghost needs a
    /// player who can see ghosts, and a ghosted player may pick up ghosts only.
    /// </summary>
    public override bool CanBePickedUp(bool PlayerGhosted)
    {
        if (!base.enabled)
        {
            return false;
        }
        if (this.m_alwaysImmobile)
        {
            return false;
        }
        if (!this.m_cachedBehaviorCapabilities.m_canBePickedUp)
        {
            return false;
        }
        bool isGhosted = this.IsGhosted();
        if (isGhosted && !WorldManager.s_PlayerBody.CanSeeGhosts())
        {
            return false;
        }
        if (PlayerGhosted)
        {
            return isGhosted;
        }
        return true;
    }

    /// <summary>
    /// Shrinks the controller to a sphere at the bottom of its capsule for flight: height becomes
    /// the radius and the centre drops by half the height minus the radius, keeping the bottom in
    /// place. Height 2, radius 0.5 and centre y 1 become height 0.5 at centre y 0.5, which Unity
    /// treats as a sphere of radius 0.5. The step offset is 0 while flattened.
    /// </summary>
    private void PrepareCollisionForThrow()
    {
        Vector3 flattenedCenter = this.m_charController.center - Vector3.up * (this.m_charController.height * 0.5f - this.m_charController.radius);
        this.m_charController.height = this.m_charController.radius;
        this.m_charController.center = flattenedCenter;
        this.m_charController.stepOffset = 0f;
        this.m_collisionFlattenedForThrow = true;
    }

    /// <summary>
    /// Acts only after a flatten: restores the height and centre captured in AwakeBody, sets the
    /// step offset to 1, and queues a collidability refresh. ApplyMovement sets the step offset
    /// again on its next run.
    /// </summary>
    private void ResetCollisionAfterThrow()
    {
        if (this.m_collisionFlattenedForThrow)
        {
            this.m_charController.height = this.m_originalControllerHeight;
            this.m_charController.center = this.m_originalControllerCenter;
            this.m_charController.stepOffset = 1f;
            this.m_collisionFlattenedForThrow = false;
            this.InduceCollidabilityRefresh();
        }
    }

    public bool IsBeingCarried()
    {
        return this.m_isBeingCarriedByPlayer;
    }

    /// <summary>
    /// Called from OnControllerColliderHit, so any contact discards stored hover movement.
    /// </summary>
    public void ClearMovementPotential()
    {
        this.m_storedMovement = 0f;
    }

    /// <summary>
    /// Stored only for hover bodies or ghosts, keeping the larger of the old and new amounts rather
    /// than adding them.
    /// </summary>
    public void InjectMovementPotential(float movementPotential)
    {
        MovementModeHover movementModeHover = this.m_movementMode as MovementModeHover;
        if (null != movementModeHover || this.IsGhosted())
        {
            this.m_storedMovement = Mathf.Max(movementPotential, this.m_storedMovement);
        }
    }

    public bool HasStoredMovementPotential()
    {
        return this.m_storedMovement > 0f;
    }

    /// <summary>
    /// Releases stored movement at 3 units per second, optionally times the hover throw multiplier,
    /// and never more than what remains. For example, 0.42 stored at 0.02 s steps releases 0.06 per
    /// step and runs out after 7 steps.
    /// </summary>
    public float ExtractStoredMovement(float deltaSeconds, bool useMultiplier)
    {
        float result = 3f * deltaSeconds;
        if (useMultiplier)
        {
            result *= this.GetThrowStrengthMultiplierForHover();
        }
        if (result > this.m_storedMovement)
        {
            result = this.m_storedMovement;
            this.m_storedMovement = 0f;
        }
        else
        {
            this.m_storedMovement -= result;
        }
        return result;
    }

    /// <summary>
    /// Pickup marks the body carried and thrown, clears motors, marks it owned, queues a
    /// collidability refresh if active, flattens the controller, cancels the ability and queues the
    /// carried state, and always reports it as throwable. Drop queues a landing footstep, resets
    /// fall speed and ground grace, and reports it as not throwable if obstructed, moving it to the
    /// player's collider centre in that case.
    /// </summary>
    public void OnPickupOrDrop(bool bPickup, out bool safeToThrow)
    {
        bool isActiveAndEnabled = base.enabled && base.gameObject.activeInHierarchy;
        this.m_isBeingCarriedByPlayer = bPickup;
        if (bPickup)
        {
            safeToThrow = true;
            this.m_currentlyBeingThrownOrCarried = true;
            this.ClearVelocityMotorsAndImpulses();
            this.MarkAsOwnedByPlayer(true);
            if (isActiveAndEnabled)
            {
                this.InduceCollidabilityRefresh();
            }
            this.PrepareCollisionForThrow();
            this.CancelAbilityUsage();
            FSMStateRequest stateChangeRequest = new BodyStateBeingCarried.Request();
            this.m_creatureBodyFSM.RequestStateChange(stateChangeRequest);
        }
        else
        {
            this.m_footstepSoundQueued = true;
            this.m_fallingVelocity = 0f;
            this.m_numStepsUntilConsideredOffGround = 0;
            safeToThrow = !this.m_obstructedDuringPickup;
            // The thrown flag stays set after a drop until DoBodyTranslation sees the body settle.
            if (this.m_obstructedDuringPickup)
            {
                base.transform.position = WorldManager.s_PlayerBody.GetColliderCenter();
            }
        }
    }

    public BrainComponentAI GetBrain()
    {
        return this.m_brain;
    }

    public ActionData GetCurrentActionData()
    {
        ActionData result = null;
        if (this.m_actionAbility != null)
        {
            result = this.m_actionAbility.GetActionData();
        }
        return result;
    }

    /// <summary>
    /// Only stores a target; CheckForAbilityUsageRequest fires it once the body is idle. Ignored
    /// when that target is already pending, when the AI no-attack debug switch is on, or without an
    /// action. Passing null clears a pending target.
    /// </summary>
    public void RequestAbilityUsage(BodyComponent intendedVictim)
    {
        if (this.m_intendedAbilityTarget == intendedVictim)
        {
            return;
        }
        if (DebugConsoleScript.s_AIDontAttack)
        {
            return;
        }
        if (this.m_actionAbility == null)
        {
            return;
        }
        this.m_intendedAbilityTarget = intendedVictim;
    }

    public void CancelAbilityUsage()
    {
        this.m_intendedAbilityTarget = null;
        if (this.m_actionAbility != null)
        {
            this.m_actionAbility.CancelAction();
        }
    }

    /// <summary>
    /// Keeps the target and waits while carried or not idle, and drops it if the body is not alive.
    /// Otherwise notifies the body event listeners, attempts the action, and clears the request so
    /// it fires only once.
    /// </summary>
    private void CheckForAbilityUsageRequest()
    {
        if (null == this.m_intendedAbilityTarget)
        {
            return;
        }
        if (this.m_isBeingCarriedByPlayer)
        {
            return;
        }
        if (!this.WasAliveAndWellLastFrame())
        {
            this.m_intendedAbilityTarget = null;
            return;
        }
        if (!this.IsIdle())
        {
            return;
        }
        this.m_bodyEventListenersIterator = this.m_bodyEventListeners.GetEnumerator();
        while (this.m_bodyEventListenersIterator.MoveNext())
        {
            this.m_bodyEventListenersIterator.Current.OnBodyDoAttack(this, this.m_intendedAbilityTarget);
        }
        this.m_actionAbility.AttemptAction(this.m_intendedAbilityTarget);
        this.m_intendedAbilityTarget = null;
    }

    public void AttemptSpecificBodyAction(FSMStateRequest stateChangeRequest)
    {
        this.m_creatureBodyFSM.RequestStateChange(stateChangeRequest);
    }

    /// <summary>
    /// The ability's end hook runs first, then the brain is told which action data ended.
    /// </summary>
    public void OnActionEnd(ActionAbility endedAction)
    {
        endedAction.OnActionEnd();
        this.m_brain.ReceiveBrainStim(new BrainStimActionEnd(endedAction.GetActionData()));
    }

    public void QueueFootstepSound()
    {
        this.m_footstepSoundQueued = true;
    }

    /// <summary>
    /// Animation event: plays a footstep only while grounded and moving faster than about 0.32
    /// units per second, since the squared speed must exceed 0.1.
    /// </summary>
    private void FootstepAnimEvent()
    {
        if (this.IsOnGround()) {
            if (this.GetCurrentVelocity().sqrMagnitude > 0.1f) {
                this.PlayFootstepSound();
            }
        }
    }

    /// <summary>
    /// A dead body's queued footstep is cancelled, but the cue still plays this once. Otherwise a
    /// queued footstep stays queued until it plays while the body is grounded.
    /// </summary>
    private void PlayFootstepSound()
    {
        if (!this.WasAliveAndWellLastFrame())
        {
            this.m_footstepSoundQueued = false;
        }
        if (this.m_bodySockets.m_audioFootstepCue)
        {
            SECTR_AudioSystem.Play(this.m_bodySockets.m_audioFootstepCue, base.transform, Vector3.zero, false);
        }
        if (this.m_footstepSoundQueued)
        {
            this.m_footstepSoundQueued = !this.IsOnGround();
        }
    }

    /// <summary>
    /// Animation event forwarded to the melee state; it is ignored in any other state.
    /// </summary>
    private void MeleeDamage(float duration)
    {
        BodyStateMeleeAttack bodyStateMeleeAttack = this.m_creatureBodyFSM.GetCurrentBodyState() as BodyStateMeleeAttack;
        if (bodyStateMeleeAttack != null)
        {
            bodyStateMeleeAttack.OnMeleeDamageAnimEvent(duration);
        }
    }

    /// <summary>
    /// Animation event forwarded to the hit reaction state; it is ignored in any other state.
    /// </summary>
    private void DeathEvent()
    {
        BodyStateHitReaction bodyStateHitReaction = this.m_creatureBodyFSM.GetCurrentBodyState() as BodyStateHitReaction;
        if (bodyStateHitReaction != null)
        {
            bodyStateHitReaction.OnDeathAnimEvent();
        }
    }

    /// <summary>
    /// Keeps the lookup sparse: a multiplier of 1 removes the entry, and any other value sets or
    /// adds it. The out value is the previous multiplier when one existed, 1 when the type was
    /// absent and a value is added, and 0 from TryGetValue's default when absent and 1 is
    /// requested.
    /// </summary>
    public void SetDamageMultiplier(DamageType damageType, float multiplier, out float originalMultiplierValue)
    {
        if (this.m_damageMultiplierLookup.TryGetValue(damageType, out originalMultiplierValue))
        {
            if (multiplier == 1f)
            {
                this.m_damageMultiplierLookup.Remove(damageType);
            }
            else
            {
                this.m_damageMultiplierLookup[damageType] = multiplier;
            }
        }
        else
        {
            if (multiplier != 1f)
            {
                originalMultiplierValue = 1f;
                this.m_damageMultiplierLookup.Add(damageType, multiplier);
            }
        }
    }

    /// <summary>
    /// Hit effects without a state change: fire, parasite or generic effects for a live body, then
    /// a death check is queued in either case.
    /// </summary>
    private void DoWeakHitReaction(BodyComponentNPC perpetratorBody, int damageAmount, DamageType damageType)
    {
        if (this.WasAliveAndWellLastFrame())
        {
            switch (damageType)
            {
                case DamageType.Fire:
                    this.m_bodyStateHitReaction.PlayBurnFX(damageAmount);
                    break;
                case DamageType.Parasite:
                    this.m_bodyStateHitReaction.PlayParasiteFX(damageAmount);
                    break;
                default:
                    this.m_bodyStateHitReaction.PlayHitFX(damageAmount);
                    break;
            }
        }
        this.InduceDeathCheck(perpetratorBody, damageType);
    }

    /// <summary>
    /// Only the latest perpetrator and damage type are kept; UpdateBodyDerived resolves the check
    /// once per frame.
    /// </summary>
    private void InduceDeathCheck(BodyComponentNPC perpetrator, DamageType damageType)
    {
        this.m_pendingDeathCheck = true;
        this.m_pendingDeathPerp = perpetrator;
        this.m_pendingDeathDamageType = damageType;
    }

    /// <summary>
    /// Applies one hit to a body that was alive last frame. While the body is being mind swapped,
    /// hits other than the swapper's control and finish damage from another body are absorbed and
    /// only alert nearby NPCs. A parasite carrier struck by a non-spore perpetrator retaliates if
    /// immortal, or else takes its whole max health as damage. Other hits scale damage and impulse
    /// by the type's multiplier; 1.5 turns 6 into 9.
    /// </summary>
    protected override void TakeDamageDerived(int damageAmount, BodyComponentNPC perpetrator, DamageType damageType, Vector3 impulse, float impulseDuration, bool shielded)
    {
        if (!this.WasAliveAndWellLastFrame())
        {
            return;
        }
        GlobalManagers instance = GlobalManagers.GetInstance();
        if (this.m_bodyStateBeingMindSwapped == this.m_creatureBodyFSM.GetCurrentBodyState() && damageType != DamageType.MindSwapFinish && damageType != DamageType.MindSwapControl && perpetrator != this)
        {
            this.m_creatureLOD.DelayDormancy();
            instance.m_NPCManager.BroadcastBrainStimToAllNPCs(this, new BrainStimEnemyConfirmed(perpetrator, this, true), this.GetHeadPosition(), BrainStimEnemyConfirmed.s_broadcastDistance, false);
            return;
        }
        if (this.m_parasiteStatus == ParasiteStatus.Carrier && null != perpetrator && DamageType.Spore != damageType)
        {
            if (this.m_immortal)
            {
                this.CheckForParasiteRevenge(perpetrator, damageType);
            }
            else
            {
                damageAmount = this.GetMaxHealth();
            }
        }
        else
        {
            float multiplier;
            if (this.m_damageMultiplierLookup.TryGetValue(damageType, out multiplier))
            {
                damageAmount = Mathf.RoundToInt(multiplier * damageAmount);
                impulse *= multiplier;
            }
        }
        // From here the damage type decides knockback and whether a full hit reaction is allowed.
        bool allowFullHitReaction = true;
        // Knockback needs a body the tractor beam can move and an impulse whose squared length
        // exceeds 0.1.
        bool applyKnockback = this.CanBeAffectedByTractorBeam() && impulse.sqrMagnitude > 0.1f;
        switch (damageType)
        {
            case DamageType.TractorBeam:
                // Tractor beam on an immune or immovable body gives no knockback and tries a
                // tutorial; otherwise the starting pose is released.
                applyKnockback &= !this.m_immuneToTractorBeam;
                if (this.m_immuneToTractorBeam || this.m_alwaysImmobile)
                {
                    instance.m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.ImmuneToTractorBeam, null, null);
                }
                else
                {
                    this.RelaxStartingPose();
                }
                break;
            case DamageType.Spore:
                allowFullHitReaction = false;
                // Immune bodies take a flat 1 damage from spores, and a vulnerable body becomes
                // infected; carriers and infected bodies keep their status.
                if (m_immuneToParasite) {
                    damageAmount = 1;
                }
                else if (this.m_parasiteStatus == ParasiteStatus.Vulnerable) {
                    this.SetParasiteStatus(ParasiteStatus.Infected);
                }
                break;
            case DamageType.Fire:
                allowFullHitReaction = false;
                break;
            case DamageType.Parasite:
                allowFullHitReaction = false;
                break;
            case DamageType.Vacuum:
                allowFullHitReaction = false;
                break;
            case DamageType.MindSwapControl:
                // Mind swap control starts the being-swapped state when allowed, without a full
                // hit reaction.
                if (this.m_canHaveMindSwapped)
                {
                    FSMStateRequest stateChangeRequest = new BodyStateBeingMindSwapped.Request(perpetrator);
                    this.m_creatureBodyFSM.RequestStateChange(stateChangeRequest);
                    allowFullHitReaction = false;
                }
                break;
            default:
                // Other types lose knockback on planted bodies, and on immobile ones flagged
                // immune while immobile; an infected body gets no full hit reaction.
                if (applyKnockback)
                {
                    applyKnockback = !this.IsPlanted();
                    if (applyKnockback && this.m_immuneToKnockbackWhileImmobile)
                    {
                        applyKnockback = !this.IsImmobile();
                    }
                    
                }
                if (this.m_parasiteStatus == ParasiteStatus.Infected)
                {
                    allowFullHitReaction = false;
                }
                break;
        }
        // Any damage or knockback postpones LOD dormancy.
        bool isDamaging = damageAmount > 0;
        if (isDamaging || applyKnockback)
        {
            this.m_creatureLOD.DelayDormancy();
        }
        // Stimuli and knockback need a perpetrator other than this body; tractor beam knockback
        // also stores 0.42 of hover movement.
        if (null != perpetrator && perpetrator != this)
        {
            if (applyKnockback)
            {
                this.ApplyVelocityMotor(perpetrator.gameObject, impulse, impulseDuration);
                if (damageType == DamageType.TractorBeam)
                {
                    this.InjectMovementPotential(0.42f);
                }
            }
            this.m_brain.ReceiveBrainStim(new BrainStimAttacked(perpetrator, damageAmount));
            instance.m_NPCManager.BroadcastBrainStimToAllNPCs(this, new BrainStimEnemyConfirmed(perpetrator, this, true), this.GetHeadPosition(), BrainStimEnemyConfirmed.s_broadcastDistance, false);
        }
        if (isDamaging)
        {
            // Health is clamped at zero, and the amount actually lost goes to the life pool except
            // for parasite damage; 5 health hit for 8 sends 5.
            int newHealth = Math.Max(0, this.GetCurrentHealth() - damageAmount);
            if (!this.m_immortal && !DebugConsoleScript.s_GodCreaturesMode)
            {
                if (damageType != DamageType.Parasite)
                {
                    instance.m_LifePoolManager.SendDamageToWell(this.GetCurrentHealth() - newHealth);
                }
                this.SetCurrentHealth(newHealth);
            }
            // newHealth is computed even for immortal or god-mode bodies, so a blow that would
            // reach zero still requests the full hit reaction state.
            if (newHealth == 0 || (allowFullHitReaction && !this.IsCurrentlyAttacking()))
            {
                BodyStateHitReaction.Request hitReactionRequest = new BodyStateHitReaction.Request(perpetrator, damageAmount, damageType);
                this.m_creatureBodyFSM.RequestStateChange(hitReactionRequest);
            }
            else
            {
                this.DoWeakHitReaction(perpetrator, damageAmount, damageType);
            }
        }
    }

    /// <summary>
    /// Melee and ranged states count as attacking, and a full hit reaction does not interrupt them
    /// unless health reaches zero.
    /// </summary>
    private bool IsCurrentlyAttacking()
    {
        BodyState currentBodyState = this.m_creatureBodyFSM.GetCurrentBodyState();
        return currentBodyState == this.m_bodyStateMeleeAttack || currentBodyState == this.m_bodyStateRangedAction;
    }

    /// <summary>
    /// Creates the beam under the body centre on first use, then redraws it each update from the
    /// thinker's focal point to this body's, with a random 4 to 7 segments and this creature's beam
    /// colour.
    /// </summary>
    private void UpdateGroupThinkFX(BodyComponentNPC thinkerBody)
    {
        if (null == this.m_GroupThinkFX)
        {
            GameObject groupThinkBeam = UnityEngine.Object.Instantiate(GlobalManagers.GetInstance().m_NPCManager.m_groupThinkBeam.gameObject, this.m_BodyCenter.position, base.transform.rotation) as GameObject;
            groupThinkBeam.transform.SetParent(this.m_BodyCenter);
            this.m_GroupThinkFX = groupThinkBeam.GetComponent<LineRenderer>();
        }
        this.m_GroupThinkFX.gameObject.SetActive(true);
        Vector3 selfFocalPoint = this.GetFillDrainFocalPoint();
        Vector3 thinkerFocalPoint = thinkerBody.GetFillDrainFocalPoint();
        int segments = UnityEngine.Random.Range(4, 8);
        TMC_UtilityFX.UpdateGroupThinkLine(ref this.m_GroupThinkFX, thinkerFocalPoint, selfFocalPoint, segments, 1f, this.m_groupThinkBeamColor);
    }

    /// <summary>
    /// Stored and saved; PostLoadBodyDerived applies it as a zero-damage spore hit.
    /// </summary>
    public void SetParasiteUponSaveLoad(bool wantInfect)
    {
        this.m_infectWithParasiteUponLoad = wantInfect;
    }

    public override bool ShouldSaveLoadTheTransform()
    {
        return true;
    }

    /// <summary>
    /// Writes behaviours, flags and parasite state under tags built from the instance ID, then the
    /// platform ID and offset when on a platform, then brain state. Tag names must match
    /// LoadBodyDerived; the marked flag is stored under the tag m_hasBeenInspectedByPlayer.
    /// </summary>
    protected override void SaveBodyDerived(ES2Writer activeWriter, string savedInstanceID)
    {
        this.m_selfBehaviorComCreature.SaveBehaviors(activeWriter, savedInstanceID);
        activeWriter.Write<bool>(this.m_hasBeenMarkedByPlayer, BodyComponent.CreateSaveTag(savedInstanceID, "m_hasBeenInspectedByPlayer"));
        activeWriter.Write<bool>(this.m_canBeSummonedFromMap, BodyComponent.CreateSaveTag(savedInstanceID, "m_canBeSummonedFromMap"));
        activeWriter.Write<bool>(this.m_holdStartingPose, BodyComponent.CreateSaveTag(savedInstanceID, "m_holdStartingPose"));
        activeWriter.Write<bool>(this.IsTrapped(), BodyComponent.CreateSaveTag(savedInstanceID, "IsTrapped"));
        activeWriter.Write<bool>(this.ShouldBeGhosted(), BodyComponent.CreateSaveTag(savedInstanceID, "ShouldBeGhosted"));
        activeWriter.Write<bool>(this.m_isBeingCarriedByPlayer, BodyComponent.CreateSaveTag(savedInstanceID, "m_isBeingCarriedByPlayer"));
        activeWriter.Write<bool>(this.m_playerIsRidingMeLikeAPony, BodyComponent.CreateSaveTag(savedInstanceID, "m_playerIsRidingMeLikeAPony"));
        activeWriter.Write<bool>(this.m_alwaysImmobile, BodyComponent.CreateSaveTag(savedInstanceID, "m_alwaysImmobile"));
        activeWriter.Write<ParasiteStatus>(this.m_parasiteStatus, BodyComponent.CreateSaveTag(savedInstanceID, "m_parasiteStatus"));
        activeWriter.Write<float>(this.m_parasiteTimer, BodyComponent.CreateSaveTag(savedInstanceID, "m_parasiteTimer"));
        activeWriter.Write<bool>(this.m_infectWithParasiteUponLoad, BodyComponent.CreateSaveTag(savedInstanceID, "m_infectWithParasiteUponLoad"));
        activeWriter.Write<bool>(null != this.m_mindSwapTreasureGlow, BodyComponent.CreateSaveTag(savedInstanceID, "hasMindSwapTreasureGlow"));
        if (this.m_platform)
        {
            this.m_savedPlatformID = GlobalManagers.GetInstance().m_SaveLoadManager.GetIDFromGameObject(this.m_platform.gameObject);
            // Offset from the platform origin; while rising it is raised by 0.08 times the
            // vertical speed, so 5 units per second adds 0.4.
            this.m_savedPlatformOffset = base.transform.position - this.m_platform.transform.position;
            float verticalSpeed = this.GetCurrentVelocity().y;
            if (verticalSpeed > 0f)
            {
                this.m_savedPlatformOffset.y = this.m_savedPlatformOffset.y + 0.08f * verticalSpeed;
            }
            activeWriter.Write<string>(this.m_savedPlatformID, BodyComponent.CreateSaveTag(savedInstanceID, "m_savedPlatformID"));
            activeWriter.Write<Vector3>(this.m_savedPlatformOffset, BodyComponent.CreateSaveTag(savedInstanceID, "m_savedPlatformOffset"));
        }
        BrainComponentAI brain = this.GetBrain();
        if (null != brain)
        {
            brain.SaveBrain(activeWriter, savedInstanceID);
        }
    }

    /// <summary>
    /// Clears parasite status, pending infection, behaviours, brain and treasure glow so
    /// LoadBodyDerived starts from a known state.
    /// </summary>
    protected override void PreLoadBodyDerived()
    {
        this.SetParasiteStatus(ParasiteStatus.Vulnerable);
        this.m_infectWithParasiteUponLoad = false;
        this.m_selfBehaviorComCreature.PreLoadBehaviors();
        BrainComponentAI brain = this.GetBrain();
        if (null != brain)
        {
            brain.PreLoadBrain();
        }
        this.RemoveMindSwapTreasureGlow();
    }

    /// <summary>
    /// Required tags use Read; tags that may be missing use SafeRead, which reports whether the tag
    /// was read. Order of state changes matters here: parasite status is applied before its timer
    /// is read so the read value wins over the reset.
    /// </summary>
    protected override void LoadBodyDerived(ES2Reader activeReader, string savedInstanceID)
    {
        this.m_selfBehaviorComCreature.LoadBehaviors(activeReader, savedInstanceID);
        this.m_hasBeenMarkedByPlayer = activeReader.Read<bool>(BodyComponent.CreateSaveTag(savedInstanceID, "m_hasBeenInspectedByPlayer"));
        UtilityMethods.SafeRead<bool>(ref this.m_canBeSummonedFromMap, activeReader, BodyComponent.CreateSaveTag(savedInstanceID, "m_canBeSummonedFromMap"));
        this.m_holdStartingPose = activeReader.Read<bool>(BodyComponent.CreateSaveTag(savedInstanceID, "m_holdStartingPose"));
        this.m_isBeingCarriedByPlayer = activeReader.Read<bool>(BodyComponent.CreateSaveTag(savedInstanceID, "m_isBeingCarriedByPlayer"));
        UtilityMethods.SafeRead<bool>(ref this.m_playerIsRidingMeLikeAPony, activeReader, BodyComponent.CreateSaveTag(savedInstanceID, "m_playerIsRidingMeLikeAPony"));
        // When the immobile tag is missing and the object is named MushroomWizard, the body is
        // made mobile.
        if (!UtilityMethods.SafeRead<bool>(ref this.m_alwaysImmobile, activeReader, BodyComponent.CreateSaveTag(savedInstanceID, "m_alwaysImmobile")) && base.name.Equals("MushroomWizard"))
        {
            this.m_alwaysImmobile = false;
        }
        bool hasMindSwapTreasureGlow = false;
        UtilityMethods.SafeRead<bool>(ref hasMindSwapTreasureGlow, activeReader, BodyComponent.CreateSaveTag(savedInstanceID, "hasMindSwapTreasureGlow"));
        if (hasMindSwapTreasureGlow)
        {
            this.AddMindSwapTreasureGlow();
        }
        ParasiteStatus parasiteStatus = activeReader.Read<ParasiteStatus>(BodyComponent.CreateSaveTag(savedInstanceID, "m_parasiteStatus"));
        // Goes through SetParasiteStatus so the effect, loop cue and attachment are rebuilt for
        // the loaded status.
        this.SetParasiteStatus(parasiteStatus);
        this.m_parasiteTimer = activeReader.Read<float>(BodyComponent.CreateSaveTag(savedInstanceID, "m_parasiteTimer"));
        this.m_infectWithParasiteUponLoad = activeReader.Read<bool>(BodyComponent.CreateSaveTag(savedInstanceID, "m_infectWithParasiteUponLoad"));
        // Trapped and ghosted are only remembered here; PostLoadBodyDerived turns them into FSM
        // requests.
        this.m_wasTrappedDuringPreviousSave = activeReader.Read<bool>(BodyComponent.CreateSaveTag(savedInstanceID, "IsTrapped"));
        this.m_wasGhostedDuringPreviousSave = activeReader.Read<bool>(BodyComponent.CreateSaveTag(savedInstanceID, "ShouldBeGhosted"));
        this.m_savedPlatformID = string.Empty;
        this.m_savedPlatformOffset = Vector3.zero;
        // The offset is read only when a platform ID tag exists.
        if (UtilityMethods.SafeRead<string>(ref this.m_savedPlatformID, activeReader, BodyComponent.CreateSaveTag(savedInstanceID, "m_savedPlatformID")))
        {
            this.m_savedPlatformOffset = activeReader.Read<Vector3>(BodyComponent.CreateSaveTag(savedInstanceID, "m_savedPlatformOffset"));
        }
        BrainComponentAI brain = this.GetBrain();
        if (null != brain)
        {
            brain.LoadBrain(activeReader, savedInstanceID);
        }
    }

    /// <summary>
    /// Behaviours are flagged for rebuild in every case. For an active object, the saved situation
    /// is restored: trapped, ghosted or revived, carried or refreshed collision, riding collision,
    /// brain, platform placement and any pending infection.
    /// </summary>
    protected override void PostLoadBodyDerived()
    {
        this.m_selfBehaviorComCreature.PostLoadBehaviors();
        this.m_behaviorsNeedInitializing = true;
        if (base.gameObject.activeInHierarchy)
        {
            if (this.m_wasTrappedDuringPreviousSave)
            {
                if (!this.IsTrapped())
                {
                    this.BecomeTrapped();
                }
            }
            else
            {
                if (this.m_wasGhostedDuringPreviousSave)
                {
                    this.BecomeGhosted(null, true);
                }
                else
                {
                    this.Revive();
                }
            }
            if (this.m_isBeingCarriedByPlayer)
            {
                WorldManager.s_PlayerBody.PickupNPC(this);
            }
            else
            {
                this.InduceCollidabilityRefresh();
            }
            if (this.m_playerIsRidingMeLikeAPony && null != this.m_ridingBox)
            {
                CharacterController charController = WorldManager.s_PlayerBody.GetCharController();
                // Makes the riding box solid against the player again for a player who was riding
                // at save time.
                UtilityMethods.SafeIgnoreCollision(charController, this.m_ridingBox, false);
            }
            BrainComponentAI brain = this.GetBrain();
            if (null != brain)
            {
                brain.PostLoadBrain();
            }
            if (this.m_savedPlatformID.Length > 0)
            {
                GameObject gameObjectFromID = GlobalManagers.GetInstance().m_SaveLoadManager.GetGameObjectFromID(this.m_savedPlatformID);
                if (gameObjectFromID)
                {
                    BoxCollider platformCollider = gameObjectFromID.GetComponent<BoxCollider>();
                    if (platformCollider)
                    {
                        // The body is placed 0.25 above the saved offset from the platform's
                        // current position before attaching.
                        this.m_savedPlatformOffset.y = this.m_savedPlatformOffset.y + 0.25f;
                        base.transform.position = this.m_savedPlatformOffset + platformCollider.transform.position;
                        this.AttachToPlatform(platformCollider);
                    }
                }
            }
            if (this.m_infectWithParasiteUponLoad)
            {
                // A zero-damage spore hit infects a vulnerable body through TakeDamageDerived's
                // Spore branch.
                this.TakeDamage(0, null, DamageType.Spore, Vector3.zero, 0f);
                this.m_infectWithParasiteUponLoad = false;
            }
        }
    }

    public AnimTreeDriverCreature GetAnimDriver()
    {
        return this.m_animTreeDriver;
    }

    /// <summary>
    /// Creates the glow once at the body centre and parents it; repeated calls do nothing while one
    /// exists.
    /// </summary>
    public void AddMindSwapTreasureGlow()
    {
        if (null == this.m_mindSwapTreasureGlow)
        {
            Transform bodyCenter = this.m_BodyCenter;
            this.m_mindSwapTreasureGlow = (UnityEngine.Object.Instantiate(GlobalManagers.GetInstance().m_globalInfoComponent.m_abilitiesConfigPrefab.m_mindSwapTreasureGlowPrefab, bodyCenter.position, bodyCenter.rotation) as GameObject);
            this.m_mindSwapTreasureGlow.transform.SetParent(bodyCenter);
        }
    }

    public void RemoveMindSwapTreasureGlow()
    {
        if (null != this.m_mindSwapTreasureGlow)
        {
            this.m_mindSwapTreasureGlow.transform.SetParent(null);
            UnityEngine.Object.Destroy(this.m_mindSwapTreasureGlow);
            this.m_mindSwapTreasureGlow = null;
        }
    }

    public bool HasMindSwapTreasureGlow()
    {
        return null != this.m_mindSwapTreasureGlow;
    }

    /// <summary>
    /// Affects only a melee ability; other actions are left unchanged.
    /// </summary>
    public void SetMeleeToCheatMode()
    {
        ActionAbilityMelee actionAbilityMelee = this.m_actionAbility as ActionAbilityMelee;
        if (actionAbilityMelee == null)
        {
            return;
        }
        actionAbilityMelee.SetDamageToLethal();
    }

    public bool HasCheatModeMelee()
    {
        ActionAbilityMelee actionAbilityMelee = this.m_actionAbility as ActionAbilityMelee;
        return !(actionAbilityMelee == null) && actionAbilityMelee.IsLethal();
    }

    protected override bool CanBeFrobbedDerived(BodyComponent frobber)
    {
        return !this.IsGhosted();
    }

    /// <summary>
    /// Always-immobile, juggernaut or carried bodies are not moved by the tractor beam, and
    /// TakeDamageDerived gives them no knockback.
    /// </summary>
    protected override bool CanBeAffectedByTractorBeam()
    {
        return !this.m_alwaysImmobile && !this.m_juggernaut && !this.m_isBeingCarriedByPlayer;
    }

    /// <summary>
    /// False while either a teleporter acting on the body or this body's own TeleportOther special
    /// has a teleport in progress.
    /// </summary>
    public bool CanBeSafelySummoned()
    {
        if (this.m_teleporterAffectingMe != null && this.m_teleporterAffectingMe.IsTeleportInProgress())
        {
            return false;
        }
        SpecialAttributeTeleportOther specialAttribute = this.GetSpecialAttribute<SpecialAttributeTeleportOther>();
        return !(specialAttribute != null && specialAttribute.IsTeleportInProgress());
    }

    /// <summary>
    /// Speed cap in GetMovementSpeed while the body is forced to walk.
    /// </summary>
    private const float kWalkingSpeed = 1f;

    /// <summary>
    /// Read only in TakeDamageDerived's default branch, after the IsPlanted test.
    /// </summary>
    [Tooltip("this means immune to impulses while immobile")]
    [SerializeField]
    private bool m_immuneToKnockbackWhileImmobile;

    /// <summary>
    /// Makes IsPlanted true whenever IsImmobile is.
    /// </summary>
    [SerializeField]
    [Tooltip("this means immune to impulses and gravity while immobile")]
    private bool m_staticWhileImmobile;

    /// <summary>
    /// Read by IsPlanted, IsImmobile, CanNavigate, CanFly, CanRotate, pickup and tractor beam
    /// checks, and saved and loaded.
    /// </summary>
    [Tooltip("Like the very heavy Hiver Queen. Always immune to knockback and gravity and can't be picked up.")]
    public bool m_alwaysImmobile;

    /// <summary>
    /// In this class it removes knockback through CanBeAffectedByTractorBeam and blocks teleport by
    /// others.
    /// </summary>
    [SerializeField]
    [Tooltip("If checked, then non-tractorbeam damage will apply zero impulse")]
    public bool m_juggernaut;

    /// <summary>
    /// Checked by CanHaveMindSwapped and by MindSwapControl damage.
    /// </summary>
    [SerializeField]
    private bool m_canHaveMindSwapped = true;

    /// <summary>
    /// Played as a held pose until RelaxStartingPose; a null clip releases the hold in AwakeBody.
    /// </summary>
    [SerializeField]
    private AnimationClip m_startingPose;

    /// <summary>
    /// Cancels tractor beam knockback and starting-pose release in TakeDamageDerived.
    /// </summary>
    [SerializeField]
    private bool m_immuneToTractorBeam;

    /// <summary>
    /// Spore hits on an immune body deal 1 damage and never infect it.
    /// </summary>
    [SerializeField]
    [Tooltip("For DemoHero and Starfather... just like the player")]
    private bool m_immuneToParasite;

    [SerializeField]
    [Tooltip("Multiplies against launch velocity when thrown")]
    private float m_throwStrengthMultiplier = 1f;

    [SerializeField]
    [Tooltip("Multiplies against launch velocity when thrown with float ability. -1 means use the value from m_throwStrengthMultiplier")]
    private float m_throwStrengthMultiplierForHover = -1f;

    /// <summary>
    /// Added to the computed carry point in CalculateCarryingPosition: x sideways, y up, z forward.
    /// </summary>
    [SerializeField]
    [Tooltip("Adjustment to the default body carrying position")]
    private Vector3 m_pickupCarryOffset = Vector3.zero;

    [SerializeField]
    [Tooltip("Adjustment to the default body carrying position when obstructed")]
    private float m_obstructedCarryVerticalOffset = -0.35f;

    [SerializeField]
    [Tooltip("Rotate the body by this when being carried")]
    private Vector3 m_pickupCarryRotationDeg = Vector3.zero;

    /// <summary>
    /// Excludes the body from CanBeTrapped and ShouldBeTrapped.
    /// </summary>
    [SerializeField]
    public bool m_tooBigToTrap;

    [SerializeField]
    [Tooltip("set this to true when you want reset to not teleport the body, like when the Mushroom wizard is trapped in a cage")]
    private bool m_blockResetTeleport;

    /// <summary>
    /// Makes CanHaveNounTaken false, which hides the name and blocks ownership marking and AI
    /// targeting.
    /// </summary>
    [SerializeField]
    private bool m_ImmuneToExternalNounTaking;

    [Tooltip("If true, then Ensures that this will not be the creature that unlocks the flying creature can't be trapped tutorial")]
    public bool m_inhibitFlyingCreaturesCantBeTrappedTutorial;

    /// <summary>
    /// Keeps the desired up axis from following the ground and flattens teleport rotations to yaw.
    /// </summary>
    [SerializeField]
    private bool m_alwaysUpright;

    /// <summary>
    /// Starts true; released in AwakeBody when there is no pose clip, by RelaxStartingPose, or by a
    /// saved false value.
    /// </summary>
    [System.NonSerialized]
    private bool m_holdStartingPose = true;

    /// <summary>
    /// Health is not reduced, and mind swapping and carrier parasite handling change for immortal
    /// bodies.
    /// </summary>
    [Tooltip("For the demo...")]
    public bool m_immortal;

    /// <summary>
    /// Enumerators here and below are kept in fields and reset with GetEnumerator before each loop.
    /// </summary>
    [System.NonSerialized]
    private List<DamageMultiplier>.Enumerator m_damageMultipliersIterator;

    /// <summary>
    /// Effect prefab played while infected.
    /// </summary>
    public GameObject m_infectedEffect;

    [System.NonSerialized]
    private GameObject m_infectedEffectInstance;

    [System.NonSerialized]
    private GameObject m_parasiteAttachmentInstance;

    [System.NonSerialized]
    private SECTR_AudioCueInstance m_infectedLoopAudioInstance;

    [System.NonSerialized]
    private CreatureVoice m_creatureVoice;

    /// <summary>
    /// Set by MarkAsOwnedByPlayer and saved; marked bodies are inspected by sight distance and may
    /// be drained.
    /// </summary>
    [System.NonSerialized]
    private bool m_hasBeenMarkedByPlayer;

    /// <summary>
    /// Once true it is not cleared by this class except by loading a save.
    /// </summary>
    [System.NonSerialized]
    private bool m_canBeSummonedFromMap;

    [System.NonSerialized]
    private Material[] m_SelectedMaterials;

    /// <summary>
    /// Empty by default so AwakeBody's length check works when there is no mesh renderer.
    /// </summary>
    [System.NonSerialized]
    private Material[] m_OriginalMaterials = new Material[0];

    [System.NonSerialized]
    private Shader[] m_OriginalShaders;

    /// <summary>
    /// Box named with the creature-box identifier; null for creatures that cannot be mounted.
    /// </summary>
    [System.NonSerialized]
    private BoxCollider m_ridingBox;

    /// <summary>
    /// Parent the riding box returns to after OverlayChangePostparation.
    /// </summary>
    [System.NonSerialized]
    private Transform m_ridingBoxParent;

    /// <summary>
    /// Set on pickup and cleared in DoBodyTranslation once a thrown body settles; while set, a
    /// collidability refresh lets player and creature controllers pass through each other.
    /// </summary>
    [System.NonSerialized]
    private bool m_currentlyBeingThrownOrCarried;

    /// <summary>
    /// Last ally state applied by SetBodyAllegiance; a change triggers a collidability refresh.
    /// </summary>
    [System.NonSerialized]
    private bool m_currentlyHasPlayerAsAlly;

    /// <summary>
    /// Consumed by FixedUpdateBodyDerived once DoRefreshCollidability succeeds.
    /// </summary>
    [System.NonSerialized]
    private bool m_collidabilityRefreshPending;

    /// <summary>
    /// Consumed by UpdateTrapChecking on the next frame update.
    /// </summary>
    [System.NonSerialized]
    private bool m_trapCheckPending;

    /// <summary>
    /// True only between BecomeTrapped and the end of the next UpdateBodyDerived.
    /// </summary>
    [System.NonSerialized]
    private bool m_enteringTrappedState;

    [System.NonSerialized]
    protected Animator m_Animator;

    /// <summary>
    /// Current blended allegiance colour; it starts red.
    /// </summary>
    [System.NonSerialized]
    private Color m_playerAllegianceColor = Color.red;

    /// <summary>
    /// Up axis the body turns toward, easing toward m_lastGroundNormal unless the body is kept
    /// upright.
    /// </summary>
    [System.NonSerialized]
    private Vector3 m_desiredUpAxis = Vector3.up;

    /// <summary>
    /// Smoothed floor normal from controller hits, easing back to world up while in the air.
    /// </summary>
    [System.NonSerialized]
    private Vector3 m_lastGroundNormal = Vector3.up;

    [System.NonSerialized]
    private Vector3 m_slideDownAnInclineNormal = Vector3.up;

    [System.NonSerialized]
    private BehaviorComCreature m_selfBehaviorComCreature;

    /// <summary>
    /// Current behaviour source, either the creature's own component or a group-think owner's.
    /// </summary>
    [System.NonSerialized]
    private BehaviorComCreature m_cachedBehaviorCapabilities;

    [System.NonSerialized]
    private BrainComponentAI m_brain;

    [System.NonSerialized]
    private LineRenderer m_GroupThinkFX;

    [System.NonSerialized]
    private MovementMode m_movementMode;

    [System.NonSerialized]
    private ActionAbility m_actionAbility;

    /// <summary>
    /// Pending target for the ability, fired once the body is idle.
    /// </summary>
    [System.NonSerialized]
    private BodyComponent m_intendedAbilityTarget;

    /// <summary>
    /// Hover movement still to be released by ExtractStoredMovement.
    /// </summary>
    [System.NonSerialized]
    private float m_storedMovement;

    /// <summary>
    /// Set only by the movement mode's collision callback; cleared at the start of each
    /// DoBodyTranslation.
    /// </summary>
    [System.NonSerialized]
    private bool m_bumpDetected;

    /// <summary>
    /// Set by a steep hit and consumed by the next grounded gravity step in ApplyMovement.
    /// </summary>
    [System.NonSerialized]
    private bool m_slideDownAnIncline;

    [System.NonSerialized]
    private Vector3 m_intendedMovementThisFrame;

    /// <summary>
    /// Grace counter for IsOnGround; it keeps decrementing while ungrounded and may go negative.
    /// </summary>
    [System.NonSerialized]
    private int m_numStepsUntilConsideredOffGround;

    /// <summary>
    /// Set in OnControllerColliderHit and consumed by the next gravity step in ApplyMovement.
    /// </summary>
    [System.NonSerialized]
    private bool m_pushingAgainstStep;

    [System.NonSerialized]
    private bool m_isForcedToUseWalkingSpeed;

    public TMCBodySockets m_bodySockets = new TMCBodySockets();

    /// <summary>
    /// Largest child collider z half-extent, used for carrying and as the effective radius.
    /// </summary>
    [System.NonSerialized]
    private float m_pickupCarryRadius;

    /// <summary>
    /// Hysteresis state for PositionSelfDuringCarry; it also decides whether a drop is reported as
    /// throwable.
    /// </summary>
    [System.NonSerialized]
    private bool m_obstructedDuringPickup;

    /// <summary>
    /// Data turned into intrinsic attributes once in StartBody.
    /// </summary>
    [SerializeField]
    private List<SpecialData> m_intrinsicSpecialData = new List<SpecialData>();

    [SerializeField]
    private List<DamageMultiplier> m_damageMultipliers = new List<DamageMultiplier>();

    /// <summary>
    /// Sparse lookup; a damage type with no entry takes an implicit multiplier of 1.
    /// </summary>
    [System.NonSerialized]
    private Dictionary<DamageType, float> m_damageMultiplierLookup = new Dictionary<DamageType, float>();

    /// <summary>
    /// Filled through the AddOrReplace methods, which keep at most one entry per runtime type when
    /// used alone.
    /// </summary>
    public List<MovementData> m_MovementOverrides = new List<MovementData>();
    public List<ActionData> m_ActionOverrides = new List<ActionData>();
    public List<SpecialData> m_SpecialOverrides = new List<SpecialData>();


    /// <summary>
    /// Vertical speed from gravity, negative when falling and clamped at kTerminalVelocity.
    /// </summary>
    [System.NonSerialized]
    private float m_fallingVelocity;

    /// <summary>
    /// Static initializers read Physics.gravity once when the class is first used, so later gravity
    /// changes are not picked up here.
    /// </summary>
    private static float kFallingSpeed = Physics.gravity.y;

    /// <summary>
    /// Twice gravity, public and static, and so shared by every NPC.
    /// </summary>
    public static float kTerminalVelocity = 2f * Physics.gravity.y;

    /// <summary>
    /// Set by StartBody, a changed behaviour source, InduceBehaviorRefresh or a load, and consumed
    /// in UpdateBodyDerived.
    /// </summary>
    [System.NonSerialized]
    private bool m_behaviorsNeedInitializing;

    /// <summary>
    /// Saved trapped and ghosted flags, applied in PostLoadBodyDerived.
    /// </summary>
    [System.NonSerialized]
    private bool m_wasTrappedDuringPreviousSave;

    [System.NonSerialized]
    private bool m_wasGhostedDuringPreviousSave;

    /// <summary>
    /// Acquired specials, as opposed to the intrinsic ones in m_intrinsicSpecialAttributes.
    /// </summary>
    [System.NonSerialized]
    private List<SpecialAttribute> m_specialAttributeInventory = new List<SpecialAttribute>();

    [System.NonSerialized]
    private List<SpecialData>.Enumerator m_specialDataIterator;

    [System.NonSerialized]
    private List<SpecialAttribute>.Enumerator m_specialAttributeIterator;

    [System.NonSerialized]
    private List<SpecialAttribute> m_intrinsicSpecialAttributes = new List<SpecialAttribute>();

    /// <summary>
    /// States are serialized so their settings come from the inspector; AwakeBody registers them
    /// with the FSM.
    /// </summary>
    [SerializeField]
    private BodyStateIdle m_bodyStateIdle = new BodyStateIdle();

    [SerializeField]
    private BodyStateHop m_bodyStateHop = new BodyStateHop();

    [SerializeField]
    private BodyStateMeleeAttack m_bodyStateMeleeAttack = new BodyStateMeleeAttack();

    [SerializeField]
    private BodyStateRangedAction m_bodyStateRangedAction = new BodyStateRangedAction();

    [SerializeField]
    private BodyStateHitReaction m_bodyStateHitReaction = new BodyStateHitReaction();

    [SerializeField]
    private BodyStateTrapped m_bodyStateTrapped = new BodyStateTrapped();

    [SerializeField]
    private BodyStateBeingCarried m_bodyStateBeingCarried = new BodyStateBeingCarried();

    [SerializeField]
    private BodyStateBeingMindSwapped m_bodyStateBeingMindSwapped = new BodyStateBeingMindSwapped();

    [SerializeField]
    private BodyStateGhosted m_bodyStateGhosted = new BodyStateGhosted();

    [SerializeField]
    private BodyStateScripted m_bodyStateScripted = new BodyStateScripted();

    [SerializeField]
    private AnimTreeDriverCreature m_animTreeDriver = new AnimTreeDriverCreature();

    /// <summary>
    /// The FSM starts from an Idle request.
    /// </summary>
    [System.NonSerialized]
    private BodyFSM m_creatureBodyFSM = new BodyFSM(new BodyStateIdle.Request());

    /// <summary>
    /// Changed only through SetParasiteStatus.
    /// </summary>
    [System.NonSerialized]
    private ParasiteStatus m_parasiteStatus;

    /// <summary>
    /// Seconds until the next infection damage tick.
    /// </summary>
    [System.NonSerialized]
    private float m_parasiteTimer;

    /// <summary>
    /// Pending death check with its latest perpetrator and damage type, resolved in
    /// UpdateBodyDerived.
    /// </summary>
    [System.NonSerialized]
    private bool m_pendingDeathCheck;

    [System.NonSerialized]
    private BodyComponentNPC m_pendingDeathPerp;

    [System.NonSerialized]
    private DamageType m_pendingDeathDamageType;

    [System.NonSerialized]
    private float m_distanceFromPlayer;

    /// <summary>
    /// Set by UpdateBodyDerived when a state supplies movement intent, and read by the following
    /// physics step.
    /// </summary>
    [System.NonSerialized]
    private bool m_creatureCanMove;

    [HideInInspector]
    public LevelSpawner m_owningLevelSpawner;

    /// <summary>
    /// Box collider the body is parented to while riding a platform; null otherwise.
    /// </summary>
    [System.NonSerialized]
    private BoxCollider m_platform;

    [System.NonSerialized]
    private bool m_playerIsRidingMeLikeAPony;

    [System.NonSerialized]
    private bool m_receptiveToMounting;

    /// <summary>
    /// Empty when no platform was saved; PostLoadBodyDerived reattaches only for a non-empty ID.
    /// </summary>
    [System.NonSerialized]
    private string m_savedPlatformID;

    [System.NonSerialized]
    private Vector3 m_savedPlatformOffset;

    /// <summary>
    /// True between PrepareCollisionForThrow and ResetCollisionAfterThrow.
    /// </summary>
    [System.NonSerialized]
    private bool m_collisionFlattenedForThrow;

    /// <summary>
    /// Controller shape captured in AwakeBody and restored after a throw.
    /// </summary>
    [System.NonSerialized]
    private float m_originalControllerHeight;

    [System.NonSerialized]
    private Vector3 m_originalControllerCenter;

    [System.NonSerialized]
    private bool m_infectWithParasiteUponLoad;

    [System.NonSerialized]
    private GameObject m_mindSwapTreasureGlow;

    [System.NonSerialized]
    private Color m_groupThinkBeamColor;

    [System.NonSerialized]
    public DamageSplatter m_damageDecalScript;

    [System.NonSerialized]
    private bool m_footstepSoundQueued;

    [System.NonSerialized]
    private SkinnedMeshRenderer[] m_skinnedRenderers;

    /// <summary>
    /// Set by a hit whose normal does not point up, and consumed by the next ApplyMovement.
    /// </summary>
    [System.NonSerialized]
    private bool m_headBumpDetected;

    [System.NonSerialized]
    public TMCCreatureLOD m_creatureLOD = new TMCCreatureLOD();

    [System.NonSerialized]
    private Vector3 m_velocityIntentionInWorldSpace = Vector3.zero;

    /// <summary>
    /// Step offset captured in AwakeBody and put back on moves without a head bump.
    /// </summary>
    [System.NonSerialized]
    private float m_startingStepOffset = 1f;

    /// <summary>
    /// Starts negative, meaning not frozen.
    /// </summary>
    [System.NonSerialized]
    private float m_movementFreezeTimer = -1f;

    /// <summary>
    /// Static enumerators shared by every NPC, used only inside the AddOrReplace methods.
    /// </summary>
    private static List<SpecialData>.Enumerator s_specialDataIterator;

    private static List<MovementData>.Enumerator s_movementDataIterator;

    private static List<ActionData>.Enumerator s_actionDataIterator;
}
