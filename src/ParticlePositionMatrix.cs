/*
 * Each frame, sets the main camera's camera-to-world matrix as _InverseViewMatrix on the particle
 * renderer's shared material, so every user of that material gets it.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class ParticlePositionMatrix : MonoBehaviour {
    Camera MainCam;
    Material ParticleMat;
	void Start () {

        MainCam = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
        ParticleMat = gameObject.particleSystem.renderer.sharedMaterial;
	}
	
	void Update () {
        ParticleMat.SetMatrix("_InverseViewMatrix", MainCam.cameraToWorldMatrix);
    }
}
