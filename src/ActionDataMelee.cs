/*
 * Holds values for a close-range action that is hostile and damaging, and spawns an
 * ActionAbilityMelee for an NPC body.
 */
using UnityEngine;

public class ActionDataMelee : ActionData
{
    #region Fields

    [Tooltip("Optional: Spawns tentacles as the melee attachment")]
    public LineRenderer m_tentacleBeam;
    public GameObject MeleeAddedFX;

    /// <summary>
    /// Damage is a whole number per hit.
    /// </summary>
    public int m_MeleeDamageAmount=25;
    public float m_impulseStrength = 10f;
    public float m_impulseDuration = 0.5f;

    [Tooltip("Duration of a melee attack when melee animation is not found")]
    public float m_defaultMeleeDuration = 0.5f;
    #endregion

    #region Methods
    /// <summary>
    /// Only the name changes here, so reach, formation range, interval and cone keep the inherited
    /// defaults from ActionData.
    /// </summary>
    public ActionDataMelee()
    {
        m_actionName = "Melee";
    }

    public override ActionAbility SpawnActionAbility(BodyComponentNPC owningBody)
    {
        return new ActionAbilityMelee(this, owningBody);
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
        return false;
    }
    #endregion
}
