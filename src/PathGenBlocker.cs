/*
 * On start, deactivates its object, or, when flagged, keeps it active but unrendered and on the
 * Ignore Raycast layer.
 */
using UnityEngine;

public class PathGenBlocker : MonoBehaviour
{
	public bool m_keepActiveCollision = false;
	
	void  Start ()
	{
		if(m_keepActiveCollision == false)
		{
			gameObject.SetActive(false);
		}
		else
		{
			renderer.enabled = false;
			gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		}
	}	
}
