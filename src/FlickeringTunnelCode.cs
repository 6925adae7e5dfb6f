/*
 * Shows a flickering, distorting surface only while the main camera is inside a distance band,
 * fading it at the band's edges; Start sets a random texture speed, scale and peak brightness
 * once.
 */
using UnityEngine;

public class FlickeringTunnelCode : MonoBehaviour 
{
	private Transform    m_playerTransform   = null;
	public  float        m_flickerStartDistance;
	public  float        m_transitionIntoDistance;
	public  float        m_flickerEndDistance;
	public  float        m_transitionOutDistance;
	
	private float        m_maxBrightness     = 0.0f;
	
	void Start()
	{
		renderer.enabled    = false;
		m_playerTransform   = Camera.main.transform;
		renderer.material.SetFloat( "_TexSpeed", Random.RandomRange( -0.2f, 0.2f ) );
		renderer.material.SetFloat( "_TexScale", Random.RandomRange( 0.3f, 0.8f ) );
		m_maxBrightness     = Random.RandomRange( 2f, 8f );
	}
	
	void Update()
	{
		float sqrDistToPlayer   = ( transform.position - m_playerTransform.position ).sqrMagnitude;
		// Squared distance is compared with the four distance fields, so they act as squared
		// distances. The first factor is 1 inside m_transitionIntoDistance and 0 beyond
		// m_flickerStartDistance; the second is 0 inside m_flickerEndDistance and 1 beyond
		// m_transitionOutDistance. Example: into 100, start 400, end 4, out 25 and a squared
		// distance of 250 give 0.5 × 1 = 0.5.
		float flickerStrength   = ( 1.0f - Mathf.Clamp01 ( ( sqrDistToPlayer - m_transitionIntoDistance ) / ( m_flickerStartDistance - m_transitionIntoDistance ) ) ) * Mathf.Clamp01 ( ( sqrDistToPlayer - m_flickerEndDistance ) / ( m_transitionOutDistance - m_flickerEndDistance ) );
		
		// The renderer is turned off only when the strength is exactly zero.
		if ( flickerStrength > 0.0f && renderer.enabled == false )
		{
			renderer.enabled = true;
		}
		else if ( flickerStrength == 0.0f && renderer.enabled == true )
		{
			renderer.enabled = false;
		}
		
		if ( renderer.enabled )
		{
			renderer.material.SetFloat( "_Brightness", Mathf.Lerp( 0.0f, m_maxBrightness, flickerStrength ) );
			renderer.material.SetFloat( "_DistStrength", Mathf.Lerp( 1.0f, 0.01f, flickerStrength ) );
			renderer.material.SetFloat( "_VibrateScale", Mathf.Lerp( 5.0f, 0.004f, flickerStrength ) );
		}
	}
}
