using UnityEngine;

public class CullDistanceScript : MonoBehaviour {

    public float[] distances = new float[32];
    
    private void Start()
    {
        // Array index = layer number. A distance of 0 leaves that layer at the camera's far plane.
        camera.layerCullDistances = distances;
    }
}
