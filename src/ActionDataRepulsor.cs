using UnityEngine;
/// <summary>
/// Area push whose impulse strength and duration fall off with the target's distance, with a
/// cooldown between uses.
/// </summary>
public class ActionDataRepulsor : ActionData
{
    #region Fields
    public GameObject  m_repulsorEffect;
    public GameObject  m_repulsorIdleEffect;

    /// <summary>
    /// maximum impulse. falls off the further the target is
    /// </summary>
    public float m_pointBlankImpulseStrength = 100f;
    /// <summary>
    /// impulse for at most this long. falls off the further the target is
    /// </summary>
    public float m_pointBlankImpulseDuration = 2f;

    /// <summary>
    /// don't spam attacks
    /// </summary>
    public float m_actionCooldownTime = 2f;

    /// <summary>
    /// damage radius and impulse falloff if the target is beyond this radius
    /// </summary>
    public float m_impulseRadius = 25f;
    #endregion

    #region Methods
    public ActionDataRepulsor()
    {
        m_actionName = "Repulsor";
        m_actionRange.m_max = 10f;
        m_formationRange.m_max = 5f;
        m_allowedYawDeg = 180f;
        m_allowedPitchDeg = 90f;
    }

    public override ActionAbility SpawnActionAbility(BodyComponentNPC owningBody)
    {
        return new ActionAbilityRepulsor(this, owningBody);
    }

    public override bool IsHostileAction()
    {
        return true;
    }

    public override bool IsDamagingAction()
    {
        return true;
    }

    public override bool IsRangedAction()
    {
        return true;
    }
    #endregion
}
