/*
 * Holds designer-set values for a ranged, hostile, damaging flame action, and creates an
 * ActionAbilityFireSpurt bound to this data and an NPC body. The constructor overrides the
 * inherited defaults, raising the maximum reach to 15 and the formation maximum to 5.
 */
using UnityEngine;

public class ActionDataFireSpurt : ActionData
{
    #region Fields
    public GameObject m_FlameEffect;

    public float m_DurationPerSpurt = 1f;
    [Tooltip("Constant damage no matter how far from the spout it is")]
    public float m_DamagePerSecond = 1f;
    [Tooltip("Constant impulse strength no matter how far from the spout it is")]
    public float m_impulseStrength = 1.5f;
    public float m_impulseDuration = 0.25f;
    #endregion

    #region Methods
    public ActionDataFireSpurt()
    {
        m_actionName = "Fire Spurt";
        m_actionRange.m_max = 15f;
        m_formationRange.m_max = 5f;
        // A 180 degree half-cone covers every horizontal direction, so yaw never limits a target.
        m_allowedYawDeg = 180f;
    }

    public override ActionAbility SpawnActionAbility(BodyComponentNPC owningBody)
    {
        return new ActionAbilityFireSpurt(this, owningBody);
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
