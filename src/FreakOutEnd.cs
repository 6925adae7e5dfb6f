/*
 * Stops the final shipping game's desktop ambient audio when StopDesktop is called.
 */
using UnityEngine;

public class FreakOutEnd : MonoBehaviour 
{
	public FreakOutEnd()
	{}
	
	public void StopDesktop()
	{
		GlobalManagers.GetInstance().GetFinalShippingGame().StopDesktopAmbientAudio();
	}
}
