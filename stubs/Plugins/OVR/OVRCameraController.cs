// Stand-in for the Oculus OVR SDK: OVRCameraController, keeping the orientation settings src/ gives it (no headset).
using UnityEngine;

public class OVRCameraController : MonoBehaviour
{
    public Transform FollowOrientation;

    private bool m_trackerRotatesY = true;
    private float m_yRotation;

    public void SetTrackerRotatesY(bool trackerRotatesY)
    {
        m_trackerRotatesY = trackerRotatesY;
    }

    public void SetYRotation(float yRotation)
    {
        m_yRotation = yRotation;
    }
}
