/*
 * Runs a teleporter special on an NPC body. Each frame it links to the closest registered
 * teleporter, keeps the pad effect going and draws a curved beam to the linked pad. A body that is
 * accepted by AttemptBodyAcquisition is pulled toward the pad during a ramp-up. Once the ramp-up
 * time passes, the body travels to the linked pad over the travel duration. State moves from Idle
 * to RampingUp to Teleporting, then back to Idle through UnacquireTeleportBody. Bodies that
 * arrived through OnTeleportReception are kept in a list so they cannot bounce straight back until
 * they leave the pad.
 */
using UnityEngine;
using System.Collections.Generic;


public class SpecialAttributeTeleportOther : SpecialAttribute
{
    private enum TeleporterState
    {
        Idle,
        RampingUp,
        Teleporting
    }

    /// <summary>
    /// Typed copy of the base special data. It holds the durations, cylinder size, levitation
    /// height and effect prefabs.
    /// </summary>
    private readonly SpecialDataTeleportOther m_specialDataTeleportOther;

    /// <summary>
    /// Cleared at the start of every update and set again only while specials are active, so losing
    /// activity breaks the link within one frame.
    /// </summary>
    private SpecialAttributeTeleportOther m_linkedTeleporter = null;
    /// <summary>
    /// The last beam endpoints. The beam vertices are rebuilt only when one of these changes.
    /// </summary>
    private Vector3 m_lastLinkStart = Vector3.zero;
    private Vector3 m_lastLinkEnd = Vector3.zero;

    private LineRenderer m_teleportLinkLine = null;

    private const int kLineVertexCount = 12;

    /// <summary>
    /// True only when specials are active and the cooldown has run out; AttemptBodyAcquisition
    /// requires it.
    /// </summary>
    private bool m_shouldBeActive = false;
    private BodyComponent m_acquiredTeleportTarget = null;
    /// <summary>
    /// Counts up during the ramp-up, then resets to zero and counts travel time during Teleporting.
    /// </summary>
    private float m_rampTime = 0.0f;

    private TeleporterState m_teleporterState = TeleporterState.Idle;

    /// <summary>
    /// Set from outside for one frame. The next ramp-up step runs the timer backwards instead of
    /// forwards, then clears the flag.
    /// </summary>
    private bool m_rampupInhibited = false;

    private const float kTeleportFreezeDuration = 0.3f;
    private const float kCooldownDuration = 3.0f;
    /// <summary>
    /// Starts below zero so the teleporter is usable at once; receiving its own owner sets it to 3
    /// seconds.
    /// </summary>
    private float m_cooldownTimer = -1.0f;

    /// <summary>
    /// Bodies that arrived on this pad. They are refused acquisition until they stop being suitable
    /// or leave the range.
    /// </summary>
    private List<BodyComponent> m_bodiesThatTeleportedIn = new List<BodyComponent>();

    public Transform m_teleportPadLocation = null;

    private GameObject m_teleportPadFX = null;
    private GameObject m_teleportingFX = null;

    private Transform m_teleportAttachment = null;

    private Vector3 m_teleportSource;
    private Vector3 m_teleportDestination;
    private Quaternion m_targetRotation;

    /// <summary>
    /// Stored in a field, but it is reset with GetEnumerator each frame before use.
    /// </summary>
    private List<BodyComponent>.Enumerator m_bodiesThatTeleportedInIterator;

    private SECTR_AudioCueInstance m_teleportLoopAudioInstance = null;

    public SpecialAttributeTeleportOther( SpecialDataTeleportOther specialData, BodyComponentNPC owningBody )
        : base( specialData, owningBody )
    {
        m_specialDataTeleportOther = m_specialData as SpecialDataTeleportOther;
    }

