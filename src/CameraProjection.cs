/*
 * Copies the parent camera's projection matrix onto this object's camera every frame.
 */
using UnityEngine;

public class CameraProjection : MonoBehaviour
{
	private Camera ParentCam;

	private void Start()
	{
		ParentCam = transform.parent.camera;
	}


	private void Update ()
	{
		camera.projectionMatrix = ParentCam.projectionMatrix;	
	}
}
