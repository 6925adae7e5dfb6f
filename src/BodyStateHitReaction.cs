using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Hit and death reaction. It lasts until the timer passes the reaction duration: 0 for a plain
/// hit, or the death clip length.
/// </summary>
[Serializable]
class BodyStateHitReaction : BodyState
{
    public class Request : FSMStateRequest
    {
        // Where this ghosted request came from. null if from the cornstalk disruptor
        public readonly BodyComponentNPC m_perpetratorBody;
        public readonly int m_damageAmount;
        public readonly DamageType m_damageType;

        public Request(BodyComponentNPC perpetratorBody, int damageAmount, DamageType damageType) : base(typeof(BodyStateHitReaction))
        {
            m_perpetratorBody = perpetratorBody;
            m_damageAmount = damageAmount;
            m_damageType = damageType;
        }
    }

    // public float as to aid debugging where an original design called for a specific death duration read from file
    // For something like slingshotting, a very long death animation can cause [at edit time] the character's TransientFSMState to become stuck
    // set the value withinthe Unity Editor
    [SerializeField]
    public float m_estimatedDeathAnimDuration = 0.5f; 

    [SerializeField]
    private GameObject m_HitFX;

    [SerializeField]
    private GameObject m_BurnFX;

    [SerializeField]
    private GameObject m_parasiteDamageFX;

    [SerializeField]
    private CreatureBark m_painBark = new CreatureBark(BarkPriority.Pain);

    [SerializeField]
    private CreatureBark m_deathBark = new CreatureBark(BarkPriority.Death);

    [SerializeField]
    [Tooltip("If specified, then blood comes out from here instead of the body's transform. Useful for the queen")]
    private Transform m_hitFXOrigin = null;

    private float m_hitReactTimer;
    private float m_hitReactDuration;        // forever-estimate... In case the read-in fails for some reason [and invariably for bodies that don't define kill animations]
    private bool m_deathDurationVerified;

    private bool m_doingDeathAnimation;

    private int m_damageTaken;

    private BodyComponentNPC m_perpetratorBody;
    private DamageType m_damageType;

    public override void InitializeBodyStateDerived()
    {
        // Get a nice default HitFX 
        if (null == m_HitFX)
        {
            m_HitFX = Resources.Load("Prefabs/FX/BloodHit") as GameObject;
        }

        // Get a nice default parasite damage FX
        if (null == m_parasiteDamageFX)
        {
            m_parasiteDamageFX = Resources.Load("Prefabs/FX/ParasiteSplat") as GameObject;
        }
    }

    public override bool CanBeInterrupted(FSMStateRequest stateRequest)
    {
        FSMUniqueStateID requestedStateType = stateRequest.GetRequestID();

        // Ghosting or trapping always interrupts. A repeat hit interrupts only while the body is
        // alive and well, so a later hit can still kill it.
        bool isInterruptableByVictims =
            requestedStateType == typeof(BodyStateGhosted) ||
            requestedStateType == typeof(BodyStateTrapped);

        // If this is a second hit, then we need to be able to kill the bird, so allow interruption from it
        if (!isInterruptableByVictims && GetUniqueStateID() == requestedStateType)
        {
            isInterruptableByVictims = m_owningBody.IsAliveAndWell();
        }

        return isInterruptableByVictims;
    }

    public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        // Cast without a null check, so the request must be a BodyStateHitReaction.Request.
        Request hitReactionRequest = stateRequest as Request;

        m_perpetratorBody = hitReactionRequest.m_perpetratorBody;
        m_damageTaken = hitReactionRequest.m_damageAmount;
        m_damageType = hitReactionRequest.m_damageType;

        m_hitReactTimer = 0.0f;

        // Health at or below 0 starts a death animation. The damage type below can then override
        // that.
        m_doingDeathAnimation = m_owningBody.GetCurrentHealth() <= 0;

        switch(hitReactionRequest.m_damageType)
        {
            case DamageType.Melee:
                {
                    PlayHitFX(m_damageTaken);
                }
                break;

            case DamageType.Scripted:
                {
                    // Scripted is an active choice not to use the death animation
                    m_doingDeathAnimation = false;
                }
                break;

            case DamageType.Fire:
                {
                    PlayBurnFX(m_damageTaken);

                    // The burn death animation is only available if there is a perpetrator
                    m_doingDeathAnimation = m_doingDeathAnimation && null != m_perpetratorBody;
                }

                break;
            case DamageType.Parasite:
                {
                    PlayParasiteFX(m_damageTaken);
                }
                break;

            case DamageType.Vacuum:
            case DamageType.Electric:
            case DamageType.MindSwapControl:
            case DamageType.MindSwapFinish:
            {
                // No need for an exceptional death animation
                m_doingDeathAnimation = false;
            }
            break;
        }

