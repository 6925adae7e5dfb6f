/*
 * When triggered, clears the linked elevator's Activated flag, so CallElevator accepts another
 * call.
 */
using UnityEngine;

public class ElevatorReset : CustomTriggerScript
{
	public ElevatorScript Elevator;
	
	public override void Trigger ()
	{
		Elevator.Activated = false;
	}
}
