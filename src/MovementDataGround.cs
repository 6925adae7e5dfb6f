/*
 * Ground movement data, navigable and affected by gravity, that spawns a MovementModeGround bound
 * to the given body.
 */
using UnityEngine;

public class MovementDataGround : MovementData
{
	public MovementDataGround()
	{
		m_movementName = "Ground";
	}

	public override MovementMode SpawnMovementMode( BodyComponentNPC owningBody )
	{
		return new MovementModeGround( this, owningBody );
	}

	public override bool CanNavigate()
	{
		return true;
	}

	public override bool IsAffectedByGravity()
	{
		return true;
	}

}
