/*
 * Stimulus carrying the throwing body; unlike the base stimulus, its IgnoreWhenInactive returns
 * false.
 */
using UnityEngine;

public class BrainStimGotThrown : BrainStim
{
    public readonly BodyComponent m_throwingBody = null;

    public BrainStimGotThrown(BodyComponent throwingBody)
    {
        m_throwingBody = throwingBody;
    }

    public override bool IgnoreWhenInactive()
    {
        return false;
    }
}
