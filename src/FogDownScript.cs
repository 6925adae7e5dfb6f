/*
 * When triggered, sets the scene's global fog density to zero.
 */
using UnityEngine;

public class FogDownScript : CustomTriggerScript 
{
	public override void Trigger ()
	{
		RenderSettings.fogDensity = 0f;
	}
}
