/*
 * Turns the collider off on any frame where the object has moved since the last check, and back on
 * once it has stayed still for a frame.
 */
using UnityEngine;

public class HandleMovingCollision : MonoBehaviour {
	
	Vector3 m_prevPosition;
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		// The four branches cover moved versus not moved against collider on versus off; turning
		// it back on needs one frame with no movement after the last move was recorded.
		if( transform.position == m_prevPosition && collider.enabled)
			return;
		else if(transform.position != m_prevPosition && !collider.enabled)
		{
			m_prevPosition = transform.position;
			return;
		}
		else if(transform.position != m_prevPosition && collider.enabled)
		{
			collider.enabled = false;
			m_prevPosition = transform.position;
			return;
		}
		else if(transform.position == m_prevPosition && !collider.enabled)
		{
			collider.enabled = true;
			return;
		}
	}
}
