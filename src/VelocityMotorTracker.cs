using UnityEngine;

/// <summary>
/// This is a class for doing burst movements in timeframe chunks rather than constant acceleration into a rigidbody object
/// For example, if you want a 2-meter impulse forward but you don't want it to happen all in a single frame and instead happen across
/// several frames, this class lets you control how that impulse is applied per/frame 
/// </summary>
public class VelocityMotorTracker
{
    #region Members
    private Vector3 m_velocity;
    private float m_timer;
    private float m_duration;
    #endregion //Members

    #region API
    public VelocityMotorTracker( Vector3 velocity, float duration )
	{		
		m_duration = duration;
		m_timer = duration;
        m_velocity = velocity;
	}

    public void ResetVelocity( Vector3 velocity, float duration )
	{
		m_duration = duration;		
		m_timer = duration;
        m_velocity = velocity;
	}
        
    public bool IsVelocityDepleted()
	{
        return ( m_timer <= 0.0f );
	}

    /// <summary>
    /// The fade is linear. With velocity 10, duration 1 and a delta of 0.1, the frames give 1, then
    /// 0.9, then 0.8, and so on. That totals about half of velocity times duration.
    /// </summary>
    public Vector3 ExtractVelocity( float fDeltaSeconds )
	{
		Vector3 velocity = Vector3.zero;

		// If the caller has specified a valid delta time and this velocity tracker has
		// not depleted its timer
		if ( fDeltaSeconds >= float.Epsilon && IsVelocityDepleted() == false )
		{
			//
			// Apply a continuous fade out scalar to attenuate the velocity as time goes on
			//
			float fScalar = m_timer / m_duration;
			
            velocity = fDeltaSeconds * m_velocity * fScalar;

			// Countdown remaining time
			m_timer -= fDeltaSeconds;
		}

		return velocity;
	}
    #endregion API
}
