/*
 * Stimulus carrying the noisy body and a minimum look duration, a float that defaults to zero.
 */
using UnityEngine;

public class BrainStimNoise : BrainStim
{
    public readonly BodyComponent m_noisyBody = null;
    public readonly float m_minLookDuration = 0.0f;

    public BrainStimNoise(BodyComponent noisyBody, float minLookDuration)
    {
        m_noisyBody = noisyBody;
        m_minLookDuration = minLookDuration;
    }
}
