/*
 * Calls the linked elevator, up or down as bCallUp says, when an object named Player enters this
 * trigger.
 */
using UnityEngine;

public class ElevatorCallScript : MonoBehaviour
{
    public ElevatorScript Elevator;
    public bool bCallUp = true;
	
    void OnTriggerEnter(Collider other)
    {
        if (other.name != "Player")
            return;

        Elevator.CallElevator(bCallUp);
    }
}
