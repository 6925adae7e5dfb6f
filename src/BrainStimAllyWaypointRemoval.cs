/*
 * Stimulus naming a removed waypoint and an alternative. MentalStateCombat switches to the
 * alternative when the removed waypoint is its current one, and drops its waypoint when the
 * removed one is null.
 */
using UnityEngine;

public class BrainStimAllyWaypointRemoval : BrainStim
{
    public readonly AllyWaypoint m_removedWaypoint = null;
    public readonly AllyWaypoint m_alternativeWaypoint = null;

    public BrainStimAllyWaypointRemoval(AllyWaypoint removedWaypoint, AllyWaypoint alternativeWaypoint)
    {
        m_removedWaypoint = removedWaypoint;
        m_alternativeWaypoint = alternativeWaypoint;
    }
}
