/*
 * Runs a body's ghosted state as a small timed cycle. Entering drains the body's fill from 1 to 0
 * over one second, or jumps straight to 0 when the request asks for instant entry. The body then
 * idles as a ghost until it no longer should be ghosted, and then fills back from 0 to 1 before
 * reporting itself finished. The Intro, Idle and Outro values of m_ghostState choose which tick
 * method runs, and each transition pairs a Start…FX call with its End…FX call so the mesh, blood
 * and material setup on the owning body stay consistent. NPC bodies have their animation and brain
 * paused on entry and restored on exit, and OnExitState unwinds whichever effect was half-played
 * if the state is left before the refill completes.
 */
using System;
using UnityEngine;

[Serializable]
class BodyStateGhosted : BodyState
{
    public class Request : FSMStateRequest
    {
        // Where this ghosted request came from. null if from the cornstalk disruptor
        public readonly BodyComponentNPC m_perpetratorBody;
        /// <summary>
        /// When true, OnEnterState sets the fill straight to 0 and goes to Idle without playing the
        /// drain transition effect; otherwise the state begins in Intro at full fill.
        /// </summary>
        public readonly bool m_instantly;

        public Request(BodyComponentNPC perpetratorBody, bool instantly) : base(typeof(BodyStateGhosted))
        {
            m_perpetratorBody = perpetratorBody;
            m_instantly = instantly;
        }
    }

    /// <summary>
    /// Seconds for a complete drain or fill; each tick changes the fill by delta divided by this,
    /// so a 0.25 s tick moves it by 0.25.
    /// </summary>
    private const float kFillDrainDuration = 1.0f;

    /// <summary>
    /// Intro drains the fill toward 0, Idle holds while the body should stay ghosted, and Outro
    /// refills toward 1 and ends the state once full.
    /// </summary>
    enum GhostState
    {
        Idle,
        Intro,
        Outro
    }

    GhostState m_ghostState;

    /// <summary>
    /// Current fill from 0 to 1, written to the materials' _PercentFilled; it is 1 at the start of
    /// a drain and 0 once drained.
    /// </summary>
    private float m_fillPercent = 1.0f;
    private GameObject m_fillEffectInstance;
    private GameObject m_drainEffectInstance;
    /// <summary>
    /// Cleared only when the Outro refill completes; once false, TickState does nothing and
    /// IsStateFinished reports true.
    /// </summary>
    private bool m_shouldRemainGhosted = true;

    /// <summary>
    /// Last movement direction captured by AlterMovementTranslation; it is kept between frames so
    /// stored movement continues along it when no new impulse or movement arrives.
    /// </summary>
    private Vector3 m_impulseDirection = Vector3.zero;

    public override void InitializeBodyStateDerived() { }

    /// <summary>
    /// Only a request for the idle or trapped state may cut the ghosted state short; every other
    /// request is refused while it runs.
    /// </summary>
    public override bool CanBeInterrupted(FSMStateRequest stateRequest)
    {
        FSMUniqueStateID requestedStateType = stateRequest.GetRequestID();

        bool isInterruptableByIDing =
            requestedStateType == typeof(BodyStateIdle) ||
            requestedStateType == typeof(BodyStateTrapped);

        return isInterruptableByIDing;
    }

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        Request ghostingRequest = stateRequest as Request;

        // Only NPC bodies have animation and a brain to freeze; their velocity motors, impulses
        // and stored movement are also cleared so nothing carries over into the ghost.
        if (null != m_owningBodyNPC)
        {
            AnimTreeDriverCreature animDriver = m_owningBodyNPC.GetAnimDriver();
            animDriver.PauseAnims();

            m_owningBodyNPC.ClearVelocityMotorsAndImpulses();
            m_owningBodyNPC.GetBrain().DeActivateBrain();
            m_owningBodyNPC.InduceBehaviorRefresh();
            m_owningBodyNPC.ClearMovementPotential();
        }


        // Lets the player body check whether it is riding this body's transform as a platform,
        // since the body's mesh is about to be drained.
        WorldManager.s_PlayerBody.CheckForPlatformDetachment(m_owningBody.transform);

