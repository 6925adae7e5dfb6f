using UnityEngine;

// this one is particular to the playerbody... not generic enough to 
// be on the base class at the body level. we want 'good' naming 
// so we'll add the ...player prefix
[System.Serializable]
class PlayerBodyStateThrowing : BodyState
{
	// Editor Accessible Variables:
	[SerializeField]
	LineRenderer  	m_throwGuideBeam;

	[SerializeField]
	GameObject 		m_throwGuideTarget;

	[Tooltip("Does not apply to hover")]
	[SerializeField]
	RangedFloat		m_throwVelocityWithGravity = new RangedFloat(5f, 15f);

	[Tooltip("Does not apply to hover")]
	[SerializeField]
	float			m_throwVelocityWithoutGravity = 10f;

	[SerializeField]
	[Tooltip("Max distance you can throw a hovering creature without throw multiplier")]
	float			m_maxHoverThrowDistance = 10f;

	[SerializeField]
	[Tooltip("Time to hold down before hoverThrow maxes out its strength. Applies to hover and ghost")]
	float 			m_hoverThrowMaxChargeTime = 5f;

	[Tooltip("Time to hold down before hoverThrow maxes out its strength. Applies to hover and ghost")]
	[SerializeField]
	float 			m_ghostThrowMaxChargeTime = 3f;

	[Tooltip("Max distance you can throw a ghosted creature without throw multiplier")]
	[SerializeField]
	float 			m_maxGhostThrowDistance = 2f;

	// Local variables:
	LineRenderer	m_throwGuideInstance;
	GameObject		m_throwTargetInstance;
	bool			m_throwHappened;
	float 			m_hoverThrowChargeTime;

	/// <summary>
	/// Guide and marker are instantiated once and parented to the body, then only shown or hidden
	/// by the state.
	/// </summary>
	public override void 	InitializeBodyStateDerived()
	{
		// Setting up the guide for throwing creatures:
		GameObject throwGuideObject = Object.Instantiate( m_throwGuideBeam.gameObject, 
			m_owningBody.transform.position, 
			m_owningBody.transform.rotation ) as GameObject;

		m_throwTargetInstance = Object.Instantiate( m_throwGuideTarget, 
			m_owningBody.transform.position, 
			m_owningBody.transform.rotation ) as GameObject;

		throwGuideObject.transform.SetParent( m_owningBody.transform );
		m_throwTargetInstance.transform.SetParent( m_owningBody.transform );

		m_throwGuideInstance = throwGuideObject.GetComponent<LineRenderer>();
		m_throwGuideInstance.SetWidth(0.5f, 0.5f);
		m_throwGuideInstance.enabled = false;

		m_throwTargetInstance.renderer.enabled = false;
	}

	public override void 	OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
	{
		m_throwHappened = false;
		m_hoverThrowChargeTime = 0f;
	}

	public override void 	TickState(float fDeltaSeconds)	{}

	public override void	LateTickState(float fDeltaSeconds)
	{
		BodyComponentNPC carriedCreature = m_owningBodyPlayer.GetCarriedCreature();
		if (null == carriedCreature)
		{
			return;
		}

		// While a teleport is in progress the guide is left as it was and no throw is processed.
		SpecialAttributeTeleportOther teleporter = m_owningBodyPlayer.GetAffectingTeleporter();

		if(null != teleporter)
		{
			if(teleporter.IsTeleportInProgress())
			{
				return;
			}
		}

		// An obstructed creature is dropped with zero velocity as soon as throw is released, and
		// no guide is shown.
		if (carriedCreature.IsObstructedDuringPickup())
		{
			m_throwGuideInstance.enabled = false;
			m_throwTargetInstance.renderer.enabled = false;

			PlayerActionIntention actionIntent = m_owningBodyPlayer.GetPlayerBrain().GetPlayerActionIntention();
			m_throwHappened = !(PlayerActionIntention.Throw == actionIntent);
			if(m_throwHappened)
			{
				m_owningBodyPlayer.ThrowCreature(0f);
			}
			return;
		}
	

		// For cases where the creature being lifted has lost it's head, we need to simulate hover mode until it's set down again
		bool isInHoverMode = carriedCreature.IsHovering() || !carriedCreature.WasAliveAndWellLastFrame();

		if (isInHoverMode)
		{
			UpdateHoverThrow( carriedCreature, fDeltaSeconds );
		}
		else
		{
			UpdateNormalThrow( carriedCreature, fDeltaSeconds );
		}

		// Line renderers and raycasts toggled in new functions, removing redundancy in this function:
		m_throwGuideInstance.enabled = true;
		m_throwTargetInstance.renderer.enabled = true;
	}


