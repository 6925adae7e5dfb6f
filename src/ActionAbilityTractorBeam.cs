using System;
using UnityEngine;

/// <summary>
/// Ability half of the tractor beam: pulls its victim toward the beam socket each attack frame and
/// keeps a two-point line renderer stretched from the socket to the victim.
/// </summary>
public class ActionAbilityTractorBeam : ActionAbility
{
    #region Private Fields
    private BodyComponent m_victimBody;
    private ActionDataTractorBeam m_actionDataTractorBeam;
    private LineRenderer m_TractorBeamLineInstance;
    private Transform   m_aimSocket;
    #endregion

    #region ActionAbility Overrides
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="actionData">Data that drives this ability for a parent body</param>
    public ActionAbilityTractorBeam(ActionDataTractorBeam actionData, BodyComponentNPC owningBody) : base(actionData, owningBody)
    {
        // Cast through the base field, so this is null if that field holds some other data type.
        m_actionDataTractorBeam = m_actionData as ActionDataTractorBeam;
    }

    /// <summary>
    /// Can this action start against the given body?
    /// </summary>
    /// <param name="victimBody">See base class</param>
    /// <returns>See base class</returns>
    protected override bool CanStartActionDerived(BodyComponent victimBody)
    {
        // a tractor beam can always start
        return true;
    }

    /// <summary>
    /// Given the desired action data, can this action reach the given body?
    /// </summary>
    /// <param name="victimBody">See base class</param>
    /// <param name="forStarting">See base class</param>
    /// <returns>See base class</returns>
    protected override bool WillActionHitDerived(BodyComponent victimBody, bool forStarting)
    {
        // make sure there is line of sight from this Action to the specified body
        LayerMask mask = WorldManager.s_terrainLayerMask;
        RaycastHit hitInfo;
        // Only terrain layers block the ray, so other bodies between the two do not break line of
        // sight.
        bool bHasLineOfSight = UtilityMethods.HasClearLineFromSelfToBody(m_owningBody, victimBody, out hitInfo, false, mask);

        return bHasLineOfSight;
    }
    
    /// <summary>
    /// The victim is only remembered here; the start and end hooks and the per-frame update all
    /// read m_victimBody, so they rely on this having run first.
    /// </summary>
    protected override void DoAction(BodyComponent victimBody)
    {
        RangedActionRequest targettingAction = new RangedActionRequest(victimBody.gameObject, this);
        m_owningBody.AttemptSpecificBodyAction(targettingAction);
        m_victimBody = victimBody;
    }

    /// <summary>
    /// Beam visuals stay off until the action starts, since acquisition creates them disabled.
    /// </summary>
    protected override void OnActionStartDerived()
    {
        // As soon as tractor beam activates, mark affected body as susceptible to the beam
        m_victimBody.SetAffectedByTractorBeam(true, this);

        if (null != m_TractorBeamLineInstance)
        {
            m_TractorBeamLineInstance.enabled = true;
        }
    }

    protected override void OnActionEndDerived()
    {
        if (null != m_TractorBeamLineInstance)
        {
            m_TractorBeamLineInstance.enabled = false;
        }

        // As soon as tractor beam action ends, unmark affected body as susceptible to being dragged by beam
        m_victimBody.SetAffectedByTractorBeam(false, this);
    }

    /// <summary>
    /// Update action while owner body is actively listening for valid targets
    /// </summary>
    /// <param name="fDeltaSeconds">Time spent last frame</param>
    public override void UpdateActionWhileAttached(float fDeltaSeconds)
    {
        // not needed
    }

