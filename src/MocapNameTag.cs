/*
 * Keeps this object at its start offset from a tracked transform, but deactivates itself on start,
 * so it follows only once reactivated.
 */
using UnityEngine;

public class MocapNameTag : MonoBehaviour
{

	public Transform m_trackingTransform;
	
	private Vector3 m_offset;

	void Start()
	{
		m_offset = transform.position - m_trackingTransform.position;
		gameObject.SetActive(false);
	}

	void Update()
	{
		transform.position = m_trackingTransform.position + m_offset;
	}
}