    override protected void UpdateSpecialAttributeDerived( float fDeltaSeconds, bool shouldSpecialsBeActive )
    {
        m_linkedTeleporter = null;

        // Example: after a reception the timer is 3.0, and at 0.5 seconds per update it drops
        // below zero on the seventh update.
        m_cooldownTimer -= fDeltaSeconds;
        m_shouldBeActive = shouldSpecialsBeActive && ( m_cooldownTimer < 0.0f );
        if( shouldSpecialsBeActive )
        {
            LinkClosestTeleporter();
            EnsureTeleportPadFX();
            
            m_bodiesThatTeleportedInIterator = m_bodiesThatTeleportedIn.GetEnumerator();
            // Removing an item invalidates the enumerator, so the loop breaks after one removal;
            // at most one arrived body is released per frame.
            while( m_bodiesThatTeleportedInIterator.MoveNext() )
            {
                BodyComponent bodyComponent = m_bodiesThatTeleportedInIterator.Current;
                if( !bodyComponent.WasSuitableTargetLastFrame() ||
                    !IsBodyWithinRange( bodyComponent, true, fDeltaSeconds ) )
                {
                    m_bodiesThatTeleportedIn.Remove( bodyComponent );
                    break;
                }
            }
        }
        else
        {
            // With specials inactive, the link stays null, so the code below also hides the beam
            // and releases any claimed body.
            StopTeleportingFX();
            StopTeleportPadFX();
        }
        
        if( m_linkedTeleporter != null )
        {
            // The state machine advances only while a link exists.
            ProcessAcquiredBody( fDeltaSeconds );
            m_teleportLinkLine.enabled = true;

            // Both ends sit half a unit above their pads along each pad's up axis.
            Vector3 linkStart = m_teleportPadLocation.position + ( m_teleportPadLocation.up * 0.5f );
            Vector3 linkEnd = m_linkedTeleporter.m_teleportPadLocation.position + ( m_linkedTeleporter.m_teleportPadLocation.up * 0.5f );

            //performance hit... avoid doing it each frame.
            if( !linkStart.Equals(m_lastLinkStart) || !linkEnd.Equals(m_lastLinkEnd) )
            {
                Vector3 toTeleporterOther = linkEnd - linkStart;
                float distance = toTeleporterOther.magnitude;
                m_teleportLinkLine.material.SetFloat( "_Distance", distance );
                Vector3 curvedLinkPosition = linkStart;
                for( int curPoint = 0; curPoint < kLineVertexCount; ++curPoint )
                {
                    // Squaring the parameter packs the points toward the start. For example, with
                    // 12 vertices, point 6 gives 6/11 ≈ 0.545, which squares to ≈ 0.298.
                    float curLerpValue = curPoint / (float)( kLineVertexCount - 1 );
                    curLerpValue = curLerpValue * curLerpValue;

                    // Passes 12.0 with the start, and the negated height difference with the end,
                    // into the shared spline helper.
                    UtilityMethods.HermiteVerticalSplinePosition( ref curvedLinkPosition, linkStart, 12.0f, linkEnd, -toTeleporterOther.y, curLerpValue );

                    m_teleportLinkLine.SetPosition( curPoint, curvedLinkPosition );
                }

                m_lastLinkStart = linkStart;
                m_lastLinkEnd = linkEnd;
            }
        }
        else
        {
            m_teleportLinkLine.enabled = false;
            UnacquireTeleportBody();
        }
    }

    /// <summary>
    /// Reflects the value from the most recent update; before the first update it is false.
    /// </summary>
    public bool ShouldTeleporterBeActive()
    {
        return m_shouldBeActive;
    }

    public bool IsTeleportInProgress()
    {
        return TeleporterState.Teleporting == m_teleporterState;
    }

    public void InhibitRampupNextFrame()
    {
        m_rampupInhibited = true;
    }

