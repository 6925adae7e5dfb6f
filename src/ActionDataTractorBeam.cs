using UnityEngine;
/// <summary>
/// Settings for the tractor beam: a non-damaging hostile pull with a long 100 unit range and a
/// narrow 25 degree half-cone.
/// </summary>
public class ActionDataTractorBeam : ActionData
{
    #region Fields
    // line renderer data for capabilities to use while a Creature is active
    public LineRenderer m_tractorBeamLine;

    /// <summary>
    /// Full impulse magnitude of the pull before it is scaled by the victim's distance from the
    /// target point.
    /// </summary>
    public float m_TractorBeamPullSpeed = 4f;

    #endregion

    #region ActionData Overrides
    public ActionDataTractorBeam()
    {
        m_actionName = "Tractor Beam";
        m_actionRange.m_max = 100f;
        m_formationRange.m_max = 10f;
        m_allowedYawDeg = 25f;
    }

    public override ActionAbility SpawnActionAbility(BodyComponentNPC owningBody)
    {
        return new ActionAbilityTractorBeam(this, owningBody);
    }

    public override bool IsHostileAction()
    {
        return true;
    }


    public override bool IsDamagingAction()
    {
        return false;
    }

    public override bool IsRangedAction()
    {
        return true;
    }

    /// <summary>
    /// Controls whether or not this action will be spawned in during the demo.
    /// </summary>
    /// <returns>true if this action action type is supported by the demo</returns>
    public override bool CanBeUsedInE4Demo()
    {
        // TractorBeam is not ready for the demo yet
        return false;
    }

    #endregion
}
