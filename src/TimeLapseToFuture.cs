/*
 * Shows a clock on a UI text that starts at the current time and advances by m_TimeToAdd every
 * frame, while coroutines change that step. Start runs SpeedUp and RandomGlitch; FastSpeed,
 * SlowSpeedUp and SlowDown are entry points for outside triggers. RandomGlitch reveals the text
 * after two seconds and then keeps flickering _DistStrength. SlowDownTime eases the step back
 * down, stops RandomGlitch, distorts the text and deactivates the object.
 */
using UnityEngine;
using System.Collections;
using System;

public class TimeLapseToFuture : MonoBehaviour
{
    TimeSpan m_TimeToAdd;
    DateTime m_CurrentTime;
    public UnityEngine.UI.Text m_DateText;
	// Use this for initialization
	void Start () 
    {
        m_CurrentTime = System.DateTime.Now;

        StartCoroutine("SpeedUp");
        StartCoroutine( "RandomGlitch" );
        // The text stays hidden until RandomGlitch shows it.
        m_DateText.enabled = false;
    }

	// Update is called once per frame
	void Update () 
    {
        // The step is added per frame, not per second, so the visible speed follows the frame
        // rate. The hh format is the 12-hour hour with no AM/PM marker.
        m_CurrentTime = m_CurrentTime.Add( m_TimeToAdd );
        m_DateText.text = m_CurrentTime.ToString( "dd MMM hh:mm:ss" );
	}
    
    public void SlowSpeedUp()
    {
        StartCoroutine("SpeedUp");
    }

    public void FastSpeed()
    {
        StopCoroutine("SpeedUp");
        StartCoroutine( "TreeSequence" );
        // This step of 3 h 30 m 15 s per frame holds through TreeSequence's 14 s wait, until
        // SlowDownTime starts setting the step itself.
        m_TimeToAdd = new TimeSpan( 3, 30, 15 ); 
    }

    public void SlowDown()
    {
        StartCoroutine( "SlowDownTime" );
    }

    IEnumerator SpeedUp()
    {
        var timer = 25.0f;
        var startTime = timer;
        float accruedDelta = 0.0f;
        float incrementTimer = 0.0f;
        while( timer > 0.0f )
        {
            // The gap between one-second ticks shrinks from 1 s at the start to 0.01 s at the end.
            // accruedDelta collects scaled time, and once it passes the gap, that frame adds one
            // second and resets it. A tick frame always resets to zero, so even at the smallest
            // gap, ticks land at most every other frame.
            float increaseRate = Mathf.Lerp(0.01f, 1.0f, timer / startTime);
            if (accruedDelta > increaseRate)
            {
                m_TimeToAdd = new TimeSpan(0, 0, 1);
            }
            else
            {
                m_TimeToAdd = new TimeSpan(0, 0, 0);
            }
            timer -= UtilityMethods.GetSafeDeltaScaledTime();

            incrementTimer = accruedDelta > 1.0f ? incrementTimer + 0.0001f : incrementTimer;

            accruedDelta = accruedDelta > increaseRate ? 0.0f : accruedDelta + UtilityMethods.GetSafeDeltaScaledTime();
            
            yield return null;
        }

        // After 25 s the clock advances a steady 2 seconds per frame.
        m_TimeToAdd = new TimeSpan( 0, 0, 2 );
    }

    IEnumerator RandomGlitch()
    {
        yield return new WaitForSeconds( 2.0f );

		var timer = 0.5f;
		m_DateText.enabled = true;
		while( timer > 0f )
		{
			// The opening distortion starts at 1 (0.5/1.0) and falls to 0 over half a second.
			m_DateText.material.SetFloat( "_DistStrength", Mathf.Lerp( 0f, 2f, timer/1.0f ) );
			timer -= UtilityMethods.GetSafeDeltaScaledTime();
			yield return null;
		}
		m_DateText.material.SetFloat( "_DistStrength", 0f );

		yield return new WaitForSeconds( 14f );

        while( true )
        {
            // The floor of a value from 0 to 1.7 is 1 for about 0.7 of every 1.7 draws. Those
            // draws show distortion 0.15 for 0.05–0.1 s, and the rest stay clear for 1–4 s.
            float distLerp = Mathf.Floor( UnityEngine.Random.RandomRange( 0f, 1.7f ) );
            m_DateText.material.SetFloat( "_DistStrength", Mathf.Lerp( 0, 0.15f, distLerp ) );

            float pauseTime = distLerp >= 1.0f ? UnityEngine.Random.RandomRange( 0.05f, 0.1f ) : UnityEngine.Random.RandomRange( 1f, 4f );
            yield return new WaitForSeconds( pauseTime );
        }
    }

    IEnumerator TreeSequence()
    {
        m_DateText.material.SetFloat( "_DistStrength", 0.2f );
        yield return new WaitForSeconds( 0.1f );
        m_DateText.material.SetFloat( "_DistStrength", 0f );

        // This waits 14 s of scaled time at the fast step before slowing down.
        float timer = 14f;
        while ( timer > 0 )
        {
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }

        StartCoroutine( "SlowDownTime" );
    }

    IEnumerator SlowDownTime()
    {
        var timer = 7.0f;
        var startTime = timer;
        float accruedDelta = 0.0f;
        while( timer > 0.0f )
        {
            // The tick gap rises from about 0.14 s at timer 7 to 1 s once the timer reaches 1.
            // Each tick adds floor(1 + 14 × clamp01((timer − 4)/7)) seconds; for example, timer
            // 6.25 gives floor(5.5) = 5, and from timer 4 down it is 1.
            float increaseRate = Mathf.Lerp( 1f, 0.001f, Mathf.Clamp01 ( ( timer - 1f ) / startTime ) );
            if ( accruedDelta > increaseRate )
            {
                m_TimeToAdd = new TimeSpan( 0, 0, Mathf.FloorToInt ( Mathf.Lerp( 1f, 15f, Mathf.Clamp01 ( ( timer - 4f ) / startTime ) ) ) );
            }
            else
            {
                m_TimeToAdd = new TimeSpan( 0, 0, 0 );
            }
            timer -= UtilityMethods.GetSafeDeltaScaledTime();


            accruedDelta = accruedDelta > increaseRate ? 0.0f : accruedDelta + UtilityMethods.GetSafeDeltaScaledTime();

            yield return null;
        }
        // m_TimeToAdd keeps whatever the last frame set, either zero or a small step.
        StopCoroutine( "RandomGlitch" );

        timer = 0.5f;

        while( timer > 0.0f )
        {
            // Distortion climbs from 0 to 2 over 0.5 s. Deactivating the object then stops Update
            // and all of its coroutines.
            m_DateText.material.SetFloat( "_DistStrength", Mathf.Lerp( 2.0f, 0f, timer/0.5f ) );
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }

        gameObject.SetActive( false );


    }
}