	void UpdateNormalThrow(BodyComponentNPC carriedCreature, float fDeltaSeconds)
	{
		// Cast a ray along the player's view direction to figure out what they are aiming at
		Vector3 rayDirection = m_owningBodyPlayer.transform.forward;

		// Lock initial angle of the trajectory arc to either 0 or 45 - Not to go lower than 0 or higher than 45
		rayDirection.y = 0;
		// 0.7853982 radians is 45 degrees, so the flat launch direction is lifted to 45 degrees
		// up.
		rayDirection = Vector3.RotateTowards(rayDirection, Vector3.up, 0.7853982f, 0f);
		rayDirection.Normalize();
		Vector3 aimDirection = WorldManager.s_worldCamera.transform.forward;

		bool isHead = !carriedCreature.WasAliveAndWellLastFrame();
		bool isImmuneToGravity = isHead || carriedCreature.CanFly();
		float throwVelocity = m_throwVelocityWithoutGravity;
		float throwDuration = 5f;
		if (isImmuneToGravity)
		{
			throwDuration = isHead ? 0.5f : 1f;
		}
		else
		{
			// The camera's alignment with the 45 degree direction, clamped to at least 0, picks
			// the velocity within the ranged value.
			float aimAngle = Mathf.Max( 0f, Vector3.Dot( rayDirection, aimDirection ) );
			throwVelocity = m_throwVelocityWithGravity.GetScaledValue( aimAngle );
		}

		// Apply a multiplication factor which is modifier to certain kind of npcs:
		throwVelocity *= carriedCreature.GetThrowStrengthMultiplier();

		// Add throw force when throw button is pressed:
		PlayerActionIntention playerActionIntent = m_owningBodyPlayer.GetPlayerBrain().GetPlayerActionIntention();

		m_throwHappened = !(PlayerActionIntention.Throw == playerActionIntent);
		if (m_throwHappened)
		{
			m_owningBodyPlayer.ThrowCreature( throwVelocity );
		}
		else
		{
			// Predict the arc as applicable
			CharacterController carriedCharController = carriedCreature.GetCharController();
			// Prediction starts at the centre of the capsule's lower sphere, matching a sphere
			// cast of the capsule's radius.
			Vector3 creatureBottom = carriedCreature.GetColliderCenter() - Vector3.up * (carriedCharController.height * 0.5f - carriedCharController.radius);
			PredictThrowingArc( isImmuneToGravity, throwDuration, creatureBottom, aimDirection, throwVelocity );
		}
	}


	void UpdateHoverThrow(BodyComponentNPC carriedCreature, float fDeltaSeconds)
	{
		bool isHead = !carriedCreature.WasAliveAndWellLastFrame();
		// Add normal force when the throw button is pressed:
		float throwMaxChargeTime = isHead ? m_ghostThrowMaxChargeTime : m_hoverThrowMaxChargeTime;
		m_hoverThrowChargeTime += fDeltaSeconds;
		if (m_hoverThrowChargeTime > throwMaxChargeTime)
		{
			m_hoverThrowChargeTime = throwMaxChargeTime;
		}
		// Charge ramps as an ease-out, 1 - (1 - t)^2; half the max charge time gives 0.75 of full
		// distance.
		float chargeTimeProgress = 1f - (m_hoverThrowChargeTime / throwMaxChargeTime);
		chargeTimeProgress *= chargeTimeProgress;	// the distance added based on charge % (of max) is squarable
		chargeTimeProgress = (1f - chargeTimeProgress);

		// Heading, aside from charge time, is a function of max distance when charge is no longer valid
		float standardThrowMaxDistance = isHead ? m_maxGhostThrowDistance : m_maxHoverThrowDistance;
		float throwDistance = chargeTimeProgress * standardThrowMaxDistance;

		if (!isHead)
		{
			throwDistance *= carriedCreature.GetThrowStrengthMultiplierForHover();
		}

		// Now for the direction, we need to choose the direction the camera is facing (where the player)
		Vector3 aimDirection = WorldManager.s_worldCamera.transform.forward;

		PlayerActionIntention playerActionIntent = m_owningBodyPlayer.GetPlayerBrain().GetPlayerActionIntention();
		m_throwHappened = !(PlayerActionIntention.Throw == playerActionIntent);
		if (m_throwHappened)
		{
			m_owningBodyPlayer.ThrowCreature( 1f, throwDistance );
		}
		else
		{
			// Get the creature and read it's radius so the guide finds collisions
			CharacterController carriedCharController = carriedCreature.GetCharController();
			Vector3 creatureBottom = carriedCreature.GetColliderCenter() - Vector3.up * (carriedCharController.height * 0.5f - carriedCharController.radius);
			PredictHoverTrajectory(throwDistance, creatureBottom, aimDirection);
		}
	}


