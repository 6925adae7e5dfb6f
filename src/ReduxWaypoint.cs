/*
 * Pooled waypoint marker for routes that PatrolRoute builds at runtime: OnAdd places and
 * reactivates it, OnRemoval hands it back inactive, and the show, hide, active and dormant calls
 * toggle its beam, its own renderer and its first child.
 */
using UnityEngine;
using System;

  // NOTE: This works only for spawned objects
public class ReduxWaypoint : MonoBehaviour {
    const int kLineVertexCount = 8;

    static Color kActivePatrolColor  = new Color(0, 1.0f, 1.0f, 1.0f);
    static Color kDormantPatrolColor = new Color(1.0f, 0.5f, 0, 1.0f);
    [NonSerialized] LineRenderer m_directionalLine;
    [NonSerialized] PatrolRoute m_owningPatrol;

    void Awake()
    {

    }

    public void OnAdd(PatrolRoute owningPatrol, Vector3 waypointPosition, Quaternion waypointRotation, LineRenderer beamPrefab)
    {
        gameObject.SetActive(true);

        transform.position = waypointPosition;
        transform.rotation = waypointRotation;
        m_owningPatrol = owningPatrol;

        // The beam is created once per pooled object and survives removal, since OnRemoval only
        // disables it.
        if (null == m_directionalLine)
        {
            m_directionalLine = (LineRenderer)LineRenderer.Instantiate(beamPrefab);
            m_directionalLine.transform.position = this.transform.position;
            m_directionalLine.transform.SetParent(transform);
            m_directionalLine.enabled = false;  // Will not show until added
        }
    }

    public Vector3 GetSuggestedDestination()
    {
        // NOTE: Creates a point a short distance along the forward vector
        Vector3 forward = this.transform.rotation * Vector3.forward;

        // Adjust vector subject to height
        float yAxis = forward.y;
        // Upward-facing waypoints get a shorter offset: y of 0.5 scales by Lerp(3, 1, 0.5) = 2, y
        // of 1 by 1; level or downward ones use 3.
        if (yAxis > 0)
        {
            // Ensure bounded, inclusive
            forward *= Mathf.Lerp(3, 1, yAxis);
        }
        else
        {
            forward *= 3;
        }

        Vector3 suggestedDestination = this.transform.position + forward;
        return suggestedDestination;
    }

    public void OnRemoval()
    {
        // Unparented before deactivating so the pooled object no longer follows the route's
        // transform.
        transform.SetParent(null);
        gameObject.SetActive(false);
        m_directionalLine.enabled = false;
    }

    public Quaternion GetIntendedPatrolRotation()
    {
        return m_owningPatrol.transform.rotation;
    }


    public void ShowWaypoint()
    {
        m_directionalLine.enabled = true;
        renderer.enabled = true;
        transform.GetChild(0).gameObject.SetActive(true);
    }

    public void HideWaypoint()
    {
        m_directionalLine.enabled = false;
        renderer.enabled = false;
        transform.GetChild(0).gameObject.SetActive(false);
    }


    /// <summary>
    /// Only recolours the beam; unlike ShowWaypoint it leaves the beam's enabled state as it is.
    /// </summary>
    public void MakeWaypointActive()
    {
        m_directionalLine.SetColors(kActivePatrolColor, kActivePatrolColor);
        renderer.enabled = true;
        transform.GetChild(0).gameObject.SetActive(true);
    }


    public void MakeWaypointDormant()
    {
        m_directionalLine.SetColors(kDormantPatrolColor, kDormantPatrolColor);
        renderer.enabled = false;
        transform.GetChild(0).gameObject.SetActive(false);
    }

    /// <summary>
    /// PatrolRoute's load calls this to run each waypoint's arc to the next one, and from the last
    /// waypoint back to the route's position when the route loops.
    /// </summary>
    public void UpdateVisibleBeam(Vector3 endPoint)
    {
        m_directionalLine.SetColors(kActivePatrolColor, kActivePatrolColor);

        const float beamWidth = 5.0f;
        TMC_UtilityFX.UpdateVerticalArc(ref m_directionalLine, beamWidth, transform.position, endPoint, kLineVertexCount);
        m_directionalLine.enabled = true;
    }

    public void HideBeam()
    {
        m_directionalLine.enabled = false;
    }
}
