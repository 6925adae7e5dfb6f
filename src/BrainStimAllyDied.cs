/*
 * Stimulus carrying the body of an ally NPC that died and the NPC body that killed it.
 */
using UnityEngine;

public class BrainStimAllyDied : BrainStim
{
    public readonly BodyComponentNPC m_allyBody = null;
    public readonly BodyComponentNPC m_allyKiller = null;
    
    public BrainStimAllyDied(BodyComponentNPC allyBody, BodyComponentNPC allyKiller)
    {
        m_allyBody = allyBody;
        m_allyKiller = allyKiller;
    }
}
