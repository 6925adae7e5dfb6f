/*
 * Stimulus whose only data is the victim's body.
 */
using UnityEngine;

public class BrainStimYouKilledMe : BrainStim
{
    public readonly BodyComponent m_victimBody = null;

    public BrainStimYouKilledMe(BodyComponent victimBody)
    {
        m_victimBody = victimBody;
    }
}
