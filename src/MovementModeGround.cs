/*
 * Runtime ground movement for an NPC body. It toggles the ground attachment socket on acquire and
 * unacquire, and passes the frame's movement through unchanged while leaving the impulse velocity
 * untouched. It flags a bump only for blocked hits on surfaces steeper than the character
 * controller's slope limit.
 */
using UnityEngine;

public class MovementModeGround : MovementMode
{
	public MovementModeGround( MovementDataGround groundData, BodyComponentNPC owningBody )
		: base( groundData, owningBody ) {}


	protected override void OnMovementAcquiredDerived()
	{
		if ( m_owningBody.m_bodySockets.m_groundMoveAttachmentSocket )
		{
			m_owningBody.m_bodySockets.m_groundMoveAttachmentSocket.gameObject.SetActive(true);
		}
	}

	protected override void OnMovementUnacquiredDerived()
	{
		if ( m_owningBody.m_bodySockets.m_groundMoveAttachmentSocket )
		{
			m_owningBody.m_bodySockets.m_groundMoveAttachmentSocket.gameObject.SetActive(false);
		}
	}

	protected override void UpdateMovementModeDerived()
	{
	}

	public override void OnMovementColliderHit( ControllerColliderHit hit, Vector3 intendedMovementThisFrame, ref bool bumpDetected )
	{
		bool isHitOnCharacter = hit.collider is CharacterController;
		//detect --
		//1 - hit that prevented movement (Vector3.Dot(hit.moveDirection, hit.normal) ~= 0)
		//and
		//2 - slope over incline limit

		if ( isHitOnCharacter )
		{
			// Hits against other character controllers are ignored and leave bumpDetected as the
			// caller passed it.
			return;
		}
		
		float dotUpNormal		= Vector3.Dot( hit.normal, Vector3.up );
		float cosIncline		= Mathf.Cos( m_owningBody.GetCharController().slopeLimit * Mathf.Deg2Rad );

		// Example: with a 45 degree slope limit cosIncline is about 0.707, so a wall with a
		// horizontal normal (dot 0) is over the slope while flat ground (dot 1) is not.
		bool isOverslopeHit		= ( dotUpNormal < cosIncline );
		bool isBlockedHit		= Vector3.Dot( intendedMovementThisFrame, hit.normal ) < 0.0f;

		// Both conditions are needed: a steep surface the body is moving away from, or a walkable
		// slope it pushes into, is not a bump.
		bumpDetected							= ( isOverslopeHit && isBlockedHit );
	}

	public override void DoMovementTranslation( out Vector3 netMovement, Vector3 movementThisFrame, ref Vector3 impulseVelocity, BodyState currentBodyState, float fDeltaSeconds )
	{
		netMovement = movementThisFrame;
	}
}
