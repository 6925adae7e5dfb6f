/*
 * Stimulus wrapping a point of interest; MentalStateCombat may answer it by requesting
 * MentalStateScripted's interest state.
 */
using UnityEngine;

public class BrainStimPointOfInterest : BrainStim
{
    public readonly TMCPointOfInterest m_pointOfInterest = null;

    public BrainStimPointOfInterest(TMCPointOfInterest pointOfInterest)
    {
        m_pointOfInterest = pointOfInterest;
    }
}
