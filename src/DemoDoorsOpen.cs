/*
 * Swings this object open around its Y axis once OpenDoor is called. The yaw eases from the
 * rotation captured in Start to that rotation plus m_rotateAmount over m_rotateTime seconds of
 * scaled time.
 */
using UnityEngine;

public class DemoDoorsOpen : MonoBehaviour
{
    //Rotation amount.
    public float m_rotateAmount;
    //Time to rotate.
    public float m_rotateTime;
    //Current time.
    private float m_curTimer;

    private bool m_opening;

    private Quaternion m_startRotation;

	// Use this for initialization
	void Start ()
    {
        m_curTimer = m_rotateTime;
        m_startRotation = this.transform.rotation;
	}
	
	// Update is called once per frame
	void Update ()
    {
		if(m_opening)
        {
            if(m_curTimer > 0)
            {
                // The Lerp fraction runs from 1 down to 0, so the offset grows from 0 to
                // m_rotateAmount; with 90 over 2 s and 0.5 s left, it is 67.5.
                Vector3 rot = new Vector3(0.0f, Mathf.Lerp(m_rotateAmount,0.0f , m_curTimer / m_rotateTime), 0.0f ) + m_startRotation.eulerAngles;
                this.transform.rotation = Quaternion.Euler(rot);

                m_curTimer -= UtilityMethods.GetSafeDeltaScaledTime();
            }
            else
            {
                // Snaps to the exact end angle.
                Vector3 rot = new Vector3(0.0f, m_rotateAmount, 0.0f) + m_startRotation.eulerAngles;
                this.transform.rotation = Quaternion.Euler(rot);

                m_opening = false;
            }
        }
	}

    public void OpenDoor()
    {
        m_opening = true;
    }
}