    /// <summary>
    /// Each check can refuse the body, and nothing is changed unless every check passes. Refusals
    /// include the owner itself, no link, a non-Idle state, a body already claimed, a body out of
    /// range, or a body that just arrived here.
    /// </summary>
    public bool AttemptBodyAcquisition( BodyComponent targetBody )
    {
        if( !m_shouldBeActive )
        {
            return false;
        }

        if( targetBody == m_owningBodyNPC )
        {
            return false;
        }

        if( null == m_linkedTeleporter )
        {
            return false;
        }

        if( !targetBody.CanBeTeleportedByOther( m_owningBodyNPC ) )
        {
            return false;
        }

        if( TeleporterState.Idle != m_teleporterState )
        {
            return false;
        }

        if( null != m_acquiredTeleportTarget )
        {
            return false;
        }
        
        // Uses the narrower acquisition cylinder with no velocity padding, because the delta is
        // zero.
        if( !IsBodyWithinRange( targetBody, false, 0.0f ) )
        {
            return false;
        }

        if( m_bodiesThatTeleportedIn.Contains( targetBody ) )
        {
            return false;
        }

        m_rampTime = 0.0f;
        // Source and destination are set here only to aim the rotation; the ramp-up sets them
        // again when travel starts.
        m_teleportSource = targetBody.transform.position;
        m_teleportDestination = m_linkedTeleporter.GetTeleportDestinationPosition( targetBody );

        // Freezes the linked teleporter's owner for 0.3 seconds while the ramp-up begins.
        m_linkedTeleporter.GetOwningBody().FreezeMovement( kTeleportFreezeDuration );

        Vector3 toTeleporterDestination = m_teleportDestination - m_teleportSource;
        m_targetRotation = Quaternion.LookRotation( toTeleporterDestination, Vector3.up );

        m_acquiredTeleportTarget = targetBody;
        // The body is told this teleporter claims it; TeleportUnclaim in UnacquireTeleportBody
        // undoes this.
        targetBody.TeleporterClaim(this);

        // Replaces any running teleport effect with the warm-up effect on the beam object.
        FXManager.StopEffect( m_teleportingFX );
        m_teleportingFX = FXManager.PlayEffect( m_teleportLinkLine.transform, m_specialDataTeleportOther.m_TeleportWarmupFX, true );

        TMCConfigAbilities abilitiesConfig = GlobalManagers.GetInstance().m_globalInfoComponent.m_abilitiesConfigPrefab;
        SECTR_AudioSystem.Play( abilitiesConfig.m_teleportStartCue, m_acquiredTeleportTarget.transform, Vector3.zero, false);
        // The looped cue is kept so UnacquireTeleportBody can stop it; the start cue plays once
        // and is not tracked.
        m_teleportLoopAudioInstance = SECTR_AudioSystem.Play( abilitiesConfig.m_teleportLoopCue, m_acquiredTeleportTarget.transform, Vector3.zero, true);

        m_teleporterState = TeleporterState.RampingUp;

        return true;
    }

    /// <summary>
    /// Releases the claimed body and returns to Idle. It is called when the link is lost, when the
    /// ramp-up fails, and when the travel finishes.
    /// </summary>
    public void UnacquireTeleportBody()
    {
        if( m_acquiredTeleportTarget )
        {
            FXManager.StopEffect( m_teleportingFX );

            //target was in the middle of a teleport
            bool shouldForceTeleport = !m_acquiredTeleportTarget.GetCharController().enabled;
            if( shouldForceTeleport )
            {
                m_acquiredTeleportTarget.TeleportBody( m_teleportDestination, m_targetRotation, true, true );

                // The cooldown effect plays on the linked teleporter's beam only while that link
                // still exists.
                if( m_linkedTeleporter != null )
                {
                    m_teleportingFX = FXManager.PlayEffect( m_linkedTeleporter.m_teleportLinkLine.transform, m_specialDataTeleportOther.m_TeleportCooldownFX, true );
                }
                TMCConfigAbilities abilitiesConfig = GlobalManagers.GetInstance().m_globalInfoComponent.m_abilitiesConfigPrefab;
                SECTR_AudioSystem.Play( abilitiesConfig.m_teleportEndCue, m_acquiredTeleportTarget.transform, Vector3.zero, false);
            }

            m_acquiredTeleportTarget.TeleportUnclaim();
            m_acquiredTeleportTarget = null;

            m_teleporterState = TeleporterState.Idle;
            // Clears a pending inhibit so it does not carry over to the next body.
            m_rampupInhibited = false;
        }

        // Stops the loop audio even when no body was claimed, so this is also safe to call when
        // idle.
        if( m_teleportLoopAudioInstance )
        {
            m_teleportLoopAudioInstance.Stop(false);
        }
    }

