/*
 * Runs an NPC railgun attack with three phases: a wobbling laser sight that closes in on a victim,
 * a steady lock-on, and then one instant shot. DoAction records the victim and requests the body
 * action. OnActionStartDerived enters Seek and starts the acquire audio loop.
 * UpdateActionDuringAttack moves from Seek to Lockon when the seek timer runs out, and fires when
 * the lock-on timer runs out, returning to Idle, which IsActionFinishedDerived treats as done.
 * UpdateActionWhileAttached then fades the firing beam. Both LineRenderers are created on acquire
 * and destroyed on unacquire, so the update and start methods depend on acquire having run first.
 */
using System;
using System.Linq;
using UnityEngine;

public class ActionAbilityRailgun : ActionAbility
{
	private enum RailgunState
	{
		Idle,
		Seek,
		Lockon,
	}
	
	/// <summary>
	/// Idle means the action is not active or has already fired; only OnActionStartDerived moves it
	/// to Seek.
	/// </summary>
	private RailgunState m_railgunState = RailgunState.Idle;
	/// <summary>
	/// Counts down the current phase: seek duration while in Seek, lock-on duration while in
	/// Lockon.
	/// </summary>
	private float m_fRangedActionTimer;
	/// <summary>
	/// Seconds left in the firing-beam fade; the shot sets it to 0.25 and UpdateActionWhileAttached
	/// counts it down.
	/// </summary>
	private float m_fFiringTime;
	private Transform m_RailgunAttachment;
    private Transform m_RailgunAim;
    private BodyComponent m_victimBody;
    /// <summary>
    /// Holds the muzzle flash prefab object; the object returned by FXManager.PlayEffect is kept in
    /// m_CurFX so it can be stopped.
    /// </summary>
    private GameObject m_muzzleEffectInstance = null;
    private GameObject m_CurFX;
	private ActionDataRailgun m_ActionDataRailgun;
	private LineRenderer m_targetingLine;
	private LineRenderer m_firingLine;
    /// <summary>
    /// Phase of the two wobble cycles, seeded at random on start and advanced each Seek frame.
    /// </summary>
    private float m_timeAccumulatorX;
    private float m_timeAccumulatorY;
    /// <summary>
    /// Smoothed aim point that follows the victim's collider centre at no more than 25 units per
    /// second.
    /// </summary>
    private Vector3 m_targetPosition;
    private Vector3 m_hitLocation;
    /// <summary>
    /// Set true by DoAction and recomputed only when the shot fires.
    /// </summary>
    private bool m_hasLOS;
    private SECTR_AudioCueInstance m_audioAcquireLoop;

    public ActionAbilityRailgun(ActionDataRailgun actionData, BodyComponentNPC owningBody)
        : base(actionData, owningBody)
    {
        m_ActionDataRailgun = m_actionData as ActionDataRailgun;
	}

    protected override bool CanStartActionDerived(BodyComponent victimBody)
    {
        return true;
    }

    protected override bool WillActionHitDerived(BodyComponent victimBody, bool forStarting)
    {
        // When starting, the cast uses the attack layers so it can hit the victim itself; while
        // running it uses terrain only, so only terrain can interrupt the action.
        LayerMask mask = forStarting ? WorldManager.s_attackLayerMask : WorldManager.s_terrainLayerMask;

        Vector3 muzzleLocation = GetMuzzlePosition();
        Vector3 victimLocation = victimBody.GetColliderCenter();
        RaycastHit raycastHit;
        Vector3 castDelta = (victimLocation - muzzleLocation).normalized;
        bool hit = UtilityMethods.SprayCast(m_owningBody.gameObject, muzzleLocation, castDelta, out raycastHit, m_ActionDataRailgun.m_actionRange.m_max, (int)mask);

        // Starting value for a ray that hits nothing: when starting, that means the victim was not
        // reached; while running, it means nothing blocks.
        bool hasLOS = !forStarting;
        if (hit)
        {
            // While running, terrain hit beyond the victim does not block the line.
            bool pastVictim = !forStarting && raycastHit.distance > (victimLocation - muzzleLocation).magnitude;
            victimLocation = raycastHit.point;
            // Line of sight holds when the first hit belongs to the victim's own hierarchy; when
            // starting, a miss within range counts as blocked, while running a clear ray holds.
            hasLOS = pastVictim || raycastHit.collider.transform.IsChildOf(victimBody.transform);
        }

        return hasLOS;
    }

