/*
 * Stimulus carrying an ally as a plain BodyComponent rather than an NPC body.
 */
using UnityEngine;

public class BrainStimAllyHerald : BrainStim
{
    public readonly BodyComponent m_allyBody = null;

    public BrainStimAllyHerald(BodyComponent allyBody)
    {
        m_allyBody = allyBody;
    }
}
