/*
 * Tells whether a player body lies inside a sphere capped above and below by a horizontal slab.
 * When the body is outside, it reports how far out it is and which way to pull it back.
 */
using UnityEngine;

public class TMCFlyZone : MonoBehaviour
{
	[Tooltip("radius of sphere")]
	public float m_radius = 100f;

	[Tooltip("ratio of radius that counts as ceiling or floor. Set to 1 for pure sphere")]
	public float m_vertRatio = 0.5f;

	public bool IsInsideMe(BodyComponentPlayer playerBody, out Vector3 normalizedPullDirection, out float distanceOutside)
	{
		// Points from the player toward the zone's centre. When the method returns true, this
		// vector is left unnormalized.
		normalizedPullDirection = transform.position - playerBody.transform.position;
		float distance = normalizedPullDirection.magnitude;
		if(distance > m_radius)
		{
			distanceOutside = distance - m_radius;
			normalizedPullDirection.Normalize();
			return false;
		}

		// With radius 100 and ratio 0.5, the slab is ±50. A player 60 below the centre gives y =
		// 60, so 10 outside and pulled up.
		float topLimit = m_vertRatio * m_radius;
		if(normalizedPullDirection.y > topLimit)
		{
			distanceOutside = normalizedPullDirection.y - topLimit;
			normalizedPullDirection = Vector3.up;
			return false;
		}
		if(normalizedPullDirection.y < -topLimit)
		{
			distanceOutside = -topLimit - normalizedPullDirection.y;
			normalizedPullDirection = Vector3.down;
			return false;			
		}

		distanceOutside = 0f;
		return true;
	}
}
