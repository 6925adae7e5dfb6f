using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SteeringInfluenceFormation : SteeringInfluence {
	const float kAllyAvoidanceMultiplier	= 0.8f;				// smaller numbers will cause straighter, more aggressive moves
	
	/// <summary>
	/// cos(50°) is about 0.643. Allies whose horizontal bearing from the target is within 50
	/// degrees of ours count as crowding our slot.
	/// </summary>
	static float kMinAllowedDot = Mathf.Cos(Mathf.Deg2Rad * 50f);				// ~50 degrees

	RangedFloat			m_formationDistances		= new RangedFloat(0f,0f);
	Vector3				m_smoothedFormationSteering	= Vector3.zero;
	float				m_verticalSteering			= 0f;
	GameObject			m_trackedFormationTarget	= null;

	Vector3				m_calculatedAllyAvoidance	= Vector3.zero;
	Vector3				m_smoothedAllyAvoidance		= Vector3.zero;
	bool				m_isInFormation				= false;

	// optimization: member so we can avoid GC allocations
	List<BrainComponentAI>.Enumerator	m_brainIterator;
	
	protected override void InitSteeringInfluenceDerived() {
	}

	public override void ThinkSteeringInfluence( float secondsSinceLastThought ) {
		// A zero max range means ClearFormationRange was called or no range was set. No formation
		// is joined and the stale avoidance is kept.
		if ( m_formationDistances.m_max < 0.01f ) {
			return;
		}

		GameObject	myTarget	= m_owningBrain.GetMentalTarget();

		// if the brain's target has changed since we last thought, breakup our older formation target & join the new one
		if ( myTarget != m_trackedFormationTarget ) {
			NPCManager		NPCManagerInstance	= GlobalManagers.GetInstance().m_NPCManager;

			// if we have an old formation, break it up
			if ( null != m_trackedFormationTarget ) {
				NPCManagerInstance.StopTrackingFormation( m_owningBrain, m_trackedFormationTarget );
			}

			// if we have a new formation, join it
			m_trackedFormationTarget	= myTarget;
			if ( null != m_trackedFormationTarget ) {
				NPCManagerInstance.StartTrackingFormation( m_owningBrain, m_trackedFormationTarget );
			}
		}

		// calculate the ally avoidance target
		CalculateAllyAvoidance();
	}
	
	void CalculateAllyAvoidance() {
		m_calculatedAllyAvoidance	= Vector3.zero;

		if ( false == m_owningBrain.CanSeeCurrentTarget() ) {
			return;
		}

		BodyComponentNPC		eligibleFillDrainNPC	= null;
		BodyComponentNPC		ourBody					= m_owningBrain.m_body;

		bool	isPlayerTracking			= ( m_trackedFormationTarget == WorldManager.s_PlayerObject );
		bool	isOurAllyThePlayer			= ( m_owningBrain.GetAllyBody() == WorldManager.s_PlayerBody );
		bool	shouldAvoidFillDrainTarget	= isPlayerTracking && isOurAllyThePlayer;

		// if we're the player's fill drain, and we're following the player, ignore other other fill drains avoiding us
		if ( shouldAvoidFillDrainTarget ) {
			eligibleFillDrainNPC	= ( WorldManager.s_PlayerBrain.GetFillDrainTarget() as BodyComponentNPC );
			// The player's fill drain target following the player skips ally avoidance entirely.
			// Other members instead give it the wider 2.5 margin further down.
			if ( eligibleFillDrainNPC == ourBody ) {
				return;
			}
		}

		// if we don't have the power of teleport, pay attention to our fellow formation mates
		if ( false == isPlayerTracking ) {
			// Teleport-capable NPCs skip ally avoidance unless they are tracking the player.
			bool hasTeleportPower = ( null != m_owningBrain.m_body.GetSpecialAttribute<SpecialAttributeTeleportOther>() );
			if ( hasTeleportPower ) {
				return;
			}
		}

		List< BrainComponentAI > formationParticipants;
		GlobalManagers.GetInstance().m_NPCManager.GetFormationParticipants( out formationParticipants, m_trackedFormationTarget );
		if ( null == formationParticipants ) {
			return;
		}

		Vector3 	targetPosition			= m_trackedFormationTarget.transform.position;
		Vector3		ourPosition				= m_owningBrain.transform.position;
		Vector3		directionFromTarget		= ourPosition - targetPosition;
		float		ourDistance				= directionFromTarget.magnitude;
		float		formationMinDistance	= m_formationDistances.m_max;
		bool		weAreInsideFormation	= ( ourDistance < formationMinDistance );

		// A member enumerator avoids boxing and allocating a new one on every think.
		m_brainIterator = formationParticipants.GetEnumerator();

		// Flattened only after ourDistance is taken, so the inside-formation test uses full 3D
		// distance. The cone test uses horizontal bearings only.
		directionFromTarget.y = 0f;
		directionFromTarget.Normalize();

		BodyComponentNPC	theirBody;
		BrainComponentAI	theirBrain;
		Vector3				theirPosition, theirDirection, theirCross, directedTurn, localAvoidance;
		float				dotProduct;

		// origin of the cone related to the allowed dot
		float maxAllowedDot			= 1f;
		float minAllowedDot			= kMinAllowedDot;
		// About 1 - 0.643 = 0.357. The cone spans dots from cos(50°) up to 1.
		float allowedConeAngle		= ( maxAllowedDot - minAllowedDot );		// since this is the difference of two cosines, should still be from 0-1

		while ( m_brainIterator.MoveNext() ) {
			theirBrain = m_brainIterator.Current;
			if ( null == theirBrain ) {
				formationParticipants.Remove( theirBrain );
				return;
			}
			if ( theirBrain == m_owningBrain ) {
				continue;
			}
			theirPosition	= theirBrain.transform.position;

			// inside the formation, push them toward the player
			if ( weAreInsideFormation ) {
				theirDirection	= theirPosition - targetPosition;
				theirDirection.y = 0f;
				theirDirection.Normalize();

				// dot product
				dotProduct		= Vector3.Dot( theirDirection, directionFromTarget );
				if ( dotProduct > minAllowedDot ) {
					theirCross		= Vector3.Cross( theirDirection, directionFromTarget );

					// turn their direction 90 degrees
					if ( theirCross.y > 0f ) {
						directedTurn = Quaternion.AngleAxis( 90f, Vector3.up ) * directionFromTarget;
					}
					else {
						directedTurn = Quaternion.AngleAxis( 90f, Vector3.down ) * directionFromTarget;
					}

					// Fraction of the cone this ally sits in. With a dot of 0.82: (0.82 - 0.643) /
					// 0.357 is about 0.5, so the sideways push is half strength. It reaches full
					// strength when the ally lines up exactly with us.
					float allowedConesUsed	= ( dotProduct - minAllowedDot ) / allowedConeAngle;

					m_calculatedAllyAvoidance	+= allowedConesUsed * directedTurn;
				}
			}


			// find the direction away from our ally
			directedTurn	= ourPosition - theirPosition;
			directedTurn.y	= 0f;
			float dist			= directedTurn.magnitude;
			theirBody			= theirBrain.m_body;
			float allowedDist	= theirBody.GetEffectiveRadius() + ourBody.GetEffectiveRadius();

			// make it less likely to avoid the fill drain, so the layered avoidance of friends don't have them drift from the control point
			if ( weAreInsideFormation ) {
				allowedDist		+= 0.5f;
			}

			// for now, should we avoid the fill drain?
			if ( theirBody == eligibleFillDrainNPC ) {
				allowedDist		+= 2.5f;
			}

			// if we're too close, steer away
			bool	tooClose		= ( dist < allowedDist );
			if ( tooClose ) {
				directedTurn.Normalize();

				// contribution to non-linear magnitude of avoidance
				localAvoidance				= kAllyAvoidanceMultiplier * ( 1f - dist/allowedDist ) * ( directedTurn + directionFromTarget );
				m_calculatedAllyAvoidance	+= localAvoidance;
			}
		}

		// Several allies can stack past unit length, so the sum is capped at 1. Smaller sums keep
		// their magnitude as a strength.
		if ( m_calculatedAllyAvoidance.sqrMagnitude > 1f ) {
			m_calculatedAllyAvoidance.Normalize();
		}
	}

	Vector3 CalculateFormationSteeringThisFrame( float fDeltaTime ) {
		// At 60 fps this is about 0.13 per frame. The clamp keeps it from reaching 0 on tiny
		// deltas and from overshooting on long frames.
		float smoothFactor	= Mathf.Clamp( 8f * fDeltaTime, 0.01f, 1f );
		m_smoothedAllyAvoidance	= Vector3.Slerp( m_smoothedAllyAvoidance, m_calculatedAllyAvoidance, smoothFactor );

		Vector3			finalAvoidance	= m_smoothedAllyAvoidance;

		m_isInFormation		= false;
		if ( m_formationDistances.m_max < 0.1f ) {
			return finalAvoidance;
		}

		if ( null == m_trackedFormationTarget ) {
			return finalAvoidance;
		}

		BodyComponentNPC	ourBody					= m_owningBrain.m_body;

		bool	isPlayerTracking		= ( m_trackedFormationTarget == WorldManager.s_PlayerObject );

		// do nothing if beign ridden by the player
		if ( isPlayerTracking && ourBody.IsBeingRiddenLikeAPonyByThePlayer() ) {
			return finalAvoidance;
		}

		// Pay attention to where they are looking only when in flight-mode
		bool	shouldConsiderCenter	= ourBody.CanFly();

		// Flyers will start at their collider center, everyone else starts at the feet
		Vector3	ourPosition		= ( shouldConsiderCenter ? ourBody.GetColliderCenter() : ourBody.GetBodyFeetPosition() );
		Vector3	targetPosition;

		// handle the fact that the target could be a brain component, or the player
		BodyComponent	trackedBody	= m_trackedFormationTarget.GetComponent<BodyComponent>();
		if ( trackedBody && shouldConsiderCenter ) {
			// if it's the player, always just look at their center to avoid all the heightmap stuff
			if ( isPlayerTracking ) {
				targetPosition	= trackedBody.GetColliderCenter();
			}
			else {
				// Above camera height we aim at the feet, otherwise at the collider center.
				bool	tooHighToLookAtFeet	= ( ourPosition.y > WorldManager.s_worldCamera.transform.position.y );
				targetPosition	= ( tooHighToLookAtFeet ? trackedBody.GetBodyFeetPosition() : trackedBody.GetColliderCenter() );
			}
		}
		else {
			// Targets without a BodyComponent, or non-flyers, use the collider's feet, or the
			// transform when there is no collider.
			targetPosition	= ( m_trackedFormationTarget.collider ? UtilityMethods.GetFeetPosition(m_trackedFormationTarget.collider.bounds) : m_trackedFormationTarget.transform.position );
		}

		// we need to consider the vertical offset of the two beings... it's often 0, but not for flyers
		Vector3	directionFromOwner	= targetPosition - ourPosition;
		Vector3	ourHorizontalTarget	= directionFromOwner;
		ourHorizontalTarget.y	= 0f;
		float	targetHeight		= ( trackedBody ? trackedBody.GetEffectiveHeight() : 0f );
		float	ourHeight			= ourBody.GetEffectiveHeight();

		// Evalutate the lifting heights and the maximum of both bodies
		// if you're flying and the target is flying, then if you're on top and you try to attack, you'd
		// suddenly snap down to it... so let's keep the two flyers at roughly the same height
		float	liftOffHeight			= Mathf.Max( targetHeight, ourHeight ) ;

		// we use the actual elevation of the player, then the lift height to evaluate whether or not to
		// turn this steering back on.
		float	verticalDistanceFromOwner	= ( targetPosition.y - ourPosition.y );

		float	ourDistance				= ourHorizontalTarget.magnitude;

		// if we aren't in the formation, then ditch out now
		bool	isInEllipsoidRange		= UtilityMethods.IsInsideEllipsoid( ourDistance, verticalDistanceFromOwner, m_formationDistances.m_max, liftOffHeight );
		if ( false == isInEllipsoidRange ) {
			return finalAvoidance;
		}

		// check to see if there's clear LOS from the brain first since it's cheaper
		RaycastHit	unused;
		// The brain's cached sight check runs first. The terrain raycast runs only if it fails.
		bool		canSeeTarget		= m_owningBrain.CanSeeCurrentTarget() || UtilityMethods.HasClearLineFromSelfToTarget( ourBody, m_trackedFormationTarget, true, out unused, false, WorldManager.s_terrainLayerMask );
		if ( false == canSeeTarget ) {
			return finalAvoidance;
		}

		m_isInFormation		= true;

		directionFromOwner.Normalize();

		bool		tooClose			= ( ourDistance < m_formationDistances.m_min );
		float		dotProduct			= Vector3.Dot( directionFromOwner, Vector3.up );
		// A mountable NPC whose rider target is above it but below lift height and airborne does
		// not back off. This lets the player land on it.
		bool		targetOnMovingStep	= isPlayerTracking && ourBody.CanBeMounted() && ( dotProduct > 0f ) && ( verticalDistanceFromOwner < liftOffHeight ) && !trackedBody.IsOnGround();

		// if it's close... just avoid it, unless we're telling the player to mount
		if ( tooClose ) {
			if ( !targetOnMovingStep ) {
				// if you're ridiculously on top of the player, never
				bool	tooCloseToTry	= ( ourDistance < ourBody.GetEffectiveRadius() );

				// Interaction NPCs should ignore avoidance if they have an interact target and we're the interact target
				bool	isInteractNPCInRange	= isPlayerTracking && !tooCloseToTry && ( m_owningBrain.GetAllyBody() == WorldManager.s_PlayerBody ) && ( ( WorldManager.s_PlayerBrain.GetFillDrainTarget() as BodyComponentNPC ) == ourBody );

				if ( !isInteractNPCInRange ) {
					ourHorizontalTarget.Normalize();
					finalAvoidance		= -ourHorizontalTarget;
				}
			}
		}
		// if not, try to follow it
		else {
			// if we are deflecting significantly from the player, and waiting to return into formation, just hold back
			if ( m_smoothedAllyAvoidance.sqrMagnitude < 0.01f ) {
				float distanceRatio		= m_formationDistances.GetRatio( ourDistance );
				// Lerp from 0 to 1 returns the ratio clamped to 0..1.
				float	lerpedDistance	= Mathf.Lerp(0f,1f,distanceRatio);
				finalAvoidance += lerpedDistance * ourHorizontalTarget;
			}
		}

		// make your way above them if you need to, but don't attempt to go for them if neither of the partners can fly
		if ( shouldConsiderCenter && !targetOnMovingStep ) {
			// This will start out positive and oscillate towards smaller numbers as we near 90 degrees, which is what we want
			m_verticalSteering	+= (1.5f*(float)dotProduct);
			finalAvoidance.y	+= m_verticalSteering;
		}

		// Normalize the values if they are out of whack since they can blend the total steering
		if ( finalAvoidance.sqrMagnitude > 1f ) {
			finalAvoidance.Normalize();
		}

		return finalAvoidance;
	}

	public override void UpdateSteeringInfluence(float deltaTime) {
		Vector3	steering = CalculateFormationSteeringThisFrame( deltaTime );

		// Slower than the ally smoothing (about 0.05 per frame at 60 fps), so the combined
		// steering eases in after avoidance has settled.
		float smoothDelta		= Mathf.Clamp( 3f * deltaTime, 0.01f, 1f );
		m_smoothedFormationSteering = Vector3.Slerp( m_smoothedFormationSteering, steering, smoothDelta );
	}

	public override void ShutdownSteeringInfluence() {
	}
	
	public override Vector3 GetSteeringValue() {
		return m_smoothedFormationSteering;
	}
	
	/// <summary>
	/// While in formation, this steering replaces path following.
	/// </summary>
	public bool ShouldIgnorePathfinding() {
		return m_isInFormation;
	}
	
	public bool IsInFormation( out GameObject trackedFormationtarget ) {
		trackedFormationtarget	= m_trackedFormationTarget;
		return m_isInFormation;
	}
	
	public override string GetSteeringInfluenceDebugInfo() {
		Vector3		currentFormationSteering	= GetSteeringValue();
		if ( currentFormationSteering.sqrMagnitude > 0.01f ) {
			// Scaled up only for visibility. Ten "+" marks fade in along the vector.
			currentFormationSteering	*= 3f;
			Vector3	ourCenter			= m_owningBrain.m_body.GetColliderCenter();
			Vector3	textVector			= ourCenter;
			int		numDots				= 10;
			for ( int i = 0; i < numDots; i++ ) {
				float	dotRatio	= (float)i / (float)numDots;
				textVector			= ourCenter + (dotRatio*currentFormationSteering);
				UtilityMethods.DrawTextInWorld( WorldManager.s_worldCamera, textVector, "+", Color.Lerp( Color.clear, Color.red, dotRatio ));
			}
			UtilityMethods.DrawTextInWorld( WorldManager.s_worldCamera, textVector, "Formation\nSteering", Color.red );
		}

		string debugString	= ( m_isInFormation ? "\tIn Formation: " : "\tOut of Formation: " );
		debugString			+= m_smoothedFormationSteering.ToString()+"\n";

		// display formation members
		List< BrainComponentAI > formationParticipants;
		GlobalManagers.GetInstance().m_NPCManager.GetFormationParticipants( out formationParticipants, m_trackedFormationTarget );
		if ( null != formationParticipants ) {
			// Minus one because the list includes this brain.
			debugString	+= "\tSharing formation with " + ( formationParticipants.Count - 1 ).ToString() + " others\n";
		}

		return debugString;
	}

	public void ClearFormationRange() {
		// Zeroing max disables both the think and the steering until a range is set again.
		m_formationDistances.m_max			= 0f;
		m_calculatedAllyAvoidance			= Vector3.zero;
		m_isInFormation						= false;

		if ( null != m_trackedFormationTarget ) {
			GlobalManagers.GetInstance().m_NPCManager.StopTrackingFormation( m_owningBrain, m_trackedFormationTarget );
			m_trackedFormationTarget	= null;
		}
	}

	public void SetFormationRange( RangedFloat intendedRange ) {
		// A new range restarts the accumulated vertical lift from zero.
		m_verticalSteering					= 0f;
		m_formationDistances.m_min			= intendedRange.m_min;
		m_formationDistances.m_max			= intendedRange.m_max;
	}
}
