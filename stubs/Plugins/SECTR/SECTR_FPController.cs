// Stand-in for SECTR demos: SECTR_FPController, mouse look for a first-person camera.
using UnityEngine;

public class SECTR_FPController : MonoBehaviour
{
    private float m_yaw;
    private float m_pitch;

    void Start()
    {
        m_yaw = transform.eulerAngles.y;
        m_pitch = transform.eulerAngles.x > 180f ? transform.eulerAngles.x - 360f : transform.eulerAngles.x;
    }

    // Turns by the mouse axes (2 degrees per unit), pitch held within 89 degrees of level.
    protected virtual void Update()
    {
        m_yaw += Input.GetAxis("Mouse X") * 2f;
        m_pitch = Mathf.Clamp(m_pitch - Input.GetAxis("Mouse Y") * 2f, -89f, 89f);
        transform.rotation = Quaternion.Euler(m_pitch, m_yaw, 0f);
    }

    // The on-screen touch joystick; this stand-in has no touches, so it rests at the centre.
    protected Vector2 GetScreenJoystick(bool left)
    {
        return Vector2.zero;
    }
}
