/*
 * Stimulus carrying a navigable destination, which MentalStateCombat passes to its target-tracking
 * sub process.
 */
using UnityEngine;

public class BrainStimPathingSuccess : BrainStim
{
    public readonly Vector3 m_navigableDestination = Vector3.zero;

    public BrainStimPathingSuccess(Vector3 navigableDestination)
    {
        m_navigableDestination = navigableDestination;
    }
}