    protected override void DoAction(BodyComponent victimBody)
    {
        // Request and execute the actual physical manifestation of this ability.

        RangedActionRequest req = new RangedActionRequest(victimBody.gameObject, this);

        m_owningBody.AttemptSpecificBodyAction(req);

        m_victimBody = victimBody;
        // Seeds the aim point on the victim so the first Seek frame starts from the victim instead
        // of a stale position.
        m_targetPosition = m_victimBody.GetColliderCenter();
        m_hasLOS = true;
    }

    protected override void OnActionStartDerived()
    {
        // The casts to UnityEngine.Object make the check use Unity's object comparison.
        if ((UnityEngine.Object)null != (UnityEngine.Object)m_ActionDataRailgun.m_muzzleFlashFX)
        {
            m_muzzleEffectInstance = m_ActionDataRailgun.m_muzzleFlashFX.gameObject;
        }

        m_fRangedActionTimer = m_ActionDataRailgun.m_seekDuration;

        m_railgunState = RailgunState.Seek;

        TMCConfigAudio audioConfig = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
        m_audioAcquireLoop = SECTR_AudioSystem.Play(audioConfig.m_railgunAcquireLoopCue, m_owningBody.transform, Vector3.zero, true);

        // Zero width keeps the sight invisible until the first Seek frame sets its positions and
        // width.
        m_targetingLine.SetWidth(0f, 0f);
        m_targetingLine.enabled = true;
        const float TwoPi = 2f * Mathf.PI;
        // Random phases in [0, 2π) put each activation at a different point of the wobble cycle.
        m_timeAccumulatorX = TwoPi * UnityEngine.Random.value;
        m_timeAccumulatorY = TwoPi * UnityEngine.Random.value;
    }

    protected override void OnActionEndDerived()
    {
        if ((UnityEngine.Object)null != (UnityEngine.Object)m_CurFX)
        {
            FXManager.StopEffect(m_CurFX);
        }

        if (m_audioAcquireLoop)
        {
            m_audioAcquireLoop.Stop(immediate: true);
        }

        // Only the sight is hidden here; the firing beam is left on so it can fade out in
        // UpdateActionWhileAttached.
        m_targetingLine.enabled = false;
    }

    Vector3 GetMuzzlePosition()
    {
        return GetMuzzleSocket().position;
    }

    Transform GetMuzzleSocket()
    {
        Transform muzzleSocket = m_owningBody.m_bodySockets.m_railgunSocket;

        // Without a railgun socket, the owner's transform is used as the muzzle.
        if (muzzleSocket == null)
            muzzleSocket = m_owningBody.transform;

        return muzzleSocket;
    }

    Vector3 GetRailgunAimPosition()
    {
        // m_RailgunAim is taken from the same socket on acquire, so both fallbacks end at the
        // owner's transform when no socket exists.
        if (m_RailgunAim == null)
            return GetMuzzlePosition();
        else
            return m_RailgunAim.position;
    }

    /// <summary>
    /// Moves the aim point toward the victim by at most 25 units per second. Example: delta 0.02 s
    /// gives maxDelta 0.5; a victim 2 units away gives a lerp factor of 0.25, so the point moves
    /// 0.5 units. A victim closer than 0.5 units is snapped to directly.
    /// </summary>
    void UpdateTargetPosition(float fDeltaSeconds)
    {
        const float kMaxSpeed = 25f;

        float maxDelta = kMaxSpeed * fDeltaSeconds;

        Vector3 targetVictimCenter = m_victimBody.GetColliderCenter();
        Vector3 myToVictim = targetVictimCenter - m_targetPosition;
        float magnitude = myToVictim.magnitude;

        if (magnitude < maxDelta)
        {
            m_targetPosition = targetVictimCenter;
        }
        else
        {
            m_targetPosition = Vector3.Lerp(m_targetPosition, targetVictimCenter, maxDelta / magnitude);
        }
    }

    public override void UpdateActionWhileAttached(float fDeltaSeconds)
    {
        if (m_fFiringTime > 0f)
        {
            m_fFiringTime -= fDeltaSeconds;

            if (m_firingLine)
            {
                const float kMaxWidth = 0.7f;
                const float kMinWidth = 0.01f;

                // t falls from 1 to 0 over 0.25 s, so the width shrinks from 0.7 to 0.01. Example:
                // 0.125 s left gives t 0.5 and width 0.355. On the last frame t may go negative;
                // Mathf.Lerp clamps it, so the width is 0.01.
                float t = m_fFiringTime / 0.25f;
                float width = Mathf.Lerp(kMinWidth, kMaxWidth, t);
                m_firingLine.SetPosition(0, GetRailgunAimPosition());
                m_firingLine.SetPosition(1, m_hitLocation);
                m_firingLine.SetWidth(width, width);
            }
        }
        else if (m_firingLine)
        {
            // Runs every frame once the fade is over, so the beam stays hidden until the next
            // shot.
            m_firingLine.enabled = false;
        }
    }

