/*
 * Stimulus carrying a closest destination; MentalStateCombat's filter ignores the vector and only
 * reports the failure.
 */
using UnityEngine;

public class BrainStimPathingFail : BrainStim
{
    public readonly Vector3 m_closestDestination = Vector3.zero;

    public BrainStimPathingFail(Vector3 closestDestination)
    {
        m_closestDestination = closestDestination;
    }
}
