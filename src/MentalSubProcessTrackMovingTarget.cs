/*
 * Computes where an AI body following another body should move, and whether it can reach that
 * target. ThinkSubProcess refreshes the navigation and flight flags. Once OnPathingFail has
 * flagged the target as possibly off the navmesh, ThinkSubProcess also searches for reachable
 * ground near the target, probing one unit further out after each failed think. TickSubProcess
 * then picks the destination each frame from those cached flags. With no target set, the
 * destination is the owner's own position. Lock-on permission is recomputed on every think.
 */
using UnityEngine;

[System.Serializable]
public class MentalSubProcessTrackMovingTarget : MentalSubProcess
{
	private BodyComponent m_targetBody;
	
	private Vector3 m_recommendedDestination;
	private bool m_canFly;
	private bool m_canNavigate;
	/// <summary>
	/// Set by OnPathingFail and cleared only in ThinkSubProcess once a ground path to the target's
	/// feet is found. While it is set, a walking body keeps its last recommended destination and
	/// the ground search runs.
	/// </summary>
	private bool m_targetIsPossiblyOffNavmesh;
	private bool m_targetLockOnIsAllowed;
	private readonly bool m_allowStrafing;
	private bool m_ableToNavigateToTarget;
	
	/// <summary>
	/// Distance in world units from the target at which the ground search probes. It starts at 1,
	/// grows by 1 per failed probe, and wraps back to 1 once it exceeds the distance to the target.
	/// </summary>
	private float m_groundCheckAccumulator = 1.0f;
	
	public MentalSubProcessTrackMovingTarget( bool allowStrafing )
	{
		m_allowStrafing = allowStrafing;
	}
	
	public override void StartSubProcess()
	{
		// Until the first tick with a target, the recommended destination is the owner's own
		// position, so moving to it means standing still.
		m_recommendedDestination = m_owningBrainAI.transform.position;
		m_canFly = m_owningBrainAI.m_body.CanFly();
		m_groundCheckAccumulator = 1.0f;
		m_ableToNavigateToTarget = false;
	}
	
	public override void TickSubProcess( float fDeltaSeconds )
	{
		// m_canNavigate is only written in ThinkSubProcess, so it stays false until the first
		// think and the body holds position until then.
		if( null == m_targetBody || !m_canNavigate )
		{
			m_recommendedDestination = m_owningBrainAI.transform.position;
			m_ableToNavigateToTarget = false;
		}
		else if( m_canFly )
		{
			m_recommendedDestination = m_targetBody.GetColliderCenter();
			m_ableToNavigateToTarget = true;
		}
		else if( m_targetIsPossiblyOffNavmesh )
		{
			// The destination is left as whatever the ground search last chose, or else the
			// previous feet position.
			m_ableToNavigateToTarget = false;
		}
		else
		{
			m_ableToNavigateToTarget = true;
			m_recommendedDestination = m_targetBody.GetBodyFeetPosition();
		}
	}
	
	public bool AbleToNavigateToTarget()
	{
		return m_ableToNavigateToTarget;
	}
	
	private void CalculateWhetherTargetLockOnIsAllowed( float timeSinceLastThought )
	{
		if( m_allowStrafing )
		{
			m_targetLockOnIsAllowed = true;
			return;
		}
		
		// Without strafing, lock-on is allowed only once the owner is satisfied with its current
		// position.
		m_targetLockOnIsAllowed = m_owningBrainAI.IsSatisfiedWithCurrentPosition();
	}
	
	public override void ThinkSubProcess( float timeSinceLastThought )
	{
		CalculateWhetherTargetLockOnIsAllowed( timeSinceLastThought );
		
		m_canNavigate = m_owningBrainAI.m_body.CanNavigate();
		if( !m_canNavigate )
			return;
		
		m_canFly = m_owningBrainAI.m_body.CanFly();
		
		if( m_canFly )
			return;
		
		if( !m_targetIsPossiblyOffNavmesh )
			return;
		
		if( null == m_targetBody )
			return;
		
		// Once the target's feet are reachable by ground again, the off-navmesh flag clears and
		// the next tick heads for the feet.
		if( UtilityMethods.CanPathAlongGround( m_owningBrainAI, m_targetBody.GetBodyFeetPosition()) )
		{
			m_targetIsPossiblyOffNavmesh = false;
			return;
		}
		
		Vector3 selfPosition = m_owningBrainAI.transform.position;
		Vector3 targetPosition = m_targetBody.GetColliderCenter();
		Vector3 direction = targetPosition - selfPosition;
		float distanceToTarget = direction.magnitude;
		
		// Wrap example: with the target 3.5 units away, probes run at 1, 2 and 3; then 4 exceeds
		// 3.5, so the next probe returns to 1.
		if( m_groundCheckAccumulator > distanceToTarget )
		{
			m_groundCheckAccumulator = 1;
		}

		// The first candidate lies on the line from the target back toward the owner, at the
		// accumulator's distance from the target's collider centre. It must find ground
		// underneath, which may move the point since it is passed by ref, and be reachable by
		// ground path.
		Vector3 vCheckForGroundPoint = targetPosition - m_groundCheckAccumulator * direction.normalized;
		if( false == UtilityMethods.CheckForGroundUnderneath( ref vCheckForGroundPoint, 12, 1)
		    || false == UtilityMethods.CanPathAlongGround( m_owningBrainAI, vCheckForGroundPoint ) )
		{
			// The fallback candidate lies the same distance in front of the target, along the
			// target's forward direction.
			vCheckForGroundPoint = targetPosition + m_groundCheckAccumulator * m_targetBody.transform.forward;
			if( false == UtilityMethods.CheckForGroundUnderneath( ref vCheckForGroundPoint, 12, 1)
			    || false == UtilityMethods.CanPathAlongGround( m_owningBrainAI, vCheckForGroundPoint ) )
			{
				// Both candidates failed, so the next think probes one unit further out and the
				// recommended destination stays unchanged.
				m_groundCheckAccumulator++;
				
				return;
			}
		}
		
		m_recommendedDestination = vCheckForGroundPoint;
	}
	
	public override void StopSubProcess()
	{
	}
	
	public void SetTargetBody( BodyComponent targetBody )
	{
		m_targetBody = targetBody;
	}
	
	public void OnPathingSuccess( Vector3 goodDestination )
	{
	}
	
	public void OnPathingFail()
	{
		// The flag is cleared only by ThinkSubProcess finding a ground path, not by
		// OnPathingSuccess.
		m_targetIsPossiblyOffNavmesh = true;
	}
	
	public Vector3 GetRecommendedDestination()
	{
		return m_recommendedDestination;
	}
	
	public MovementSpeed GetRecommendedMovementSpeed()
	{
		// Walking is used while searching for ground near an unreachable target; flying bodies
		// always run.
		return ( m_targetIsPossiblyOffNavmesh && !m_canFly ? MovementSpeed.Walk : MovementSpeed.Run );
	}
	
	public bool AllowTargetLockOn( Vector3 focusPoint )
	{
		return m_targetLockOnIsAllowed;
	}
}