    /// <summary>
    /// Checks whether a body stands inside the pad's vertical cylinder. Removal checks use a
    /// taller, wider cylinder than acquisition checks, and the owner's speed times the delta widens
    /// both.
    /// </summary>
    private bool IsBodyWithinRange( BodyComponent targetBody, bool removalCheck, float deltaSeconds )
    {
        // Bodies parented under the owner always count as in range.
        if( targetBody.transform.IsChildOf(m_owningBodyNPC.transform) )
        {
            return true;
        }

        Vector3 myPosition = m_owningBodyNPC.GetBodyFeetPosition();
        Vector3 targetBodyPosition = targetBody.GetBodyFeetPosition();

        // For acquisition only, feet more than 0.25 below the owner's feet are out of range.
        if( !removalCheck && ( targetBodyPosition.y < ( myPosition.y - 0.25f ) ) )
        {
            return false;
        }
        
        Vector3 teleportPadPosition = m_teleportPadLocation.transform.position;
        float cylinderTop = teleportPadPosition.y + m_specialDataTeleportOther.m_cylinderHeight;
        // The removal cylinder grows upward by 1, plus the levitation height and both bodies'
        // effective heights, so a levitating body is not dropped.
        if( removalCheck )
        {
            cylinderTop += 1.0f; //padding
            cylinderTop += m_specialDataTeleportOther.m_levitationHeight;
            cylinderTop += m_owningBodyNPC.GetEffectiveHeight();
            cylinderTop += targetBody.GetEffectiveHeight();
        }

        if( targetBodyPosition.y > cylinderTop)
        {
            return false;
        }

        Vector3 toTargetBody = (targetBodyPosition - teleportPadPosition);
        // The radius test is horizontal only; height was handled above.
        toTargetBody.y = 0.0f;
        float squareMagnitudeToBody = toTargetBody.sqrMagnitude;
        float cylinderRadius = m_specialDataTeleportOther.m_cylinderRadius;
        
        if( removalCheck )
        {
            //if you're not the owner of this specific teleporter, the fact that we're doing removal checks
            //means you're the one who's the target of the teleporter... in such a case, we should
            //consider your radius as well... since it could spew you beyond teleporter radius, but not your center.
            cylinderRadius += m_owningBodyNPC.GetEffectiveRadius() * 0.5f; //"half" to avoid divide
            cylinderRadius += targetBody.GetEffectiveHeight() * 0.5f; //"half" to avoid divide
        }

        //padding
        cylinderRadius += m_owningBodyNPC.GetCurrentVelocity().magnitude * deltaSeconds;

        // Both sides are squared so no square root is needed. For example, radius 2 with the owner
        // moving at 4 per second over 0.05 seconds gives 2.2, squared 4.84.
        cylinderRadius *= cylinderRadius;
        return ( squareMagnitudeToBody < cylinderRadius );
    }

    private void LinkClosestTeleporter()
    {
        // The NPC manager picks the closest teleporter from those that have called
        // RegisterTeleporter.
        m_linkedTeleporter = GlobalManagers.GetInstance().m_NPCManager.FindClosestTeleporter( this );
    }

	override protected void OnSpecialAttributeAcquiredDerived()
	{
        // Registers first, so this teleporter can be found by FindClosestTeleporter calls from
        // other teleporters.
        GlobalManagers.GetInstance().m_NPCManager.RegisterTeleporter( this );

        if( m_owningBodyNPC.m_bodySockets.m_teleportAttachmentSocket )
        {
            m_teleportAttachment = m_owningBodyNPC.m_bodySockets.m_teleportAttachmentSocket;
            m_teleportAttachment.gameObject.SetActive( true );
        }

        m_teleportPadLocation = m_owningBodyNPC.m_bodySockets.m_teleportSocket;         
        // With no teleport socket, a pad transform is made at the top of the head, matched to the
        // body's rotation and parented so it moves with the body.
        if( null == m_teleportPadLocation )
        {
            GameObject padTarget = new GameObject( "TeleportTransform" );
            m_teleportPadLocation = padTarget.transform;
            m_teleportPadLocation.position = m_owningBodyNPC.GetBodyHeadTopPosition();
            m_teleportPadLocation.rotation = m_owningBodyNPC.transform.rotation;
            m_teleportPadLocation.SetParent( m_owningBodyNPC.transform );
        }

        GameObject teleportLink = new GameObject( "TeleportLink" );
        // The beam object sits one unit above the pad along its up axis; effects spawned on it
        // follow the pad.
        teleportLink.transform.position = m_teleportPadLocation.position + m_teleportPadLocation.up.normalized;
        teleportLink.transform.SetParent( m_teleportPadLocation );
        teleportLink.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
        
        m_teleportLinkLine = teleportLink.AddComponent<LineRenderer>();
        m_teleportLinkLine.SetWidth( 0.3f, 0.3f );
        m_teleportLinkLine.sharedMaterial = Resources.Load( "Materials/TeleportBeam" ) as Material;
        // The vertex count must match kLineVertexCount, because the update writes exactly that
        // many positions.
        m_teleportLinkLine.SetVertexCount( kLineVertexCount );
        m_teleportLinkLine.enabled = false;
        
        m_teleporterState = TeleporterState.Idle;
        m_acquiredTeleportTarget = null;
        m_rampTime = 0.0f;

        m_bodiesThatTeleportedIn.Clear();
    }