        // Re-entering from this same state skips the Ghosted event so a repeated request does not
        // fire it again.
        if (previousState != this)
        {
            m_owningBody.TriggerPlaymakerBodyEvent(PlaymakerBodyEventType.Ghosted);
        }

        StartGhostFX();

        // Reset because the same instance is entered again; a previous ghosting that completed
        // leaves this false.
        m_shouldRemainGhosted = true;
        bool enterInstantly = ghostingRequest.m_instantly;

        // The drain transition effect plays only for a gradual entry; instant entry still prepares
        // the drain materials and the drained mesh.
        StartDrainFX(!enterInstantly);

        // Instant entry: the fill goes straight to 0, the drain is finished at once by hiding the
        // mesh renderer and applying the ghost mesh, and the state idles.
        if(enterInstantly)
        {
            m_fillPercent = 0.0f;
            SetPercentFilledFX(m_fillPercent);

            EndDrainFX();

            m_ghostState = GhostState.Idle;
        }
        else
        {
            m_ghostState = GhostState.Intro;
            m_fillPercent = 1.0f;
        }
    }

    public override void TickState(float fDeltaSeconds)
    {
        if (!m_shouldRemainGhosted)
        {
            return;
        }

        // The supplied delta is replaced by UtilityMethods.GetSafeDeltaRealTime, so the one-second
        // drain and fill are timed by that value rather than by the delta the state machine passes
        // in.
        fDeltaSeconds = UtilityMethods.GetSafeDeltaRealTime();

        switch (m_ghostState)
        {
            case GhostState.Idle:
                TickGhostIdle(fDeltaSeconds);
                break;

            case GhostState.Intro:
                TickGhostDraining(fDeltaSeconds);
                break;

            case GhostState.Outro:
                TickGhostFilling(fDeltaSeconds);
                break;
        }
    }

    /// <summary>
    /// Waits until the owning body no longer should be ghosted, then starts the refill from 0 in
    /// Outro; the materials pick up the new fill on the next Outro tick.
    /// </summary>
    void TickGhostIdle(float fDeltaSeconds)
    {
        if (!m_owningBody.ShouldBeGhosted())
        {
            // No longer ghosted
            m_fillPercent = 0.0f;

            m_ghostState = GhostState.Outro;

            StartFillFX();
        }
    }

    /// <summary>
    /// Intro tick. If the body stops needing to be ghosted mid-drain, the drain is ended and the
    /// refill starts from 0 rather than from the current fill. Otherwise the fill drops by delta /
    /// kFillDrainDuration; with 0.25 s ticks it goes 0.75, 0.5, 0.25, 0.0, and only the fifth tick,
    /// dropping below 0, clamps it and switches to Idle.
    /// </summary>
    void TickGhostDraining(float fDeltaSeconds)
    {
        if (!m_owningBody.ShouldBeGhosted())
        {
            EndDrainFX();

            m_fillPercent = 0.0f;

            m_ghostState = GhostState.Outro;

            StartFillFX();

            return;
        }

        float percentReduction = fDeltaSeconds / kFillDrainDuration;
        m_fillPercent -= percentReduction;

        // The test is strictly below 0, so a fill landing exactly on 0 waits one more tick before
        // the drain ends.
        if (m_fillPercent < 0.0f)
        {
            m_fillPercent = 0.0f;

            EndDrainFX();

            m_ghostState = GhostState.Idle;
        }

        SetPercentFilledFX(m_fillPercent);
    }

    /// <summary>
    /// Outro tick. If the body should be ghosted again, the fill is reset to 1 and the drain
    /// restarts with its transition effect. Otherwise the fill rises by delta / kFillDrainDuration
    /// until it passes 1, where it is clamped, the fill effects end, and m_shouldRemainGhosted goes
    /// false so the state machine sees the state as finished.
    /// </summary>
    void TickGhostFilling(float fDeltaSeconds)
    {
        if (m_owningBody.ShouldBeGhosted())
        {
            // become ghosted again
            EndFillFX();

            m_fillPercent = 1.0f;

            m_ghostState = GhostState.Intro;

            StartDrainFX(true);

            return;
        }

        float percentIncrease = fDeltaSeconds / kFillDrainDuration;

        m_fillPercent += percentIncrease;

        if (m_fillPercent > 1.0f)
        {
            m_fillPercent = 1.0f;

            EndFillFX();

            m_ghostState = GhostState.Idle;

            m_shouldRemainGhosted = false;
        }

        SetPercentFilledFX(m_fillPercent);
    }

    public override bool IsStateFinished()
    {
        return !m_shouldRemainGhosted;
    }

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
        // We're exiting the state early, while our filling/draining effects were still playing
        if (!IsStateFinished())
        {
            // If the state is left before the refill completed, the materials are forced to full
            // fill and the half-played drain or fill is ended according to the current phase; Idle
            // has nothing in progress.
            SetPercentFilledFX(1.0f);

            // Unwind our incomplete states
            switch (m_ghostState)
            {
                case GhostState.Idle:
                    break;

                case GhostState.Intro:
                    EndDrainFX();
                    break;

                case GhostState.Outro:
                    EndFillFX();
                    break;
            }
        }

        // NPC bodies get back what OnEnterState froze: animation resumes, the brain reactivates,
        // and a trap check and a behavior refresh are induced, with motors and stored movement
        // cleared again.
        if (null != m_owningBodyNPC)
        {
            AnimTreeDriverCreature animDriver = m_owningBodyNPC.GetAnimDriver();

            if (null != animDriver)
            {
                animDriver.ResumeAnims();
            }

            m_owningBodyNPC.ClearVelocityMotorsAndImpulses();
            m_owningBodyNPC.GetBrain().ReActivateBrain();
            m_owningBodyNPC.InduceTrapCheck();
            m_owningBodyNPC.InduceBehaviorRefresh();
            m_owningBodyNPC.ClearMovementPotential();
        }

        else if (null != m_owningBodyStatic)
        {
            // Static bodies are made filled here unless the state was in Outro, where StartFillFX
            // has already called BecomeFilled(false).
            bool notEndingEarly = !(GhostState.Outro == m_ghostState);
            if (notEndingEarly)
            {
                m_owningBodyStatic.BecomeFilled(false);
            }
        }

        // Restores the full mesh, hides the blood, re-enables the renderer and resets the
        // materials, clearing both the filling and draining flags whichever path ended the state.
        EndGhostFX();

        // Revive fires only when the next state is something other than ghosted.
        FSMUniqueStateID nextRequestID = pendingStateRequest.GetRequestID();
        bool graduatingOutOfGhost = typeof(BodyStateGhosted) != nextRequestID;
        if (graduatingOutOfGhost)
        {
            m_owningBody.TriggerPlaymakerBodyEvent(PlaymakerBodyEventType.Revive);
        }
    }

    public override string GetBodyStateDebugInfo()
    {
        string output = "";

        output += "\tGhostState: " + m_ghostState.ToString() + "\n";
        output += "\tFillPercent: " + m_fillPercent.ToString("0.00") + "\n";

        return output;
    }



    /// <summary>
    /// Swaps the renderer's shared materials for the body's fill/drain materials. Each one first
    /// copies properties from the existing shared material at the same index, so the renderer needs
    /// at least as many shared materials as FillDrainMaterials. It then receives the focal point as
    /// _InspectLoc with w = 1, the fill mask, and _Bounds, the largest half-extent of the renderer
    /// bounds; extents of (0.5, 2, 1) give 2. Without fill/drain materials or a mesh renderer, only
    /// the highlight is removed.
    /// </summary>
    void PrepareFillDrainFX()
    {
        m_owningBody.KillHighlightEffect();

        if (null != m_owningBody.FillDrainMaterials && 0 < m_owningBody.FillDrainMaterials.Length)
        {
            if (m_owningBody.m_meshRenderer)
            {
                Material[] existingMaterials = m_owningBody.m_meshRenderer.sharedMaterials;

                Vector3 inspectLocation = m_owningBody.GetFillDrainFocalPoint();

                for (int i = 0; i < m_owningBody.FillDrainMaterials.Length; i++)
                {
                    m_owningBody.FillDrainMaterials[i].CopyPropertiesFromMaterial(existingMaterials[i]);

                    m_owningBody.FillDrainMaterials[i].SetVector("_InspectLoc", new Vector4(inspectLocation.x, inspectLocation.y, inspectLocation.z, 1.0f));
                    m_owningBody.FillDrainMaterials[i].SetTexture("_FillMask", m_owningBody.m_FillMask);

                    // XNOTE: This matches the mesh bounds in the scene view, which might be incorrect (especially for rotated bodies)
                    // XNOTE: If we return to the old way of applying the fill/drain effect (using scale), we want to:
                    // XNOTE:      A) multiply this x,y,z-max component by the body's scale (fetchable from m_owningBody.transform.lossyScale)
                    // XNOTE:      B) use the body's fill/drain mask which isn't assigned in the inspector as of this writing
                    if (m_owningBody.m_meshRenderer)
                    {
                        m_owningBody.FillDrainMaterials[i].SetFloat("_Bounds", Mathf.Max(m_owningBody.m_meshRenderer.bounds.extents.x, Mathf.Max(m_owningBody.m_meshRenderer.bounds.extents.y, m_owningBody.m_meshRenderer.bounds.extents.z)));
                    }
                }

                // Only setting the materials on the non-skinned actually works (for objects that are BodyComponentAnimated)
                m_owningBody.m_meshRenderer.sharedMaterials = m_owningBody.FillDrainMaterials;
            }
        }
    }

    void StartGhostFX()
    {
        // Make the mesh reach the end of the collapse

        // Set the expand attribute to zero before expanding
        // The Body_Collapse component needs its Contractdistance set at 0, since it is currently contracting the mesh.
        m_owningBody.m_BreakApartComponent.CollapseScript.Contractdistance = 0.0f;
        m_owningBody.m_BreakApartComponent.CollapseScript.ExpandObject();
    }

    /// <summary>
    /// Common cleanup for every exit; StopExistingFillDrainFX runs first so no transition effect
    /// outlives the state.
    /// </summary>
    void EndGhostFX()
    {
        StopExistingFillDrainFX();

        // Re-water tight the mesh for the ghosts
        m_owningBody.m_BreakApartComponent.CleanUpBreakApart();
        m_owningBody.m_BreakApartComponent.ReviveMesh();
        m_owningBody.m_VisibleBlood.renderer.enabled = false;
        m_owningBody.m_meshRenderer.enabled = true;
        m_owningBody.ResetMeshMaterials();

        m_owningBody.m_currentlyFilling = false;
        m_owningBody.m_currentlyDraining = false;
    }

    /// <summary>
    /// Begins the refill: the fill/drain materials are prepared, the blood and mesh renderer are
    /// shown again, the mesh is revived, any tracked transition effect is stopped, and static
    /// bodies are told to become filled.
    /// </summary>
    void StartFillFX()
    {
        PrepareFillDrainFX();

        m_owningBody.m_currentlyFilling = true;

        m_owningBody.m_VisibleBlood.renderer.enabled = true;
        m_owningBody.m_meshRenderer.enabled = true;
        // Don't only adjust to show the ghost colliders
        m_owningBody.m_BreakApartComponent.ReviveMesh();

        StopExistingFillDrainFX();

        if (null != m_owningBodyStatic)
        {
            m_owningBodyStatic.BecomeFilled(false);
        }
    }

    /// <summary>
    /// Ends the refill; NPC bodies tell their body sockets the body is filled, matching the drained
    /// notice sent by StartDrainFX.
    /// </summary>
    void EndFillFX()
    {
        m_owningBody.m_currentlyFilling = false;
        m_owningBody.m_VisibleBlood.renderer.enabled = false;
        m_owningBody.ResetMeshMaterials();

        if (null != m_owningBodyNPC)
        {
            m_owningBodyNPC.m_bodySockets.OnBodySocketsFilled();
        }
    }

    /// <summary>
    /// Stops and forgets each tracked effect instance so a later call finds nothing left to stop.
    /// </summary>
    void StopExistingFillDrainFX()
    {
        if (m_fillEffectInstance)
        {
            FXManager.StopEffect(m_fillEffectInstance);
            m_fillEffectInstance = null;
        }

        if (m_drainEffectInstance)
        {
            FXManager.StopEffect(m_drainEffectInstance);
            m_drainEffectInstance = null;
        }
    }

    /// <summary>
    /// Begins the drain: the materials are prepared, the mesh boundaries are switched with
    /// DrainMesh, and the blood is shown on the ghost layer. The draining effect plays only when
    /// playTransitionFX is true and replaces any tracked effect, and NPC sockets are told the body
    /// drained.
    /// </summary>
    void StartDrainFX(bool playTransitionFX)
    {
        PrepareFillDrainFX();

        m_owningBody.m_currentlyDraining = true;

        // Adjust the boundaries of the mesh to be used for ghost physics reporting
        m_owningBody.m_BreakApartComponent.DrainMesh();

        m_owningBody.m_VisibleBlood.renderer.enabled = true;
        m_owningBody.m_VisibleBlood.layer = (int)WorldManager.s_ghostLayer;

        // If this is after the brain has initially gotten ghosted, then it shouldn't fire off this FX
        if (playTransitionFX)
        {
            StopExistingFillDrainFX();
            m_drainEffectInstance = FXManager.PlayEffect(m_owningBody.gameObject, m_owningBody.m_DrainingFX);
        }

        if (null != m_owningBodyNPC)
        {
            m_owningBodyNPC.m_bodySockets.OnBodySocketsDrained();
        }
    }

    /// <summary>
    /// Finishes the drain by hiding the mesh renderer, switching to the ghost mesh and resetting
    /// the mesh materials.
    /// </summary>
    void EndDrainFX()
    {
        m_owningBody.m_currentlyDraining = false;

        m_owningBody.m_meshRenderer.enabled = false;
        m_owningBody.m_BreakApartComponent.GhostMesh();
        m_owningBody.ResetMeshMaterials();
    }

    /// <summary>
    /// Writes the fill to _PercentFilled on every material of the renderer.
    /// </summary>
    void SetPercentFilledFX(float fillPercent)
    {
        Material[] mats = m_owningBody.m_meshRenderer.materials;
        for (int i = 0, len = mats.Length; i < len; ++i)
        {
            mats[i].SetFloat("_PercentFilled", fillPercent);
        }
    }

    /// <summary>
    /// Gravity does not act on the body while it is ghosted.
    /// </summary>
    public override bool IsAffectedByGravity()
    {
        return false;
    }

    /// <summary>
    /// NPC only; it picks a direction, then moves by stored movement potential along it. An impulse
    /// with squared magnitude above 0.01, meaning a speed above 0.1, sets the direction and is
    /// consumed, so (3, 0, 4) gives (0.6, 0, 0.8) and a zeroed impulse. Otherwise non-zero frame
    /// movement sets the direction, and with neither the last direction is reused. netMovement
    /// stays zero unless stored potential exists, in which case it is the extracted amount times
    /// the direction.
    /// </summary>
    public override void AlterMovementTranslation(ref Vector3 netMovement, Vector3 movementThisFrame, ref Vector3 impulseVelocity, BodyState currentBodyState, float fDeltaSeconds)
    {
        if (null == m_owningBodyNPC)
        {
            return;
        }

        // We need to capture where the head or AI intended to go for movement this frame in case we impulsed (or forgot momentarily to move)
        if (impulseVelocity.sqrMagnitude > 0.01f)
        {
            m_impulseDirection = impulseVelocity.normalized;
            impulseVelocity = Vector3.zero;
        }
        else if (movementThisFrame.sqrMagnitude > 0.0f)
        {
            m_impulseDirection = movementThisFrame.normalized;
        }
        else
        {
            impulseVelocity = Vector3.zero;
        }

        // Move in the captured direction according to our movement speed capacity
        netMovement = Vector3.zero;

        bool shouldMove = m_owningBodyNPC.HasStoredMovementPotential();
        if (shouldMove)
        {
            float netStoredMovement = m_owningBodyNPC.ExtractStoredMovement(fDeltaSeconds, false);

            netMovement = netStoredMovement * m_impulseDirection;
        }
    }


}
