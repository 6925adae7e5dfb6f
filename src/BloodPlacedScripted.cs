/*
 * Scripted placement that skips the base setup and activation steps: activating only sets the
 * flag, swaps this object's material to ActiveMat and turns on ActivateLight.
 */
using UnityEngine;

public class BloodPlacedScripted : BloodPlaced
{
	public Light ActivateLight;
	
	//--------------------------------------------------------------------------
	public override void Initialize()
	{
	}
	
	//--------------------------------------------------------------------------
	public override void ActivateBlood()
	{
		AmActivated = true;
		gameObject.renderer.material = ActiveMat;
		ActivateLight.enabled = true;
	}
}