    override protected void OnSpecialAttributeUnacquiredDerived()
	{
        // If the special is removed during travel, the teleport is finished first so the body is
        // not left in transit.
        switch( m_teleporterState )
        {
            case TeleporterState.Teleporting:
                {
                    Vector3 toTeleportDestination = m_teleportDestination - m_teleportSource;
                    m_targetRotation = Quaternion.LookRotation( toTeleportDestination, Vector3.up );
                    FinishTeleport();
                }
                break;
        }

        // Called again after FinishTeleport; by then the body is already released, so this mainly
        // stops any remaining loop audio.
        UnacquireTeleportBody();
        GlobalManagers.GetInstance().m_NPCManager.UnregisterTeleporter( this );

        StopTeleportingFX();
        StopTeleportPadFX();

        if( null != m_teleportLinkLine )
        {
            // Destroying the beam object also removes any effect parented to it.
            GameObject.Destroy( m_teleportLinkLine.gameObject );
            m_teleportLinkLine = null;
        }

        if( m_teleportAttachment )
        {
            m_teleportAttachment.gameObject.SetActive( false );
        }

        m_bodiesThatTeleportedIn.Clear();
    }

    /// <summary>
    /// Idle does nothing; the update calls this only while a link exists.
    /// </summary>
    public void ProcessAcquiredBody( float fDeltaSeconds )
    {
        switch( m_teleporterState )
        {
            case TeleporterState.RampingUp:
                {
                    ProcessRampup( fDeltaSeconds );
                }
                break;
            case TeleporterState.Teleporting:
                {
                    ProcessTeleport( fDeltaSeconds );
                }
                break;
        }
    }

    /// <summary>
    /// During travel, the field of view is scaled by 1 + sin(π·t/T). For example, halfway through
    /// (t = T/2) the factor is 2, so 60 becomes 120, and it falls back to 60 at the end. The blend
    /// ratio is written only in this state.
    /// </summary>
    public float CalculateFOV( float originalFOV, ref float fovBlendRatio )
    {
        float newFOV = originalFOV;

        switch( m_teleporterState )
        {         
            case TeleporterState.Teleporting:
                {
                    newFOV *= ( 1.0f + Mathf.Sin( Mathf.PI * m_rampTime / m_specialDataTeleportOther.m_travelDuration ) );
                    fovBlendRatio = 0.99f;
                }
                break;
        }

        return newFOV;
    }

    public float CalculateBlur()
    {
        float blurScale = 0.0f;

        switch( m_teleporterState )
        {       
            case TeleporterState.Teleporting:
                {
                    // Uses the same sine curve as the field of view, so blur peaks at the maximum
                    // scale halfway through travel and is zero outside it.
                    blurScale = m_specialDataTeleportOther.m_maxBlurScale * Mathf.Sin( Mathf.PI * m_rampTime / m_specialDataTeleportOther.m_travelDuration );
                }
                break;
        }

        return blurScale;
    }

