using UnityEngine;

/// <summary>
/// Runtime movement state for one body. The base class handles the animation trigger and the
/// rigidbody, and subclasses handle sockets, audio and translation.
/// </summary>
public abstract class MovementMode
{
	[SerializeField]
	protected readonly MovementData m_movementData;

	protected readonly BodyComponentNPC m_owningBody;

	//ranged for loop optimization uses static member variable rather than constructing an enumerator every loop
	private static System.Collections.Generic.List<MovementData>.Enumerator s_movementIterator;

	protected MovementMode( MovementData movementData, BodyComponentNPC owningBody )
	{
		m_movementData = movementData;

		m_owningBody = owningBody;

		//check all the existing movement overrides for a matching type
		s_movementIterator = owningBody.m_MovementOverrides.GetEnumerator();
		// Later matches replace earlier ones, so the last override of the same concrete type in
		// the list wins. A null override entry is skipped.
		while( s_movementIterator.MoveNext() )
		{
			MovementData movementOverride = s_movementIterator.Current;

			if ( movementOverride == null )
			{
				continue;
			}

			if (movementOverride.GetType() != movementData.GetType())
			{
				continue;
			}

			m_movementData = movementOverride;
		}
	}

	public void OnMovementAcquired()
	{
		m_owningBody.GetAnimDriver().SetLocomotionTrigger( this );

		// The rigidbody is made kinematic so that physics does not fight the controller-driven
		// movement. It is never set back when the mode is unacquired.
		if ( m_owningBody.rigidbody != null && m_owningBody.rigidbody.isKinematic == false )
		{
			m_owningBody.rigidbody.isKinematic = true;
		}

		OnMovementAcquiredDerived();
	}

	protected abstract void OnMovementAcquiredDerived();

	public void OnMovementUnacquired()
	{
		// Passing null clears the locomotion trigger set on acquire.
		m_owningBody.GetAnimDriver().SetLocomotionTrigger( null );

		OnMovementUnacquiredDerived();
	}

	protected abstract void OnMovementUnacquiredDerived();

	public void UpdateMovementMode()
	{
		UpdateMovementModeDerived();
	}

	protected abstract void UpdateMovementModeDerived();

	/// <param name="hit"> ControllerColliderHit reported by CharacterController.Move </param>
	/// <param name="intendedMovementThisFrame"> net intended movement this frame excluding ricochet forces etc </param>
	/// <param name="bumpDetected"> whether it's detected that the given hit merits a rebound </param>
	public abstract void OnMovementColliderHit( ControllerColliderHit hit, Vector3 intendedMovementThisFrame, ref bool bumpDetected );

	public abstract void DoMovementTranslation( out Vector3 netMovement, Vector3 movementThisFrame, ref Vector3 impulseVelocity, BodyState currentBodyState, float fDeltaSeconds );

	public float GetMovementModeSpeed()
	{
		float speed = m_movementData.m_MovementSpeed;

		BehaviorComCreature creature_behavior = m_owningBody.GetBehaviorCapabilities( true ) as BehaviorComCreature;
		// Speed is the base value plus the upgrade bonus. For example, 2.0 base plus a 0.5 upgrade
		// gives 2.5. This assumes the behavior is a BehaviorComCreature; otherwise the cast yields
		// null and the call throws.
		speed += creature_behavior.GetUpgradeContribution( CreatureStatType.Speed );
		
		return speed;
	}

	public float GetMovementModeTurnSpeedDeg()
	{
		return m_movementData.m_TurningSpeedDeg;
	}

	public bool IsOfSameType( MovementData movementData )
	{
		if ( movementData != null )
		{
			// Only the concrete type is compared, so an override of the same type still matches.
			return movementData.GetType() == m_movementData.GetType();
		}

		return false;
	}

	public bool CanMovementModeNavigate()
	{
		return m_movementData.CanNavigate();
	}

	public bool IsMovementModeAffectedByGravity()
	{
		return m_movementData.IsAffectedByGravity();
	}

}
