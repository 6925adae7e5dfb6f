/*
 * Describes a supportive ranged action that reports itself as neither hostile nor damaging. It
 * carries a beam prefab and a shield regeneration rate for the ActionAbilityShieldAlly it spawns.
 */
using UnityEngine;
public class ActionDataShieldAlly : ActionData
{
    #region Fields
    public LineRenderer m_shieldBeam;
    public float m_shieldRegenPerSecond = 3f;
    #endregion

    #region Methods
    public ActionDataShieldAlly()
    {
        m_actionName = "Shield Ally";
        m_Tooltip = "Causes this Creature to project NEWLINE a protective barrier around allies";

        // setting AI action distance preference
        m_actionRange.m_max = 15f;
        // The creature tries to stay within 5 of the ally, although it can reach as far as 15.
        m_formationRange.m_max = 5f;

        // setting the cone
        m_allowedYawDeg = 45f;
    }

    public override ActionAbility SpawnActionAbility(BodyComponentNPC owningBody)
    {
        return new ActionAbilityShieldAlly(this, owningBody);
    }

    public override bool IsHostileAction()
    {
        return false;
    }

    public override bool IsDamagingAction()
    {
        return false;
    }	

    public override bool IsRangedAction()
    {
        return true;
    }
    #endregion
}
