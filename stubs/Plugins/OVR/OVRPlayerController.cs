// Stand-in for the Oculus OVR SDK: OVRPlayerController (no headset, so there are no inputs to set up).
using UnityEngine;

public class OVRPlayerController : MonoBehaviour
{
    public void InitializeInputs()
    {
    }
}
