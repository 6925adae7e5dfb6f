/*
 * Stimulus whose only data is the greeting ally's NPC body.
 */
using UnityEngine;

public class BrainStimAllyGreet : BrainStim
{
    public readonly BodyComponentNPC m_allyBody = null;

    public BrainStimAllyGreet(BodyComponentNPC allyBody)
    {
        m_allyBody = allyBody;
    }
}
