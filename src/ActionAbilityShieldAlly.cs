/*
 * Keeps a beam on an ally and regenerates its shield each frame for as long as the shield accepts
 * more. DoAction records the ally, and each UpdateActionDuringAttack frame passes rate times delta
 * to RegenerateShield. While that call returns true, the beam is drawn from the aim socket to the
 * ally's centre. When it returns false, m_satisfied is set, and IsActionFinishedDerived ends the
 * action; it also ends if the ally is gone or terrain blocks the line. The beam renderer is
 * created on acquire and destroyed on unacquire.
 */
using System;
using UnityEngine;

public class ActionAbilityShieldAlly : ActionAbility
{
    private readonly ActionDataShieldAlly m_ActionDataShieldAlly;
    private LineRenderer m_shieldBeamInstance;
    private Transform m_shieldAttachment;
    private Transform m_shieldAim;
    private Transform m_shieldFXSocket;
    private BodyComponent m_allyBody;
    private bool m_satisfied;

    public ActionAbilityShieldAlly(ActionDataShieldAlly actionData, BodyComponentNPC owningBody)
        : base(actionData, owningBody)
    {
        m_ActionDataShieldAlly = m_actionData as ActionDataShieldAlly;
    }

    protected override bool CanStartActionDerived(BodyComponent victimBody)
    {
        return true;
    }

    protected override bool WillActionHitDerived(BodyComponent victimBody, bool forStarting)
    {
        LayerMask mask = WorldManager.s_terrainLayerMask;
        
        RaycastHit raycastHit;

        bool hasLOS = UtilityMethods.HasClearLineFromSelfToBody(m_owningBody, victimBody, out raycastHit, false, mask);

        return hasLOS;
    }

    protected override void OnActionAbilityAcquiredDerived()
    {
        Vector3 position = m_owningBody.transform.position;
        GameObject shieldBeamInstance = UnityEngine.Object.Instantiate(m_ActionDataShieldAlly.m_shieldBeam.gameObject, position, m_owningBody.transform.rotation) as GameObject;
        shieldBeamInstance.transform.SetParent(m_owningBody.transform);

        m_shieldBeamInstance = shieldBeamInstance.GetComponent<LineRenderer>();
        m_shieldBeamInstance.SetVertexCount(2);
        // The beam widens from 0.2 at the owner to 1.0 at the ally.
        m_shieldBeamInstance.SetWidth(0.2f, 1.0f);
        m_shieldBeamInstance.enabled = false;

        if (m_owningBody.m_bodySockets.m_ShieldAttachmentSocket)
        {
            m_shieldAttachment = m_owningBody.m_bodySockets.m_ShieldAttachmentSocket;
            m_shieldAttachment.gameObject.SetActive(true);
        }

        if (m_owningBody.m_bodySockets.m_ShieldFXSocket)
        {
            m_shieldFXSocket = m_owningBody.m_bodySockets.m_ShieldFXSocket;
            m_shieldFXSocket.gameObject.SetActive(true);
        }
        // Without a shield aim socket, the beam starts at the owner's body centre.
        m_shieldAim = (null != m_owningBody.m_bodySockets.m_ShieldAimSocket) ? m_owningBody.m_bodySockets.m_ShieldAimSocket : m_owningBody.m_BodyCenter;
    }

    protected override void OnActionAbilityUnacquiredDerived()
    {
        if (null != m_shieldBeamInstance)
        {
            UnityEngine.Object.Destroy(m_shieldBeamInstance.gameObject);
            m_shieldBeamInstance = null;

            if (m_shieldAttachment)
                m_shieldAttachment.gameObject.SetActive(false);

            if (m_shieldFXSocket)
                m_shieldFXSocket.gameObject.SetActive(false);
        }
    }

    protected override void DoAction(BodyComponent victimBody)
    {
        // Request and execute the actual physical manifestation of this ability.

        RangedActionRequest req = new RangedActionRequest(victimBody.gameObject, this);

        m_owningBody.AttemptSpecificBodyAction(req);

        m_allyBody = victimBody;
    }

    protected override void OnActionStartDerived()
    {
        // Cleared on each start so a previous full shield does not end the new action at once.
        m_satisfied = false;
    }

    protected override void OnActionEndDerived()
    {
        m_shieldBeamInstance.enabled = false;
    }

    public override void UpdateActionWhileAttached(float fDeltaSeconds)
    {
    }

    public override void UpdateActionDuringAttack(float fDeltaSeconds)
    {
        // The amount scales with frame time. Example: 10 per second over 0.02 s adds 0.2.
        bool regen = m_allyBody.RegenerateShield(m_ActionDataShieldAlly.m_shieldRegenPerSecond * fDeltaSeconds);

        if (regen)
        {
            m_shieldBeamInstance.enabled = true;
            Vector3 ourPosition = m_shieldAim.position;
            Vector3 theirPosition = m_allyBody.m_BodyCenter.position;
            // The shader receives the beam's current length each frame.
            m_shieldBeamInstance.material.SetFloat("_Distance", (theirPosition - ourPosition).magnitude);
            m_shieldBeamInstance.SetPosition(0, ourPosition);
            m_shieldBeamInstance.SetPosition(1, theirPosition);
        }
        else
        {
            m_satisfied = true;
        }
    }

    protected override bool IsActionFinishedDerived()
    {
        // The null check comes before WillActionHit, so the line-of-sight test never runs without
        // an ally.
        return m_satisfied || m_allyBody == null || (!WillActionHit(m_allyBody, false));
    }
}
