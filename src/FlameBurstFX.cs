/*
 * Animates the _Scale float on this renderer's material. PlayFX ramps it in, and StopFX cancels
 * that and ramps it out, after which the object destroys itself.
 */
using UnityEngine;
using System.Collections;

public class FlameBurstFX : FXBase 
{

	void Start () 
	{
	
	}
	private float m_startMat = -3;

	private float m_finishMat = 1;

	public override void PlayFX()
	{
		base.PlayFX();
		StartCoroutine("RampIn");

	}
	public override void StopFX()
	{
		base.StopFX();
		StopCoroutine("RampIn");
		StartCoroutine( "RampOut" );

	}
	IEnumerator RampIn()
	{
		var timer = 0.5f;
		var starttime = timer;
		
		while ( timer > 0 )
		{
			// At the start timer/starttime is 1, which gives m_startMat (-3); as the 0.5 s runs
			// out the value nears m_finishMat (1).
			var curMatVal = Mathf.Lerp( m_finishMat, m_startMat, timer/starttime );
			
			renderer.material.SetFloat( "_Scale", curMatVal );
			timer -= UtilityMethods.GetSafeDeltaRealTime();
			yield return null;
		}

	}
	IEnumerator RampOut()
	{
		var timer = 1f;
		var starttime = timer;
		
		while ( timer > 0 )
		{
			// This runs the other way over 1 s, from 1 toward -3.
			var curMatVal = Mathf.Lerp( m_startMat, m_finishMat, timer/starttime );
			
			renderer.material.SetFloat( "_Scale", curMatVal );
			timer -= UtilityMethods.GetSafeDeltaRealTime();
			yield return null;
		}
		Destroy ( gameObject );
		

	}





}