    public override void UpdateActionDuringAttack(float fDeltaSeconds)
    {
        switch (m_railgunState)
        {
            case RailgunState.Idle:
                break;
            case RailgunState.Seek:
                UpdateTargetPosition(fDeltaSeconds);
                m_fRangedActionTimer -= fDeltaSeconds;

                if (m_fRangedActionTimer < 0f)
                {
                    // On entering Lockon, the sight keeps the width and colour from the last Seek
                    // frame; Lockon only moves its end points.
                    m_fRangedActionTimer = m_ActionDataRailgun.m_lockonDuration;
                    m_railgunState = RailgunState.Lockon;
                }
                else
                {
                    // t is the square of the remaining seek fraction, so it falls from 1 to 0 and
                    // drops quickly at first. Example: halfway through Seek, t is 0.25.
                    float t = UtilityMethods.Square(m_fRangedActionTimer / m_ActionDataRailgun.m_seekDuration);
                    // The wobble phase advances at the normal rate when t is 1 and up to π times
                    // faster as t reaches 0. This speeds up the wobble while its amplitude
                    // shrinks. At t 0.25 the step is about 2.61 times delta.
                    float deltaTime = Mathf.Lerp(fDeltaSeconds * Mathf.PI, fDeltaSeconds, t);
                    m_timeAccumulatorX += deltaTime;
                    m_timeAccumulatorY += deltaTime;

                    // Simulate "jitter" by rotating the railgun on two cyclical spinning axes.
                    // As the amount of time until we fire decreases, as we 'home' in on our target, the jitter (wobble) decreases.
                    Vector3 muzzleLocation = GetMuzzlePosition();
                    // The amplitude is t times 90 degrees, from a full 90 degrees of yaw and pitch
                    // at the start of Seek to none at lock-on.
                    float angleX = t * 90f * Mathf.Cos(Mathf.PI * m_timeAccumulatorX);
                    Quaternion qX = Quaternion.AngleAxis(angleX, Vector3.up);
                    float angleY = t * 90f * Mathf.Sin(Mathf.PI * m_timeAccumulatorY);
                    Quaternion qY = Quaternion.AngleAxis(angleY, Vector3.right);
                    // Rotates the muzzle-to-target vector, first about world up and then about
                    // world right.
                    Vector3 aim = (qY * qX) * (m_targetPosition - muzzleLocation);
                    m_targetingLine.SetPosition(0, muzzleLocation);

                    aim.Normalize();
                    Vector3 endOfRay = muzzleLocation + aim * m_ActionDataRailgun.m_actionRange.m_max;
                    RaycastHit raycastHit;
                    // Uses the attack layers, so the sight stops at the first body or surface it
                    // meets, not at the aim point.
                    bool hit = UtilityMethods.SprayCast(m_owningBody.gameObject, muzzleLocation, aim, out raycastHit, m_ActionDataRailgun.m_actionRange.m_max, (int)WorldManager.s_attackLayerMask);
                    if (hit)
                    {
                        endOfRay = raycastHit.point;
                    }
                    m_targetingLine.SetPosition(1, endOfRay);

                    // The far end narrows from 8 units toward the 0.01 minimum, and alpha rises
                    // from 0 toward 0.42. Example: t 0.25 gives an end width of 2 and alpha 0.315.
                    m_targetingLine.SetWidth(0.01f, Mathf.Max(0.01f, 8 * t));
                    Color redFade = new Color(1f, 0f, 0f, 0.42f * (1f - t));
                    m_targetingLine.SetColors(redFade, redFade);
                }
                break;
            case RailgunState.Lockon:
                UpdateTargetPosition(fDeltaSeconds);
                m_fRangedActionTimer -= fDeltaSeconds;

                Vector3 muzzlePosition = GetMuzzlePosition();
                // If the ray hits nothing, the beam ends at the aim point.
                Vector3 endPosition = m_targetPosition;

                RaycastHit raycastHitLockon;
                Vector3 aimRayLockon = (m_targetPosition - muzzlePosition).normalized;
                bool hitLockon = UtilityMethods.SprayCast(m_owningBody.gameObject, muzzlePosition, aimRayLockon, out raycastHitLockon, m_ActionDataRailgun.m_actionRange.m_max, (int)WorldManager.s_attackLayerMask);
                if (hitLockon)
                {
                    endPosition = raycastHitLockon.point;
                }

                if (m_fRangedActionTimer < 0f)
                {
                    // Actual physical manifestation and play fire sound, muzzle flash effect, etc.
                    if (null != m_muzzleEffectInstance)
                    {
                        m_CurFX = FXManager.PlayEffect(m_owningBody.gameObject, m_muzzleEffectInstance);
                    }
                    if (m_firingLine)
                    {
                        m_firingLine.enabled = true;
                        m_firingLine.SetPosition(0, GetRailgunAimPosition());
                        m_firingLine.SetPosition(1, endPosition);
                        m_firingLine.SetWidth(0.7f, 0.7f);
                    }

                    // Actually deal damage on the physical manifestation of this ability.
                    m_hasLOS = hitLockon && raycastHitLockon.collider.transform.IsChildOf(m_victimBody.transform);
                    if (m_hasLOS)
                    {
                        // The push direction is taken from the muzzle toward the smoothed aim
                        // point, not from the raycast hit.
                        Vector3 direction = (m_targetPosition - GetMuzzlePosition()).normalized;
                        m_victimBody.TakeDamage(m_ActionDataRailgun.m_ballisticDamage, m_owningBody, DamageType.Melee, m_ActionDataRailgun.m_impulseStrength * direction, m_ActionDataRailgun.m_impulseDuration);
                    }

                    // Stored so the fading firing beam keeps ending at the same point after the
                    // state has left Lockon.
                    m_hitLocation = endPosition;
                    m_fFiringTime = 0.25f;
                    m_railgunState = RailgunState.Idle;
                    m_audioAcquireLoop.Stop(immediate: true);
                    TMCConfigAudio audioConfig = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;

                    SECTR_AudioSystem.Play(audioConfig.m_railgunFireCue, m_owningBody.transform, Vector3.zero, false);
                }
                else
                {
                    m_targetingLine.SetPosition(0, muzzlePosition);
                    m_targetingLine.SetPosition(1, endPosition);
                }
                break;
        }
    }

