using UnityEngine;

public class ElevatorScript : MonoBehaviour 
{	
	public bool Activated;
	public bool AtBottom = true;
	public GameObject ElevatorFX; // FX to play attached, on op
	private GameObject CurFX;	//Local variable to store instance
	
	public string UpAnim = "ElevatorUp";
	public string DownAnim = "ElevatorDown";
	
	void Update()
	{
		
		if (GlobalManagers.s_isAppExecutionPaused)
		{
			return;
		}

		// Whenever no clip is playing the elevator counts as idle, so Activated is cleared and the
		// effect stopped every frame it sits still.
		if(animation.isPlaying == false) {
			Activated = false;
			FXManager.StopEffect(CurFX); //Stop the FX
		}
	}

	/// <summary>
	/// A call only moves the elevator when it is idle and the direction is the opposite of where it
	/// rests; other calls are ignored.
	/// </summary>
	public void CallElevator(bool bCallUp)
	{
		//make sure not calling up and down at the same time
		if(AtBottom && !Activated && bCallUp)
		{
			animation.Play(UpAnim);
			Activated = true;
			// AtBottom flips when the move starts, not when it ends, so it names the destination.
			AtBottom = false;
			
			if(ElevatorFX)
				CurFX = FXManager.PlayEffect(this.gameObject, ElevatorFX);
		}
		else if(!AtBottom && !Activated && !bCallUp)
		{
			animation.Play(DownAnim);
			Activated = true;
			AtBottom = true;
			
			if(ElevatorFX)
				CurFX = FXManager.PlayEffect(this.gameObject, ElevatorFX);
		}
	}
}