    /// <summary>
    /// Update that occurs after this action sets the NPC body into "Attacking" state
    /// </summary>
    /// <param name="fDeltaSeconds">See base class</param>
    public override void UpdateActionDuringAttack(float fDeltaSeconds)
    {
        // Falls back to the body center when no aim socket exists, the same start point used for
        // the beam visuals.
        Vector3 socketPosition = (null != m_aimSocket) ? m_aimSocket.position : m_owningBody.m_BodyCenter.position;
        Vector3 Attachment = m_owningBody.transform.position;
        Vector3 victimPosition = this.m_victimBody.GetBodyFeetPosition();

        // Unit vector from the victim's feet toward the socket.
        Vector3 vDir = (socketPosition - victimPosition).normalized;

        // the victim is pulled to its effective radius away from the socket
        float vDistForPower = m_victimBody.GetEffectiveRadius();
        // Offset of the socket from the owner's root, used to tell whether the socket sits behind
        // the body.
        Vector3 hDisplacement = socketPosition - Attachment;
        // when the socket is behind the body, keep the victim further away by that displacement
        bool playerisLeft = Vector3.Dot(hDisplacement, m_owningBody.transform.forward) < 0;
        if (playerisLeft)
            vDistForPower += hDisplacement.magnitude;
        // Target point one pull distance short of the socket along the victim-to-socket line; vDir
        // is then reused as the move still left to that point.
        Vector3 newVictimPosition = socketPosition - vDistForPower * vDir;
        vDir = newVictimPosition - victimPosition;
        float fDist = vDir.magnitude;
        const float kDamageMagnitudeMax = 1f;
        float evaluatedDamageMagnitude = kDamageMagnitudeMax;
        // Scale falls off linearly inside the pull distance: with a pull distance of 2 and 0.5
        // left to go, the pull is 0.25 of full strength.
        if (fDist < vDistForPower )
        {
            evaluatedDamageMagnitude = fDist / vDistForPower;
        }

        // If the victim already sits on the target point this vector is zero and Normalize leaves
        // it zero, so no pull is applied.
        vDir.Normalize();

        // Pull speed times falloff: at the default speed of 4 and full scale the impulse has
        // magnitude 4.
        Vector3 finalImpulse = m_actionDataTractorBeam.m_TractorBeamPullSpeed * evaluatedDamageMagnitude * vDir;
        float fTimeToApply = 0.5f;

        // the impulse falls off as the victim gets closer to where it is pulled

        m_victimBody.TakeDamage(0, this.m_owningBody, DamageType.TractorBeam, finalImpulse, fTimeToApply);
        
        // if an aim socket exists, make it face the target
        if (null != m_aimSocket)
        {
            const float fDegreesPerSecond = 180f;
            const float fMaxPitchDown = 88f;
            UtilityMethods.AimTowards(ref m_aimSocket, m_owningBody.transform, victimPosition, fDegreesPerSecond, fDeltaSeconds, fMaxPitchDown);
        }


        // Drawn after aiming so the beam starts at the socket's updated position.
        UpdateTractorBeamFX();
    }
    #endregion

    /// <summary>
    /// The beam keeps running until line of sight to the victim is lost; range and cone are not
    /// checked here.
    /// </summary>
    protected override bool IsActionFinishedDerived()
    {
        // if target is no longer in line of sight
        return (false == WillActionHit(m_victimBody, false));
    }
    /// <summary>
    /// Updates the visuals to show what the tractor beam is currently doing
    /// </summary>
    private void UpdateTractorBeamFX()
    {
        if (null == m_TractorBeamLineInstance)
        {
            return;
        }
        Vector3 startPos = (null != m_aimSocket) ? m_aimSocket.position : m_owningBody.m_BodyCenter.position;

        Vector3 endPos = m_victimBody.GetColliderCenter();
        // The beam is stretched 2 units past the collider center so that it visibly passes into
        // the body.
        Vector3 dir = endPos - startPos;
        float fDistance = dir.magnitude;
        const float EndOffset = 2.0f;
        fDistance += EndOffset;
        dir.Normalize();
        endPos = startPos + fDistance * dir;

        // tell tractor beam fx how long it is, so that shader "projects" texture at 1m:1m ratio, regardless of endpoints
        m_TractorBeamLineInstance.material.SetFloat("_Distance", fDistance);

        // tractor beam visual starts at the anchor point and ends at the body
        m_TractorBeamLineInstance.SetPosition(0, startPos);
        m_TractorBeamLineInstance.SetPosition(1, endPos);
    }

    /// <summary>
    /// Initialization for this action upon acquisition. Called after the constructor
    /// </summary>
    protected override void OnActionAbilityAcquiredDerived()
    {
        // One beam instance per ability, parented to the body center so it follows the owner; it
        // is destroyed on unacquisition.
        GameObject instantiatedFX = MonoBehaviour.Instantiate(m_actionDataTractorBeam.m_tractorBeamLine.gameObject, m_owningBody.m_BodyCenter.position, m_owningBody.m_BodyCenter.rotation) as GameObject;
        instantiatedFX.transform.SetParent(m_owningBody.m_BodyCenter);

        m_TractorBeamLineInstance = instantiatedFX.GetComponent<LineRenderer>();
        // Exactly two points, socket and victim end, matching the SetPosition calls.
        m_TractorBeamLineInstance.SetVertexCount(2);

        // start with visuals off
        m_TractorBeamLineInstance.enabled = false;

        if (null != m_owningBody.m_bodySockets.m_tractorbeamAttachmentSocket)
        {
            m_owningBody.m_bodySockets.m_tractorbeamAttachmentSocket.gameObject.SetActive(true);
        }

        if (null != m_owningBody.m_bodySockets.m_tractorbeamAimSocket)
        {
            m_aimSocket = m_owningBody.m_bodySockets.m_tractorbeamAimSocket;
        }
    }


    /// <summary>
    /// Cleanup for this action upon unacquisition
    /// </summary>
    protected override void OnActionAbilityUnacquiredDerived()
    {
        // cleanup model changes here
        if (null != m_owningBody.m_bodySockets.m_tractorbeamAttachmentSocket)
        {
            m_owningBody.m_bodySockets.m_tractorbeamAttachmentSocket.gameObject.SetActive(false);
        }

        if (null != m_TractorBeamLineInstance)
        {
            GameObject.Destroy(m_TractorBeamLineInstance.gameObject);
            m_TractorBeamLineInstance = null;
        }
    }

}
