/*
 * Runs a point-blank repulsor pulse with a cooldown, shown through shader values on an attachment
 * socket and through an idle effect. OnActionStartDerived applies the whole effect at once: it
 * plays the effect and sound, pushes bodies within a radius through WorldManager, starts the
 * cooldown and hides the idle effect. The action itself lasts only kRepulsorDuration, which
 * UpdateActionDuringAttack counts down. UpdateActionWhileAttached runs every frame: it counts down
 * the cooldown, drives the socket's _Fade and _Speed values, fades the idle effect back in, and
 * hides or shows it when the owner dies or recovers.
 */
using System;
using UnityEngine;

public class ActionAbilityRepulsor : ActionAbility
{
    float m_fRangedActionTimer;
    float m_cooldownTimer;
    /// <summary>
    /// Static, so all repulsor instances share this 0.25 s action length.
    /// </summary>
    static float kRepulsorDuration = 0.25f;
    private GameObject m_repulsorEffectInstance = null;
    private GameObject m_CurFX;

    private GameObject m_repulsorIdleEffectInstance = null;
    private GameObject m_CurIdleFX;
    private ActionDataRepulsor m_ActionDataRepulsor;

    /// <summary>
    /// Length of the 0.5 s fade-in that follows the end of a cooldown.
    /// </summary>
    private float m_fadeInTimer = 0.0f;

    /// <summary>
    /// The previous and current alive states are compared each frame so the idle effect is toggled
    /// only on a change.
    /// </summary>
    private bool m_previouslyAlive = true;
    private bool m_currentlyAlive = true;

    public ActionAbilityRepulsor(ActionDataRepulsor actionData, BodyComponentNPC owningBody)
        : base(actionData, owningBody)
    {
        m_ActionDataRepulsor = m_actionData as ActionDataRepulsor;

        if ( null != m_ActionDataRepulsor.m_repulsorEffect )
        {
            m_repulsorEffectInstance = m_ActionDataRepulsor.m_repulsorEffect;
        }

        if (null != m_ActionDataRepulsor.m_repulsorIdleEffect)
        {
            m_repulsorIdleEffectInstance = m_ActionDataRepulsor.m_repulsorIdleEffect;
        }
    }

    protected override bool CanStartActionDerived(BodyComponent victimBody)
    {
        return (m_cooldownTimer <= 0.0f);
    }

    protected override bool WillActionHitDerived(BodyComponent victimBody, bool forStarting)
    {
        LayerMask mask = WorldManager.s_terrainLayerMask;

        RaycastHit raycastHit;

        // Only terrain blocks the line; other bodies in between do not.
        bool hasLOS = UtilityMethods.HasClearLineFromSelfToBody(m_owningBody, victimBody, out raycastHit, false, mask);

        return hasLOS;
    }

    protected override void DoAction(BodyComponent victimBody)
    {
        // Request and execute the actual physical manifestation of this ability.

        RangedActionRequest req = new RangedActionRequest(victimBody.gameObject, this);

        m_owningBody.AttemptSpecificBodyAction(req);
    }

    protected override void OnActionStartDerived()
    {
        m_fRangedActionTimer = kRepulsorDuration;

        if (null != m_repulsorEffectInstance)
        {
            m_CurFX = FXManager.PlayEffect(m_owningBody.gameObject, m_repulsorEffectInstance);
        }

        TMCConfigAudio audioConfig = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;

        SECTR_AudioSystem.Play(audioConfig.m_repulsorFireCue, m_owningBody.transform, Vector3.zero, false);

        // Passes 0 damage, so the pulse only applies the point-blank impulse to bodies inside
        // m_impulseRadius.
        GlobalManagers.GetInstance().m_WorldManager.DamageAllBodiesWithinRange(this, 0, m_owningBody, DamageType.Repulsor, m_ActionDataRepulsor.m_pointBlankImpulseStrength, m_ActionDataRepulsor.m_pointBlankImpulseDuration, m_ActionDataRepulsor.m_impulseRadius, true);

        // The cooldown starts at the moment of firing, not when the action ends.
        m_cooldownTimer = m_ActionDataRepulsor.m_actionCooldownTime;
        
        if (m_CurIdleFX)
        {
            m_CurIdleFX.SetActive(false);
        }

		int speedId = Shader.PropertyToID("_Speed");
		if (m_owningBody.m_bodySockets.m_repulsorAttachmentSocket)
		{
			float fSpeed = m_owningBody.m_bodySockets.m_repulsorAttachmentSocket.GetComponent<Renderer>().material.GetFloat(speedId);
			// Multiplying by -2 reverses and doubles the shader speed; the cooldown end multiplies
			// by -0.5, which restores it (1 becomes -2, then 1).
			m_owningBody.m_bodySockets.m_repulsorAttachmentSocket.GetComponent<Renderer>().material.SetFloat(speedId, fSpeed * -2.0f);
		}
    }


    protected override void OnActionEndDerived()
    {
        if (null != m_CurFX)
        {
            FXManager.StopEffect(m_CurFX);
        }
    }

