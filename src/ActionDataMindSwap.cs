using UnityEngine;
/// <summary>
/// Close-range hostile beam with a narrow 25 degree half-cone and a 3 unit reach.
/// </summary>
public class ActionDataMindSwap : ActionData
{
    #region Fields
    public LineRenderer m_swapBeam;

    // swapstasis affector
    public ParticleSystem m_swapStasisFX;
    public GameObject m_victimOverlayFX;

    // actual values
    public float m_swapLockDuration=5f;
    public int m_mindSwapDamage=100;
    #endregion

    #region Methods
    public ActionDataMindSwap()
    {
        // design says, Mind Swap will swap the MIND of the target with the one the player is driving
        m_actionName = "Mind Swap";
        m_Tooltip = "What's MIND is yours.";

        m_actionRange.m_max = 3f;
        m_formationRange.m_max = 2f;

        m_allowedYawDeg = 25f;
    }

    public override ActionAbility SpawnActionAbility(BodyComponentNPC owningBody)
    {
        return new ActionAbilityMindSwap(this, owningBody);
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
