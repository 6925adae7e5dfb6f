/*
 * Stimulus carrying the thrown NPC body; it keeps the base IgnoreWhenInactive, which returns true.
 */
using UnityEngine;

public class BrainStimWitnessThrown : BrainStim
{
    public readonly BodyComponentNPC m_thrownBody = null;

    public BrainStimWitnessThrown(BodyComponentNPC thrownBody)
    {
        m_thrownBody = thrownBody;
    }
}