    protected override bool IsActionFinishedDerived()
    {
        // Finished once the shot returns the state to Idle, or while m_hasLOS is false. In this
        // class m_hasLOS is written only by DoAction and at fire time.
        return m_railgunState == RailgunState.Idle || (!m_hasLOS);
    }

    protected override void OnActionAbilityAcquiredDerived()
    {
        m_railgunState = RailgunState.Idle;
        m_RailgunAttachment = m_owningBody.m_bodySockets.m_railgunAttachmentSocket;
        m_RailgunAim = m_owningBody.m_bodySockets.m_railgunSocket;

        if (m_RailgunAttachment)
        {
            m_RailgunAttachment.gameObject.SetActive(true);
        }

        Vector3 position = m_owningBody.transform.position;
        // Both beam objects are parented to the owner and live until unacquire destroys them.
        GameObject targetingBeamInstance = UnityEngine.Object.Instantiate(m_ActionDataRailgun.m_laserSightBeam.gameObject, position, m_owningBody.transform.rotation) as GameObject;
        targetingBeamInstance.transform.SetParent(m_owningBody.transform);
        m_targetingLine = targetingBeamInstance.GetComponent<LineRenderer>();
        // Two vertices: index 0 at the muzzle, index 1 at the far end.
        m_targetingLine.SetVertexCount(2);
        m_targetingLine.enabled = false;
        
        GameObject firingBeamInstance = UnityEngine.Object.Instantiate(m_ActionDataRailgun.m_firingBeam.gameObject, position, m_owningBody.transform.rotation) as GameObject;
        firingBeamInstance.transform.SetParent(m_owningBody.transform);
        m_firingLine = firingBeamInstance.GetComponent<LineRenderer>();
        m_firingLine.SetVertexCount(2);
        m_firingLine.enabled = false;
    }

    protected override void OnActionAbilityUnacquiredDerived()
    {
        // Both lines are created together on acquire, so testing one covers both.
        if (null != m_targetingLine)
        {
            UnityEngine.Object.Destroy(m_targetingLine.gameObject);
            m_targetingLine = null;

            UnityEngine.Object.Destroy(m_firingLine.gameObject);
            m_firingLine = null;
        }

        if (m_RailgunAttachment)
        {
            m_RailgunAttachment.gameObject.SetActive(false);
        }
    }
}
