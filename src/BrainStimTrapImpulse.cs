/*
 * Stimulus with no data, so its type alone is the signal.
 */
using UnityEngine;

public class BrainStimTrapImpulse : BrainStim
{
    public BrainStimTrapImpulse()
    {}
}