	/// <summary>
	/// Straight-line hover path: one sphere cast of the creature radius plus 0.1, stopping at the
	/// first terrain hit.
	/// </summary>
	void PredictHoverTrajectory(float throwDistance, Vector3 startPosition, Vector3 throwDirection)
	{
		BodyComponentNPC carriedCreature = m_owningBodyPlayer.GetCarriedCreature();

		m_throwGuideInstance.SetVertexCount(2);
		m_throwGuideInstance.SetPosition(0, startPosition);
		CharacterController carriedCharController = carriedCreature.GetCharController();
		Vector3 guidePosition, guideNormal;
		RaycastHit throwHit;
		bool throwCollision = Physics.SphereCast(startPosition, carriedCharController.radius + 0.1f, throwDirection, out throwHit, throwDistance, WorldManager.s_terrainLayerMask);
		if (throwCollision)
		{
			guidePosition = throwHit.point;
			guideNormal = throwHit.normal;
		}
		else
		{
			guidePosition = startPosition + (throwDistance * throwDirection);
			// With no hit, the marker faces along the throw direction.
			guideNormal = (guidePosition - startPosition).normalized;
		}
		m_throwGuideInstance.SetPosition(1, guidePosition);
		m_throwTargetInstance.transform.position = guidePosition;
		m_throwTargetInstance.transform.forward = guideNormal;
	}


	void PredictThrowingArc(bool isImmuneToGravity, float maxThrowDuration, Vector3 startPosition, Vector3 throwDirection, float throwVelocity)
	{
		// We'll ratchet up to 5 seconds of air-time for living creatures, but throw severed heads a mere half second
		float timeStep = 0.1f;
		// One vertex per 0.1 seconds; 5 seconds gives 50 points and 0.5 seconds gives 5.
		int vertexCount = Mathf.CeilToInt( maxThrowDuration / timeStep );

		BodyComponentNPC carriedCreature = m_owningBodyPlayer.GetCarriedCreature();
		m_throwGuideInstance.SetVertexCount(vertexCount);

		Vector3 gravity = isImmuneToGravity ? Vector3.zero : Physics.gravity;

		Vector3 gravityVelocity = Vector3.zero;
		Vector3 previousPosition = startPosition;
		Vector3 nextPosition = startPosition;

		throwDirection *= throwVelocity;

		Vector3 guidePosition = startPosition;
		Vector3 guideNormal = Vector3.up;

		bool hitSomething = false;
		RaycastHit guideToPreviousHit;
		CharacterController carriedCharController = carriedCreature.GetCharController();
		for (int posCount = 0; posCount < vertexCount; posCount++)
		{
			m_throwGuideInstance.SetPosition(posCount, previousPosition);

			// only true for living creatures like minions
			if (!isImmuneToGravity)
			{
				gravityVelocity += (timeStep * gravity);

				// clamp to a pseudo terminal velocity for pretty projectiles
				if (gravityVelocity.y < BodyComponentNPC.kTerminalVelocity)
				{
					gravityVelocity.y = BodyComponentNPC.kTerminalVelocity;
				}
			}

			nextPosition += timeStep * (throwDirection + gravityVelocity);

			Vector3 toNextPos = nextPosition - previousPosition;
			hitSomething = Physics.SphereCast(previousPosition, carriedCharController.radius + 0.1f, toNextPos, out guideToPreviousHit, toNextPos.magnitude, WorldManager.s_terrainLayerMask);
			if (hitSomething)
			{
				// hard to describe, but not all sphere casts give you a normalized shortcut
				// to where along the line you're sphere 'projected' onto
				Vector3 impactLocation = guideToPreviousHit.point - previousPosition;
				// Projects the hit point onto the step segment so the last vertex lies on the
				// path, not on the contact point.
				previousPosition = Vector3.Dot(impactLocation, toNextPos.normalized) * toNextPos.normalized + previousPosition;
				m_throwGuideInstance.SetVertexCount(posCount + 2);
				m_throwGuideInstance.SetPosition(posCount + 1, previousPosition);
				// Lifted slightly off the surface along the hit normal.
				guidePosition = previousPosition + (guideToPreviousHit.normal * 0.01f);
				guideNormal = guideToPreviousHit.normal;
				break;
			}
			else
			{
				guidePosition = previousPosition;
				previousPosition = nextPosition;
			}

		}

		m_throwTargetInstance.transform.position = guidePosition;

		if (!hitSomething)
		{
			// Without a hit the marker faces back along the last step, from the final point toward
			// the previous vertex.
			guideNormal = (guidePosition - previousPosition).normalized;
		}

		m_throwTargetInstance.transform.forward = guideNormal;
	}


	public override bool 	IsStateFinished()   { return m_throwHappened; }

	public override void 	OnExitState(FSMStateRequest pendingStateRequest)
	{
		// Disable the line renderer and the target marker when leaving the state
		m_throwGuideInstance.enabled = false;
		m_throwTargetInstance.renderer.enabled = false;
	}

	public class Request : FSMStateRequest
	{
        public Request()    : base( typeof( PlayerBodyStateThrowing ) ) {}
    }
}
