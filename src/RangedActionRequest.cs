/*
 * Asks the state machine for BodyStateRangedAction, carrying the intended victim and the ability
 * action that drives it.
 */
using UnityEngine;

public class RangedActionRequest : FSMStateRequest
{
    public readonly GameObject m_rIntendedVictim;
    public readonly ActionAbility m_drivingAction;

    public RangedActionRequest(GameObject rIntendedVictim, ActionAbility drivingAction) : base(typeof(BodyStateRangedAction))
    {
        m_rIntendedVictim = rIntendedVictim;
        m_drivingAction = drivingAction;
    }
}
