/*
 * Flight movement data, navigable and ignoring gravity, that spawns a MovementModeFlight bound to
 * the given body.
 */
using UnityEngine;

public class MovementDataFlight : MovementData
{
	public MovementDataFlight()
	{
		m_movementName = "Flight";
	}

	public override MovementMode SpawnMovementMode( BodyComponentNPC owningBody )
	{
		return new MovementModeFlight( this, owningBody );
	}

	public override bool CanNavigate()
	{
		return true;
	}

	public override bool IsAffectedByGravity()
	{
		return false;
	}

}
