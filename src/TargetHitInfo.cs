/*
 * Mutable holder for one hit's distance, collider, position and normal.
 */
using UnityEngine;

public class TargetHitInfo
{
    /// <summary>
    /// Starts false; nothing here sets it or the other fields.
    /// </summary>
    public bool m_isValid = false;
    public float m_hitDistance;
    public Collider m_hitCollider;
    public Vector3 m_hitPosition;
    public Vector3 m_hitNormal;
}
