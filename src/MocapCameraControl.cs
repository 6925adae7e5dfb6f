/*
 * Lets the player nudge a camera within a yaw and pitch window around its starting local rotation,
 * using the keyboard or the D-pad. When player control is off, the camera eases back toward that
 * starting rotation. Movement uses the real-time delta.
 */
using UnityEngine;

public class MocapCameraControl : MonoBehaviour
{

	private Camera m_camera;
	public bool m_playerControlled;
	private Quaternion m_originalRotation;
	public float m_maxYaw = 15;
	public float m_maxPitch = 10;
	public float m_moveIncrements = 1;

	// Use this for initialization
	void Start ()
	{
		m_camera = camera;
		m_originalRotation = transform.localRotation;
	}
	
	// Update is called once per frame
	void Update ()
	{
		float safeDeltaRealTime = UtilityMethods.GetSafeDeltaRealTime();
		if(m_playerControlled)
		{
			float yawOffset = 0;
			float pitchOffset = 0;
			GetOffsets(out yawOffset, out pitchOffset);
			Vector3 rotate = transform.localRotation.eulerAngles;
			Vector3 origEulers = m_originalRotation.eulerAngles;
			// Offsets are measured from the starting Euler angles and then wrapped into -180..180.
			// For example, a start yaw of 350 and a current yaw of 5 give -345. Adding 1 × 0.016
			// gives -344.984, which wraps to 15.016 and clamps to 15 when m_maxYaw is 15.
			float currentYaw = rotate.y - origEulers.y;
			float currentPitch = rotate.x - origEulers.x;
			float newYaw = currentYaw + yawOffset*safeDeltaRealTime;
			float newPitch = currentPitch + pitchOffset*safeDeltaRealTime;
			
			//get more manageable degree scale, clamp the vertical
			newPitch = newPitch > 180.0 ? newPitch - 360 : newPitch;
			newYaw = newYaw > 180.0 ? newYaw - 360 : newYaw;
			newPitch = newPitch < -180.0 ? newPitch + 360 : newPitch;
			newYaw = newYaw < -180.0 ? newYaw + 360 : newYaw;
			
			
			//find if the pitch or yaw has hit our bounds
			float CalculatedYaw = newYaw >= m_maxYaw ? m_maxYaw : newYaw <= -m_maxYaw ? -m_maxYaw  : newYaw;
			float CalculatedPitch = newPitch >= m_maxPitch ? m_maxPitch : newPitch <= -m_maxPitch ? -m_maxPitch : newPitch;

			
			// The rotation is rebuilt from the starting angles plus the clamped offsets, so roll
			// stays at its starting value and the error does not build up over frames.
			rotate = new Vector3(origEulers.x + CalculatedPitch, origEulers.y +CalculatedYaw , origEulers.z);
			transform.localRotation = Quaternion.Euler(rotate);
		}
		else if(transform.localRotation!=m_originalRotation)
		{
			// Each frame blends only 0.01 × delta of the way back, so the return is gradual.
			transform.localRotation = Quaternion.Lerp(transform.localRotation, m_originalRotation, 0.01f*safeDeltaRealTime);
		}
	}

	/// <summary>
	/// m_moveIncrements is multiplied by the frame delta in Update, so it acts as degrees per
	/// second. Pressing both opposite directions cancels to zero.
	/// </summary>
	private void GetOffsets(out float yaw, out float pitch)
	{
		yaw = 0;
		pitch = 0;
		if(TMCInputManager.IsUsingMouseAndKeyboard())
		{
			if(Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
			{
				yaw-=m_moveIncrements;
			}

			if(Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
			{
				yaw+=m_moveIncrements;
			}

			if(Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
			{
				// Down adds pitch because a positive X rotation tilts a Unity camera downward.
				pitch+=m_moveIncrements;
			}

			if(Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
			{
				pitch-=m_moveIncrements;
			}
		}
		else
		{
			float dPadY = InControl.InputManager.ActiveDevice.DPadY.RawValue;
			float dPadX = InControl.InputManager.ActiveDevice.DPadX.RawValue;

			if(dPadX<0)
				yaw-=m_moveIncrements;

			if(dPadX>0)
				yaw+=m_moveIncrements;
			
			if(dPadY<0)
				pitch+=m_moveIncrements;
			
			if(dPadY>0)
				pitch-=m_moveIncrements;

		}

	}

}