    /// <summary>
    /// Any failed check releases the body. A body that survives has its timer advanced and is
    /// pulled toward the vortex, or starts travel once the timer passes the ramp-up duration.
    /// </summary>
    public void ProcessRampup( float fDeltaSeconds )
    {
        if( null == m_acquiredTeleportTarget )
        {
            return;
        }

        if( !m_acquiredTeleportTarget.CanBeTeleportedByOther( m_owningBodyNPC ) )
        {
            UnacquireTeleportBody();
            return;
        }

        if( !m_acquiredTeleportTarget.WasSuitableTargetLastFrame() )
        {
            UnacquireTeleportBody();
            return;
        }

        if( m_bodiesThatTeleportedIn.Contains( m_acquiredTeleportTarget ) )
        {
            UnacquireTeleportBody();
            return;
        }

        if( !IsBodyWithinRange( m_acquiredTeleportTarget, false, fDeltaSeconds ) )
        {
            UnacquireTeleportBody();
            return;
        }

        if( m_rampupInhibited )
        {
            // An inhibited frame rewinds the timer, never below zero. For example, at 0.1 with a
            // delta of 0.3, it becomes 0, and the flag is cleared for the next frame.
            m_rampTime -= fDeltaSeconds;
            if( m_rampTime < 0.0f )
            {
                m_rampTime = 0.0f;
            }

            m_rampupInhibited = false;
            return;
        }

        m_rampTime += fDeltaSeconds;

        CharacterController controller = m_acquiredTeleportTarget.GetCharController();

        if( m_rampTime > m_specialDataTeleportOther.m_rampupDuration )
        {
            m_rampTime = 0.0f;
            // The timer restarts at zero so it now measures travel time against the travel
            // duration.
            m_teleporterState = TeleporterState.Teleporting;

            m_teleportSource = m_acquiredTeleportTarget.transform.position;
            m_teleportDestination = m_linkedTeleporter.GetTeleportDestinationPosition( m_acquiredTeleportTarget );

            GlobalManagers GMInstance = GlobalManagers.GetInstance();

            //do this to make sure that camera doesn't rotate really fast in a random.
            if( m_acquiredTeleportTarget is BodyComponentPlayer )
            {
                // Only player bodies freeze the far teleporter's owner and broadcast a
                // player-teleported stimulus to all NPCs.
                m_linkedTeleporter.GetOwningBody().FreezeMovement( kTeleportFreezeDuration );

                GMInstance.m_NPCManager.BroadcastBrainStimToAllNPCs( null, 
                                                                        new BrainStimPlayerTeleported(m_teleportSource), 
                                                                        Vector3.zero,
                                                                        -1.0f, 
                                                                        false );
            }

            float playerHeightPadding = m_specialDataTeleportOther.m_levitationHeight + controller.height;
            // The destination is raised by the levitation height plus the controller height.
            m_teleportDestination.y += playerHeightPadding;

            FXManager.StopEffect( m_teleportingFX );
            m_teleportingFX = FXManager.PlayEffect( m_teleportLinkLine.transform, m_specialDataTeleportOther.m_TeleportFX, true );
            m_acquiredTeleportTarget.PlayTeleportFX();

            // A disabled controller marks the body as in transit; UnacquireTeleportBody depends on
            // this.
            controller.enabled = false;

            return;
        }

        Vector3 toTeleportStart = GetTeleportVortexFootPosition() - m_acquiredTeleportTarget.GetBodyFeetPosition();
        float distanceToTeleportStart = toTeleportStart.magnitude;
        toTeleportStart.Normalize();
        // Pulls the body at 3 units per second toward the vortex foot. For example, a delta of
        // 0.02 moves it 0.06, or only 0.04 if it is just 0.04 away, so it never overshoots.
        Vector3 moveVector = fDeltaSeconds * 3.0f * toTeleportStart;
        if( moveVector.magnitude > distanceToTeleportStart )
        {
            moveVector.Normalize();
            moveVector *= distanceToTeleportStart;
        }
        
        controller.Move( moveVector );
    }

    private void FinishTeleport()
    {
        UnacquireTeleportBody();
    }

