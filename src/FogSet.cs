using UnityEngine;
using System.Collections;

public class FogSet : MonoBehaviour 
{
	//Up / Down?
	private bool m_occupied;
	private bool m_fadingUp;

	[System.NonSerialized]
	private bool m_playerIsInsideMe = false;

	/// <summary>
	/// Shared by every volume, so fog returns to the stored base only when the last overlapping
	/// volume is left.
	/// </summary>
	static public int m_activeVolumes;
	/// <summary>
	/// The base density is stored in Awake by each volume; whichever Awake runs last sets it.
	/// </summary>
	static public float m_fogDensity = 0;

	public float m_fadeTime = 0.5f;	//How long does the fade take?
	public float m_newDensity;		//fog density of this zone

	// Use this for initialization
	void Awake () 
	{
		//store it on startup!
		m_fogDensity = RenderSettings.fogDensity;
    }

	void OnTriggerEnter (Collider other)
	{
		if(other.tag == "Player")
		{
			// m_occupied stops a repeated enter from counting the same volume twice.
			if(m_occupied == false)
			{
				m_playerIsInsideMe = true;

				//increase volume count
				m_activeVolumes++;
				m_occupied = true;
				m_fadingUp = false;
				StopCoroutine("FadeFog");
				StartCoroutine("FadeFog");
			}
		}
	}

	void OnTriggerExit (Collider other)
	{
		if(other.tag == "Player")
		{
			if(m_occupied == true)
			{
				m_playerIsInsideMe = false;

				//decrement
				m_activeVolumes--;
				m_occupied = false;

				// Leaving one volume while still inside another keeps the inner volume's fog.
				if(m_activeVolumes <= 0)
				{
					m_fadingUp = true;

					//restart coroutine!
					StopCoroutine ("FadeFog");
					StartCoroutine ("FadeFog");
				}
			}
		}
	}

	void Update()
	{
		// There are issues with trigger colliders that cause onTriggerEnter and onTriggerExit
		// calls to get lost when two fog volumes are overlapped
		// so we use a flag to determine if we're in a volume and a collider check to see if it passed away
		if(m_playerIsInsideMe && WorldManager.s_PlayerBody.collider && WorldManager.s_PlayerBody.collider.enabled == false) {
			OnTriggerExit(WorldManager.s_PlayerBody.collider);
		}
	}
		
	IEnumerator FadeFog()
	{
		float timer = m_fadeTime;

		while(timer > 0f)
		{
			if (GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
			}
			else
			{			
				if(m_fadingUp)
				{
					// The lerp starts from the current density each frame, so the fade eases in
					// rather than being linear.
					RenderSettings.fogDensity = Mathf.Lerp(m_fogDensity, RenderSettings.fogDensity, (timer/m_fadeTime));
				}
				else
				{
	                RenderSettings.fogDensity = Mathf.Lerp(m_newDensity,RenderSettings.fogDensity,(timer/m_fadeTime));
				}
				// Uses scaled time, so the fade slows or stops with Time.timeScale.
				timer -= UtilityMethods.GetSafeDeltaScaledTime();
				yield return null;
			}
		}
	
		// The end value is set exactly, since the lerp leaves a small gap.
		if(m_fadingUp)
		{
			RenderSettings.fogDensity = m_fogDensity;
		}
		else
		{
			RenderSettings.fogDensity = m_newDensity;
		}
	}
}
