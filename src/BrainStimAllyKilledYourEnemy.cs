/*
 * Stimulus carrying the ally's NPC body and the victim's body, where the victim can be any
 * BodyComponent.
 */
using UnityEngine;

public class BrainStimAllyKilledYourEnemy : BrainStim
{
    public readonly BodyComponentNPC m_allyBody = null;
    public readonly BodyComponent m_victimBody = null;

    public BrainStimAllyKilledYourEnemy(BodyComponentNPC allyBody, BodyComponent victimBody)
    {
        m_allyBody = allyBody;
        m_victimBody = victimBody;
    }
}