    /// <summary>
    /// Advances travel time and recomputes the destination every frame, so a moving linked pad is
    /// followed. The body is released once the travel duration passes or it can no longer be
    /// teleported.
    /// </summary>
    public void ProcessTeleport( float fDeltaSeconds )
    {
        m_rampTime += fDeltaSeconds;

        if( m_acquiredTeleportTarget && ( m_linkedTeleporter != null ) )
        {
            m_teleportDestination = m_linkedTeleporter.GetTeleportDestinationPosition( m_acquiredTeleportTarget );
        }

        Vector3 toTeleportDestination = m_teleportDestination - m_teleportSource;
        m_targetRotation = Quaternion.LookRotation( toTeleportDestination, Vector3.up );
        if( ( m_rampTime > m_specialDataTeleportOther.m_travelDuration ) ||
            ( m_acquiredTeleportTarget && !m_acquiredTeleportTarget.CanBeTeleportedByOther(m_owningBodyNPC) ) )
        {
            FinishTeleport();
        }
        else
        {
            if( m_acquiredTeleportTarget is BodyComponentPlayer )
            {
                if( m_linkedTeleporter != null )
                {
                    m_linkedTeleporter.GetOwningBody().FreezeMovement( kTeleportFreezeDuration );
                }

                // Players are lerped straight from the source toward the destination. The rotation
                // step lets them turn up to 360 degrees over the whole travel time.
                float fLerpRatio = m_rampTime / m_specialDataTeleportOther.m_travelDuration;
                Vector3 lerpedPosition = Vector3.Lerp( m_teleportSource, m_teleportDestination, fLerpRatio );
                float fRotationAmount = 360.0f * fDeltaSeconds / m_specialDataTeleportOther.m_travelDuration;
                m_acquiredTeleportTarget.TeleportBody( lerpedPosition, Quaternion.RotateTowards( m_acquiredTeleportTarget.transform.rotation, m_targetRotation, fRotationAmount ), false, true );
            }
            else if( m_acquiredTeleportTarget is BodyComponentNPC )
            {
                Material[] npcMaterials = m_acquiredTeleportTarget.m_meshRenderer.materials;
                int count = npcMaterials.Length;
                for( int i=0; i<count; ++i )
                {
                    // NPCs are not moved here; their materials' _PercentFilled drops from 1 toward
                    // 0 as the travel time runs out.
                    npcMaterials[i].SetFloat("_PercentFilled", 1.0f - m_rampTime / m_specialDataTeleportOther.m_travelDuration );
                }
            }
        }
    }

    /// <summary>
    /// Receiving its own owner starts this teleporter's 3-second cooldown. Any other body is
    /// recorded once, so it cannot be sent straight back.
    /// </summary>
    public void OnTeleportReception( BodyComponent acquiredTeleportTarget )
    {
        if( acquiredTeleportTarget == m_owningBodyNPC )
        {
            m_cooldownTimer = kCooldownDuration;
        }
        else if( !m_bodiesThatTeleportedIn.Contains( acquiredTeleportTarget ) )
        {
            m_bodiesThatTeleportedIn.Add( acquiredTeleportTarget );
        }
    }

    public Vector3 GetTeleportVortexFootPosition()
    {
        Vector3 halfFloorHeight = m_teleportPadLocation.position + ( m_specialDataTeleportOther.m_levitationHeight * m_teleportPadLocation.transform.up );

        // Adds a bob of |0.5·sin(time)| on top of the levitation height, so the pull target moves
        // between 0 and 0.5 above that height.
        halfFloorHeight += m_teleportPadLocation.transform.up * Mathf.Abs( 0.5f * Mathf.Sin( GlobalManagers.s_appRealTimeSinceStartup ) );

        return halfFloorHeight;
    }

    public Vector3 GetTeleportDestinationPosition( BodyComponent bodyToTeleport )
    {
        Vector3 teleportDestination = m_teleportPadLocation.position;
        // Raises the pad position by the body's effective height along world y, not along the
        // pad's up axis.
        teleportDestination.y += bodyToTeleport.GetEffectiveHeight();

        return teleportDestination;
    }

    private void EnsureTeleportPadFX()
    {
        if( null == m_teleportPadFX )
        {
            // Plays the pad effect only when none is running; the update calls this every frame
            // while active.
            m_teleportPadFX = FXManager.PlayEffect( m_teleportPadLocation, m_specialDataTeleportOther.m_TeleportPadFX, true );
        }
    }

    private void StopTeleportPadFX()
    {
        if( null != m_teleportPadFX )
        {
            FXManager.StopEffect( m_teleportPadFX );
            m_teleportPadFX = null;
        }
    }

    private void EnsureTeleportingFX()
    {
        if( null == m_teleportingFX )
        {
            // Unlike AttemptBodyAcquisition, this does not replace a running effect; it only
            // starts the warm-up effect when none exists.
            m_teleportingFX = FXManager.PlayEffect( m_teleportLinkLine.transform, m_specialDataTeleportOther.m_TeleportWarmupFX, true );
        }
    }

    private void StopTeleportingFX()
    {
        if( null != m_teleportingFX )
        {
            FXManager.StopEffect( m_teleportingFX );
            m_teleportingFX = null;
        }
    }

    override protected void HideSpecialOverlay()
    {
    }

    override protected void ShowSpecialOverlay()
    {
    }
}
