/*
 * Resets the world rotation to identity in LateUpdate each frame, so the object stays aligned with
 * the world whatever its parent does.
 */
using UnityEngine;

public class RotationZero : MonoBehaviour 
{
	void LateUpdate()
	{
		transform.rotation = Quaternion.identity;
	}
}
