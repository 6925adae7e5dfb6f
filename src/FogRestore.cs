/*
 * When triggered, sets global fog density to a fixed 0.001.
 */
using UnityEngine;

public class FogRestore : CustomTriggerScript 
{
	public override void Trigger ()
	{
		RenderSettings.fogDensity = 0.001f;
	}
}