        // Must now be in a melee or fire, which necessitates death animation (unless we ran out of lifespan [short daze effect])
        m_deathDurationVerified = !m_doingDeathAnimation;   // We will need to read the real thing

        if(m_doingDeathAnimation)
        {
            m_owningBodyNPC.GetAnimDriver().TriggerDeath(true);
            // The estimate holds until TickState reads the real Death clip length from the
            // animator.
            m_hitReactDuration = m_estimatedDeathAnimDuration;
            m_owningBodyNPC.GetVoice().AttemptBark(m_deathBark);
        }
        else
        {
            m_hitReactDuration = 0.0f;
            m_owningBodyNPC.GetVoice().AttemptBark(m_painBark);
        }

        m_owningBodyNPC.CancelAbilityUsage();
    }

    public void PlayHitFX(int hitDamage)
    {
        if (hitDamage > 0)
        {
            FXManager.PlayEffect(m_hitFXOrigin != null ? m_hitFXOrigin.gameObject : m_owningBody.gameObject, m_HitFX);

            if (m_owningBodyNPC.m_damageDecalScript)
            {
                m_owningBodyNPC.m_damageDecalScript.BloodSplatter(m_owningBodyNPC.m_BodyCenter.position);
            }
        }
    }

    public void PlayBurnFX(int hitDamage)
    {
        if (null == m_BurnFX)
        {
            return;
        }

        if (hitDamage > 0)
        {
            FXManager.PlayEffect(m_hitFXOrigin != null ? m_hitFXOrigin.gameObject : m_owningBody.gameObject, m_BurnFX);
        }
    }

    public void PlayParasiteFX(int hitDamage)
    {
        if (hitDamage > 0)
        {
            FXManager.PlayEffect(m_hitFXOrigin != null ? m_hitFXOrigin.gameObject : m_owningBody.gameObject, m_parasiteDamageFX);
        }
    }

    public void PlayDeathBark()
    {
        m_owningBodyNPC.GetVoice().AttemptBark(m_deathBark);
    }

    public override void TickState(float fDeltaSeconds)
    {
        if (m_doingDeathAnimation && !m_deathDurationVerified)
        {
            // Retried each tick until the animator reports the Death clip. Until then, the
            // estimated duration applies.
            m_deathDurationVerified = m_owningBodyNPC.GetAnimDriver().RequestCurrentClipDuration("BaseLayer.Death", ref(m_hitReactDuration));
        }

        m_hitReactTimer += fDeltaSeconds;
    }

    public void OnDeathAnimEvent()
    {
        // Can skip the Playing FX we're done
        m_hitReactTimer = m_hitReactDuration;
    }

    public override bool IsStateFinished()
    {
        // With a duration of 0, the state finishes after the first tick with a positive delta.
        return m_hitReactTimer > m_hitReactDuration;
    }
    

    public override void OnExitState(FSMStateRequest pendingStateRequest)
    {
        // A body that should be ghosted after the hit goes ghost, and then the death is reported.
        if (m_owningBody.ShouldBeGhosted())
        {
            // Technically, we transition to a ghosted state
            m_owningBody.BecomeGhosted(m_perpetratorBody, false);

            m_owningBody.OnDeath(m_perpetratorBody, m_damageType);
        }
        else if(m_doingDeathAnimation)
        {
            m_owningBodyNPC.GetAnimDriver().TriggerDeath(false);
        }
    }

    public override string GetBodyStateDebugInfo()
    {
        string output = "";

        output += "\tDoingDeathAnimation: " + m_doingDeathAnimation.ToString() + "\n";
        output += "\t" + m_damageTaken.ToString() + " " + m_damageType.ToString() + "\n";
        output += "\tReactionTime" + m_hitReactTimer.ToString("0.00") + "/" + m_hitReactDuration.ToString("0.00") + "\n";

        if (null != m_perpetratorBody)
        {
            output += "\tPerpetrator: " + m_perpetratorBody.name + "\n";
        }

        return output;
    }
}
