/*
 * Computes a smoothed avoidance steering vector for an AI body. It combines wall pushes and
 * character tracking from swept whisker raycasts, a twist around the nearest tracked character,
 * and hazard avoidance. Walkers also get trap repulsion and edge avoidance, and a ridden flier
 * gets a push from terrain overhead. ThinkSteeringInfluence flags the next UpdateSteeringInfluence
 * to recast whiskers; between thoughts the old whisker result is faded by the distance moved.
 * InitSteeringInfluence must run first because it caches the pathfinding influence. Each update
 * slerps the output toward the newly weighted target.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SteeringInfluenceAvoidance : SteeringInfluence
{
	/// <summary>
	/// Sets the whisker length, the stale-fade distance, the distance at which a tracked avoidable
	/// is dropped, and the divisor for twist weighting.
	/// </summary>
	private const float kAvoidanceRadius = 5f;

	private const float kHazardAvoidanceRadius = 1.5f;

	/// <summary>
	/// Weights applied to the trap, edge and pony vectors in the final target sum.
	/// </summary>
	private const float kAvoidanceStrengthLifeRepulsion = 1.5f;

	private const float kAvoidanceStrengthEdgeRepulsion = 1.5f;

	private const float kAvoidanceStrengthPony = 3f;

	/// <summary>
	/// Half period of the whisker sweep: the angle is 90 degrees at t=0, 0 at 0.5 s and back to 90
	/// at 1 s.
	/// </summary>
	private const float kWhiskerCycleDuration = 0.5f;

	/// <summary>
	/// Half period of the strength oscillation, so strengthScale swings between 1.5 and 0.5 over a
	/// 5 s cycle.
	/// </summary>
	private const float kStrengthCycleDuration = 2.5f;

	[SerializeField]
	[Tooltip("You want this to be true for everyone except Old Pro")]
	private bool m_avoidObstacles = true;

	private RangedFloat m_avoidanceStrength = new RangedFloat(0.5f, 1.5f);

	private Vector3 m_smoothedAvoidanceValue;

	private Vector3 m_avoidanceValue;

	private Vector3 m_avoidanceValueFromEdges;

	private Vector3 m_avoidanceValueFromTraps;

	private Vector3 m_avoidanceValueFromPonyRiding;

	private SteeringInfluencePathfinding m_pathingInfluence;

	/// <summary>
	/// The single nearest avoidable character the whiskers have hit. It is cleared when it stops
	/// passing IsObjectAvoidable at think time, moves beyond kAvoidanceRadius, or rises above this
	/// body's head.
	/// </summary>
	private GameObject m_trackedAvoidable;

	/// <summary>
	/// Flips on each non-ridden whisker pass so that only one side's whiskers are cast per pass.
	/// </summary>
	private bool m_amortizationSemaphore;

	/// <summary>
	/// Set by ThinkSteeringInfluence and cleared at the end of UpdateSteeringInfluence; it gates
	/// whisker recasting.
	/// </summary>
	private bool m_lastFrameWasThoughtful;

	private float m_whiskerCycleTimer;

	private Vector3 m_whiskerAvoidance = Vector3.zero;

	/// <summary>
	/// Position where the whiskers were last cast, used to fade the stale result.
	/// </summary>
	private Vector3 m_whiskerAvoidancePosition = Vector3.zero;

	private bool m_isEdgeDetected;

	private bool m_isAvoidingTraps;

	protected override void InitSteeringInfluenceDerived()
	{
		m_pathingInfluence = m_owningBrain.GetPathingInfluence();
		m_smoothedAvoidanceValue = Vector3.zero;
		m_avoidanceValue = Vector3.zero;
		m_avoidanceValueFromTraps = Vector3.zero;
		m_avoidanceValueFromEdges = Vector3.zero;
		m_isEdgeDetected = false;
		m_isAvoidingTraps = false;
		m_avoidanceValueFromPonyRiding = Vector3.zero;
		m_whiskerAvoidancePosition = m_owningBrain.transform.position;
	}

	/// <summary>
	/// A character is avoided only if obstacle avoidance is on and it is non-null and not the
	/// formation target. It must not be above our head top, must have a BodyComponent that was a
	/// suitable target last frame and is not ghosted, and must not share our ally body.
	/// </summary>
	private bool IsObjectAvoidable(GameObject go, GameObject trackedFormationtarget)
	{
		if (!m_avoidObstacles)
		{
			return false;
		}
		if (null == go)
		{
			return false;
		}
		if (go == trackedFormationtarget)
		{
			return false;
		}
		if (go.transform.position.y > m_owningBrain.m_body.GetBodyHeadTopPosition().y)
		{
			return false;
		}
		BodyComponent component = go.GetComponent<BodyComponent>();
		if (null == component)
		{
			return false;
		}
		if (!component.WasSuitableTargetLastFrame())
		{
			return false;
		}
		if (component.IsGhosted())
		{
			return false;
		}
		if (!component.IsPlayer())
		{
			// A body with SpecialAttributeTeleportOther ignores every non-player body.
			if (null != m_owningBrain.m_body.GetSpecialAttribute<SpecialAttributeTeleportOther>())
			{
				return false;
			}
		}
		BodyComponent allyBody = m_owningBrain.GetAllyBody();
		// Two brains that report the same ally body do not avoid each other.
		if (allyBody)
		{
			BrainComponentAI brain = go.GetComponent<BrainComponentAI>();
			if (null != brain && allyBody == brain.GetAllyBody())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Casts a ray from selfPosition out to whisker times kAvoidanceRadius. A CharacterController
	/// hit only updates the tracked avoidable and leaves the vector unchanged. Any other hit, when
	/// pushing off walls, adds the hit normal weighted by closeness; a hit at distance 2 gives
	/// weight 1 - 2/5 = 0.6.
	/// </summary>
	private void CalculateWhisker(Vector3 selfPosition, Vector3 whisker, bool bPushOffWalls, GameObject trackedFormationtarget, ref Vector3 avoidanceValueToModify)
	{
		Vector3 end = selfPosition + whisker * kAvoidanceRadius;
		RaycastHit hit;
		bool isBlocked = !UtilityMethods.HasClearLineFromSelf(m_owningBrain.m_body, end, out hit, false, m_trackedAvoidable, WorldManager.s_AIVisionLayerMask);
		Debug.DrawLine(selfPosition, end, (isBlocked && bPushOffWalls) ? Color.blue : Color.grey);
		if (isBlocked)
		{
			// The as-cast yields null for non-character colliders, which sends walls and terrain
			// to the push branch.
			CharacterController hitController = hit.collider as CharacterController;
			if (null != hitController)
			{
				GameObject hitObject = hitController.gameObject;
				if (IsObjectAvoidable(hitObject, trackedFormationtarget))
				{
					if (null == m_trackedAvoidable)
					{
						m_trackedAvoidable = hitObject;
					}
					else if (m_trackedAvoidable != hitObject)
					{
						// Squared distances compare nearness without a square root; the nearer
						// character replaces the tracked one.
						float trackedSqrDistance = (m_trackedAvoidable.transform.position - selfPosition).sqrMagnitude;
						float hitSqrDistance = (hitController.transform.position - selfPosition).sqrMagnitude;
						if (hitSqrDistance < trackedSqrDistance)
						{
							m_trackedAvoidable = hitObject;
						}
					}
				}
			}
			else if (bPushOffWalls)
			{
				float weight = 1f - hit.distance / kAvoidanceRadius;
				avoidanceValueToModify += weight * hit.normal;
			}
		}
	}

	/// <summary>
	/// Rechecks the tracked avoidable against the current formation target and marks the next
	/// update to recast whiskers.
	/// </summary>
	public override void ThinkSteeringInfluence(float secondsSinceLastThought)
	{
		if (null != m_trackedAvoidable)
		{
			GameObject trackedFormationtarget;
			m_owningBrain.IsInFormation(out trackedFormationtarget);
			if (!IsObjectAvoidable(m_trackedAvoidable, trackedFormationtarget))
			{
				m_trackedAvoidable = null;
			}
		}
		m_lastFrameWasThoughtful = true;
	}

	private void CalculateWhiskerAvoidances(Vector3 selfPosition, Vector3 pathSteering, Vector3 intendedDirection, float fDeltaTime, bool bCanFly, bool isbeingRiddenLikeAPony)
	{
		m_whiskerAvoidance = Vector3.zero;
		bool isStuck = m_pathingInfluence.IsPathfindingStuck();
		bool pushOffWalls = m_pathingInfluence.WantsPushingOffWalls();
		// Returning here leaves m_whiskerAvoidance at zero for this pass.
		if (!DemoSceneControl.s_npcsAvoidObstacles && !isStuck && !pushOffWalls)
		{
			return;
		}
		m_whiskerCycleTimer += fDeltaTime;
		// At t=0.25 s, cos(pi/2)=0, so the fraction is 0.5 and the angle is 45 degrees.
		float angleFraction = 0.5f * (1f + Mathf.Cos((float)Math.PI * m_whiskerCycleTimer / kWhiskerCycleDuration));
		float angle = (float)Math.PI / 2f * angleFraction;
		Vector3 whisker = pathSteering;
		GameObject trackedFormationtarget;
		m_owningBrain.IsInFormation(out trackedFormationtarget);
		if (isbeingRiddenLikeAPony)
		{
			// Because pushOffWalls is forced true, a ridden body casts both rear and both front
			// whiskers on every pass, all pushing off walls.
			pushOffWalls = true;
			if (bCanFly)
			{
				Vector3 colliderCenter = WorldManager.s_PlayerBody.GetColliderCenter();
				RaycastHit hitInfo;
				// Rays start at the player body's collider center and point up, up plus forward,
				// and up minus forward, each up to 5 units; the first terrain hit's normal becomes
				// the pony avoidance.
				if (Physics.Raycast(colliderCenter, m_owningBrain.transform.up, out hitInfo, 5f, WorldManager.s_terrainLayerMask) || Physics.Raycast(colliderCenter, m_owningBrain.transform.up + intendedDirection, out hitInfo, 5f, WorldManager.s_terrainLayerMask) || Physics.Raycast(colliderCenter, m_owningBrain.transform.up - intendedDirection, out hitInfo, 5f, WorldManager.s_terrainLayerMask))
				{
					m_avoidanceValueFromPonyRiding = hitInfo.normal;
				}
			}
			if (isStuck || pushOffWalls)
			{
				whisker = Vector3.RotateTowards(-intendedDirection, m_owningBrain.transform.right, angle, 0f);
				CalculateWhisker(selfPosition, whisker, true, trackedFormationtarget, ref m_whiskerAvoidance);
				whisker = Vector3.RotateTowards(-intendedDirection, -m_owningBrain.transform.right, angle, 0f);
				CalculateWhisker(selfPosition, whisker, true, trackedFormationtarget, ref m_whiskerAvoidance);
			}
			whisker = Vector3.RotateTowards(intendedDirection, m_owningBrain.transform.right, angle, 0f);
			CalculateWhisker(selfPosition, whisker, pushOffWalls, trackedFormationtarget, ref m_whiskerAvoidance);
			whisker = Vector3.RotateTowards(intendedDirection, -m_owningBrain.transform.right, angle, 0f);
			CalculateWhisker(selfPosition, whisker, pushOffWalls, trackedFormationtarget, ref m_whiskerAvoidance);
		}
		else
		{
			// The true pass casts the rear whisker toward the left and the front whisker toward
			// the right; the false pass mirrors this.
			if (m_amortizationSemaphore)
			{
				if (isStuck || pushOffWalls)
				{
					whisker = Vector3.RotateTowards(-intendedDirection, -m_owningBrain.transform.right, angle, 0f);
					CalculateWhisker(selfPosition, whisker, true, trackedFormationtarget, ref m_whiskerAvoidance);
				}
				whisker = Vector3.RotateTowards(intendedDirection, m_owningBrain.transform.right, angle, 0f);
				CalculateWhisker(selfPosition, whisker, pushOffWalls, trackedFormationtarget, ref m_whiskerAvoidance);
			}
			else
			{
				if (isStuck || pushOffWalls)
				{
					whisker = Vector3.RotateTowards(-intendedDirection, m_owningBrain.transform.right, angle, 0f);
					CalculateWhisker(selfPosition, whisker, true, trackedFormationtarget, ref m_whiskerAvoidance);
				}
				whisker = Vector3.RotateTowards(intendedDirection, -m_owningBrain.transform.right, angle, 0f);
				CalculateWhisker(selfPosition, whisker, pushOffWalls, trackedFormationtarget, ref m_whiskerAvoidance);
			}
			m_amortizationSemaphore = !m_amortizationSemaphore;
		}
		// Fliers also sweep upward on every pass, and downward when stuck or pushing off walls.
		if (bCanFly)
		{
			whisker = Vector3.RotateTowards(intendedDirection, m_owningBrain.transform.up, angle, 0f);
			CalculateWhisker(selfPosition, whisker, true, trackedFormationtarget, ref m_whiskerAvoidance);
			if (isStuck || pushOffWalls)
			{
				whisker = Vector3.RotateTowards(intendedDirection, -m_owningBrain.transform.up, angle, 0f);
				CalculateWhisker(selfPosition, whisker, true, trackedFormationtarget, ref m_whiskerAvoidance);
			}
		}
	}

	public override void UpdateSteeringInfluence(float fDeltaTime)
	{
		// Per-frame parts are reset here, but m_whiskerAvoidance carries over for the stale-fade
		// path.
		m_avoidanceValue = Vector3.zero;
		m_avoidanceValueFromTraps = Vector3.zero;
		m_isAvoidingTraps = false;
		m_avoidanceValueFromEdges = Vector3.zero;
		m_isEdgeDetected = false;
		m_avoidanceValueFromPonyRiding = Vector3.zero;
		Vector3 selfPosition = m_owningBrain.transform.position;
		BodyComponentNPC body = m_owningBrain.m_body;
		bool canFly = body.CanFly();
		Vector3 currentVelocity = body.GetCurrentVelocity();
		Vector3 predictedPosition = selfPosition + currentVelocity * fDeltaTime;
		float travelDistance = (predictedPosition - selfPosition).magnitude;
		Vector3 pathSteering = m_pathingInfluence.GetSteeringValue();
		// Walkers always use transform.forward; fliers use path steering unless its squared length
		// is at most 0.001.
		Vector3 intendedDirection = (canFly && !(pathSteering.sqrMagnitude <= 0.001f)) ? pathSteering : m_owningBrain.transform.forward;
		bool isRidden = body.IsBeingRiddenLikeAPonyByThePlayer();
		if (m_lastFrameWasThoughtful || isRidden)
		{
			CalculateWhiskerAvoidances(selfPosition, pathSteering, intendedDirection, fDeltaTime, canFly, isRidden);
			m_whiskerAvoidancePosition = selfPosition;
			m_avoidanceValue = m_whiskerAvoidance;
		}
		else
		{
			// Having moved 1 unit since the last cast gives a weight of 1 - 1/5 = 0.8 on the old
			// whisker vector.
			float staleWeight = 1f - (m_whiskerAvoidancePosition - selfPosition).magnitude / kAvoidanceRadius;
			m_avoidanceValue = staleWeight * m_whiskerAvoidance;
		}
		if (null != m_trackedAvoidable)
		{
			Vector3 avoidableToSelf = predictedPosition - m_trackedAvoidable.transform.position;
			if (!canFly)
			{
				// Walkers ignore height, so the distance and twist are measured horizontally.
				avoidableToSelf.y = 0f;
			}
			float distFromAvoidable = avoidableToSelf.magnitude;
			if (distFromAvoidable > kAvoidanceRadius)
			{
				m_trackedAvoidable = null;
			}
			else if (m_trackedAvoidable.transform.position.y > body.GetBodyHeadTopPosition().y)
			{
				m_trackedAvoidable = null;
			}
			else
			{
				Debug.DrawLine(predictedPosition, m_trackedAvoidable.transform.position, Color.blue);
				m_avoidanceValue += CalculateTwistAvoidance(intendedDirection, avoidableToSelf, distFromAvoidable);
			}
		}
		GlobalManagers instance = GlobalManagers.GetInstance();
		// The edge probe reaches 1.8 units plus the distance predicted for this frame.
		float edgeProbeLength = 1.8f + travelDistance;
		int numWhiskers = 4;
		Vector3 up = m_owningBrain.transform.up;
		bool hasAppleTarget = null != m_owningBrain.GetAppleTarget();
		if (canFly)
		{
			if (!hasAppleTarget)
			{
				bool wantsShockAvoidance = null == body.GetSpecialAttribute<SpecialAttributeFieldDisruptor>();
				bool wantsFireAvoidance = null == body.GetSpecialAttribute<SpecialAttributeFireProof>();
				m_avoidanceValue += UtilityMethods.CalculateHazardAvoidance(selfPosition + up, intendedDirection, numWhiskers, kHazardAvoidanceRadius + body.GetEffectiveRadius(), canFly, wantsShockAvoidance, wantsFireAvoidance);
			}
		}
		else
		{
			// Trap repulsion uses a 3.5 radius; any noticeable repulsion also makes the body check
			// for traps.
			m_avoidanceValueFromTraps = instance.m_LifePoolManager.CalculateRepulsionFromTraps(selfPosition, 3.5f);
			m_isAvoidingTraps = m_avoidanceValueFromTraps.sqrMagnitude > 0.0001f;
			if (m_isAvoidingTraps)
			{
				body.InduceTrapCheck();
			}
			m_avoidanceValueFromEdges = UtilityMethods.CalculateEdgeAvoidance(selfPosition + up, up, intendedDirection, numWhiskers, edgeProbeLength, WorldManager.s_terrainLayerMask);
			m_isEdgeDetected = m_avoidanceValueFromEdges.sqrMagnitude > 0.0001f;
			if (!m_isEdgeDetected && !hasAppleTarget)
			{
				bool wantsShockAvoidance = null == body.GetSpecialAttribute<SpecialAttributeFieldDisruptor>();
				bool wantsFireAvoidance = null == body.GetSpecialAttribute<SpecialAttributeFireProof>();
				// With no edge ahead and no apple target, hazard avoidance is stored in the edge
				// slot, so IsAvoidingEdge also reports hazards.
				m_avoidanceValueFromEdges = UtilityMethods.CalculateHazardAvoidance(selfPosition + up, intendedDirection, numWhiskers, kHazardAvoidanceRadius + body.GetEffectiveRadius(), canFly, wantsShockAvoidance, wantsFireAvoidance);
				m_isEdgeDetected = m_avoidanceValueFromEdges.sqrMagnitude > 0.0001f;
			}
			if (m_isEdgeDetected)
			{
				// Makes the obstacle vector agree with the edge vector before they are summed.
				UtilityMethods.EnsureSteeringVectorDirectionAgreement(ref m_avoidanceValue, m_avoidanceValueFromEdges);
			}
		}
		// Only the obstacle vector is clamped to length 1; trap, edge and pony vectors are
		// weighted unclamped.
		if (m_avoidanceValue.sqrMagnitude > 1f)
		{
			m_avoidanceValue.Normalize();
		}
		float strengthScale = 1f + 0.5f * Mathf.Cos((float)Math.PI * Time.timeSinceLevelLoad / kStrengthCycleDuration);
		Vector3 targetAvoidance = kAvoidanceStrengthLifeRepulsion * m_avoidanceValueFromTraps + m_avoidanceStrength.GetScaledValue(strengthScale) * m_avoidanceValue + kAvoidanceStrengthEdgeRepulsion * m_avoidanceValueFromEdges + kAvoidanceStrengthPony * m_avoidanceValueFromPonyRiding;
		// At 60 fps, 3 times 0.0167 gives a blend of about 0.05 per frame; the 0.01 floor keeps
		// smoothing moving at very small steps.
		float blendFactor = Mathf.Clamp(3f * fDeltaTime, 0.01f, 1f);
		m_smoothedAvoidanceValue = Vector3.Slerp(m_smoothedAvoidanceValue, targetAvoidance, blendFactor);
		// Later updates reuse the faded whisker result until ThinkSteeringInfluence runs again.
		m_lastFrameWasThoughtful = false;
	}

	/// <summary>
	/// Blends a quarter-turn direction around the avoidable with a direct push away. The nearer the
	/// avoidable, the more the result points straight away; at distance 5 it is entirely sideways.
	/// </summary>
	private Vector3 CalculateTwistAvoidance(Vector3 pathingDirection, Vector3 avoidableToSelf, float distFromAvoidable)
	{
		avoidableToSelf.Normalize();
		Vector3 sideways = -avoidableToSelf;
		Vector3 lhs = Vector3.Cross(sideways, pathingDirection);
		// The sign of the cross product's y picks the turn direction, depending on which side of
		// the path the avoidable lies.
		Quaternion quarterTurn = ((!(lhs.y < 0f)) ? Quaternion.AngleAxis(90f, m_owningBrain.transform.up) : Quaternion.AngleAxis(-90f, m_owningBrain.transform.up));
		sideways = quarterTurn * sideways;
		// At a distance of 2, sidewaysWeight is 0.4, giving 0.4 sideways plus 0.6 away.
		float sidewaysWeight = distFromAvoidable / kAvoidanceRadius;
		float awayWeight = 1f - sidewaysWeight;
		return sidewaysWeight * sideways + awayWeight * avoidableToSelf;
	}

	public override void ShutdownSteeringInfluence()
	{
	}

	/// <summary>
	/// Reflects the last update; walkers set it from edge or hazard vectors, and fliers always
	/// leave it false.
	/// </summary>
	public bool IsAvoidingEdge()
	{
		return m_isEdgeDetected;
	}

	public override Vector3 GetSteeringValue()
	{
		return m_smoothedAvoidanceValue;
	}

	public override string GetSteeringInfluenceDebugInfo()
	{
		Vector3 steeringValue = GetSteeringValue();
		// Draws 10 "+" markers fading from clear to yellow along three times the steering vector,
		// with the label placed at the last marker (t=0.9).
		if (steeringValue.sqrMagnitude > 0.01f)
		{
			steeringValue *= 3f;
			Vector3 colliderCenter = m_owningBrain.m_body.GetColliderCenter();
			Vector3 position = colliderCenter;
			int markerCount = 10;
			for (int i = 0; i < markerCount; i++)
			{
				float t = (float)i / markerCount;
				position = colliderCenter + t * steeringValue;
				UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, position, "+", Color.Lerp(Color.clear, Color.yellow, t));
			}
			UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, position, "Avoidance\nSteering", Color.yellow);
		}
		string text = string.Empty;
		text = text + "\tSmoothedAvoidance: " + m_smoothedAvoidanceValue.ToString() + "\n";
		text = text + "\tTrapAvoidance: " + m_avoidanceValueFromTraps.ToString() + "\n";
		text = text + "\tObstacleAvoidance: " + m_avoidanceValue.ToString();
		if (null != m_trackedAvoidable)
		{
			text = text + " (" + m_trackedAvoidable.name + ")";
		}
		text += "\n";
		text = text + "\tEdgeAvoidance: " + m_avoidanceValueFromEdges.ToString() + "\n";
		text = text + "\tPonyRidingAvoidance: " + m_avoidanceValueFromPonyRiding.ToString() + "\n";
		return text;
	}

	/// <summary>
	/// True only when the last update's trap repulsion had a squared length above 0.0001; fliers
	/// always leave it false.
	/// </summary>
	public bool IsAvoidingTraps()
	{
		return m_isAvoidingTraps;
	}
}
