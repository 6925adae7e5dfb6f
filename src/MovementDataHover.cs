/*
 * Hover movement data, neither navigable nor affected by gravity, that spawns a MovementModeHover
 * for the given body.
 */
using UnityEngine;

public class MovementDataHover : MovementData
{

	public MovementDataHover()
	{
		m_movementName = "Hover";
	}

	public override MovementMode SpawnMovementMode( BodyComponentNPC owningBody )
	{
		return new MovementModeHover( this, owningBody );
	}

	public override bool CanNavigate()
	{
		return false;
	}

	public override bool IsAffectedByGravity()
	{
		return false;
	}

}
