/*
 * Stimulus carrying a last known location, which stays at the zero vector until the constructor
 * sets it.
 */
using UnityEngine;

public class BrainStimPlayerTeleported : BrainStim
{
    public readonly Vector3 m_lastKnownLocation = new Vector3();

    public BrainStimPlayerTeleported(Vector3 lastKnownLocation)
    {
        m_lastKnownLocation = lastKnownLocation;
    }
}