    public override void UpdateActionWhileAttached(float fDeltaSeconds)
    {
        int fadeId = Shader.PropertyToID("_Fade");

        m_currentlyAlive = m_owningBody.IsAliveAndWell();

        // While the owner stays dead the method returns early, so the cooldown and fades are
        // frozen until it recovers.
        if ( m_currentlyAlive== false && m_previouslyAlive == false )
        {
            return;
        }
        
        if ( m_currentlyAlive == false && m_previouslyAlive == true )
        {
            if (m_CurIdleFX)
            {
                m_CurIdleFX.SetActive(false);          
            }
         }
        else if ( m_currentlyAlive == true && m_previouslyAlive == false )
        {
            if (m_CurIdleFX)
            {
                m_CurIdleFX.SetActive(true);
            }

        }

        m_previouslyAlive = m_currentlyAlive;
        
        if (m_cooldownTimer > 0)
        {
            m_cooldownTimer -= fDeltaSeconds;
            if (m_owningBody.m_bodySockets.m_repulsorAttachmentSocket)
            {
				// _Fade stays 1 until the timer falls to a quarter of the cooldown plus 0.25 s,
				// then drops to 0 over 0.25 s. Example: with a 4 s cooldown, a timer of 1.1 gives
				// 0.4, and anything below 1.0 gives 0.
				double t = (double)Mathf.Clamp01((m_cooldownTimer - m_ActionDataRepulsor.m_actionCooldownTime * 0.25f) / 0.25f);
                m_owningBody.m_bodySockets.m_repulsorAttachmentSocket.GetComponent<Renderer>().material.SetFloat(fadeId, Mathf.Lerp(0, 1, (float)t));
            }

            // Runs once, on the frame the cooldown crosses zero. It shows the idle effect at zero
            // fade, restores the speed and starts the fade-in.
            if (m_cooldownTimer <= 0)
            {
                if (m_CurIdleFX)
                {
                    m_CurIdleFX.SetActive(true);
                    m_CurIdleFX.GetComponent<Renderer>().material.SetFloat(fadeId, 0);
                }
                int speedId = Shader.PropertyToID("_Speed");

                if (m_owningBody.m_bodySockets.m_repulsorAttachmentSocket)
                {
					float fSpeed = m_owningBody.m_bodySockets.m_repulsorAttachmentSocket.GetComponent<Renderer>().material.GetFloat(speedId);
                    m_owningBody.m_bodySockets.m_repulsorAttachmentSocket.GetComponent<Renderer>().material.SetFloat(speedId, fSpeed * -0.5f);
                    m_owningBody.m_bodySockets.m_repulsorAttachmentSocket.GetComponent<Renderer>().material.SetFloat(fadeId, 0);
                }
                m_fadeInTimer = 0.5f;
            }
        } 
        else if (m_fadeInTimer > 0.0f)
        {
            m_fadeInTimer -= fDeltaSeconds;

            if ( m_fadeInTimer > 0.0f )
            {
                // t falls from 1 to 0 over 0.5 s, so _Fade rises from 0 to 1. Example: 0.25 s left
                // gives 0.5.
                double t = (double)Mathf.Clamp01(m_fadeInTimer / 0.5f);
                if (m_CurIdleFX)
                {
                    m_CurIdleFX.GetComponent<Renderer>().material.SetFloat(fadeId, Mathf.Lerp(1, 0, (float)t));
                }

                if (m_owningBody.m_bodySockets.m_repulsorAttachmentSocket)
                {
                    m_owningBody.m_bodySockets.m_repulsorAttachmentSocket.GetComponent<Renderer>().material.SetFloat("_Fade", Mathf.Lerp(1, 0, (float)t));
                }
            }
            else
            {
                // The last fade-in frame sets _Fade to exactly 1 so no partial value is left
                // behind.
                if (m_CurIdleFX)
                {
                    m_CurIdleFX.GetComponent<Renderer>().material.SetFloat("_Fade", 1);
                }

                if (m_owningBody.m_bodySockets.m_repulsorAttachmentSocket)
                {
                    m_owningBody.m_bodySockets.m_repulsorAttachmentSocket.GetComponent<Renderer>().material.SetFloat("_Fade", 1);
                }

            }
        }
    }

    public override void UpdateActionDuringAttack(float fDeltaSeconds)
    {
        m_fRangedActionTimer -= fDeltaSeconds;
    }

    protected override bool IsActionFinishedDerived()
    {
        // Ends the action once kRepulsorDuration has passed after the start.
        return ( m_fRangedActionTimer < 0 );
    }

    protected override void OnActionAbilityAcquiredDerived()
    {
        if (null != m_repulsorIdleEffectInstance)
        {
            m_CurIdleFX = FXManager.PlayEffect(m_owningBody.gameObject, m_repulsorIdleEffectInstance);
            // The idle effect is scaled evenly by the ability's maximum range.
            m_CurIdleFX.transform.localScale = new Vector3(
                m_ActionDataRepulsor.m_actionRange.m_max,
                m_ActionDataRepulsor.m_actionRange.m_max,
                m_ActionDataRepulsor.m_actionRange.m_max);
        }

        if (m_owningBody.m_bodySockets.m_repulsorAttachmentSocket)
        {
            m_owningBody.m_bodySockets.m_repulsorAttachmentSocket.gameObject.SetActive(true);
        }
    }


    protected override void OnActionAbilityUnacquiredDerived()
    {
        FXManager.StopEffect(m_CurIdleFX);
		if (m_owningBody.m_bodySockets.m_repulsorAttachmentSocket)
		{
            m_owningBody.m_bodySockets.m_repulsorAttachmentSocket.gameObject.SetActive(false);
		}
    }
}
