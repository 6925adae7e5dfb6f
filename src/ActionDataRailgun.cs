using UnityEngine;

/// <summary>
/// Ranged shot that seeks, locks on and then fires; the 180 by 90 degree half-cones allow firing in
/// any direction.
/// </summary>
public class ActionDataRailgun : ActionData
{
    #region Fields
    public ParticleSystem m_muzzleFlashFX;
    public LineRenderer m_laserSightBeam;
    public LineRenderer m_firingBeam;

    // can be interrupted. Once locked on, the shot won't get interrupted, but the target may be able to run away
    public float m_seekDuration = 2.5f;


    // The duration to stay locked, before firing. This is the windup time so the player can run away, etc., IN SECONDS
    public float m_lockonDuration = 1f;

    /// <summary>
    /// The impulse is pushed at this strength over m_impulseDuration seconds together with the
    /// ballistic damage.
    /// </summary>
    public float m_impulseStrength = 42f;
    public float m_impulseDuration = 0.8f;
    public int m_ballisticDamage = 80;
    #endregion

    #region Methods
    public ActionDataRailgun()
    {
        m_actionName = "Railgun";

        m_actionRange.m_max = 10f;
        m_formationRange.m_max = 5f;
        m_allowedYawDeg = 180f;
        m_allowedPitchDeg = 90f;
    }

    public override ActionAbility SpawnActionAbility(BodyComponentNPC owningBody)
    {
        return new ActionAbilityRailgun(this, owningBody);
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
