/*
 * Stops an NPC and turns it toward a requested body for at least the request's minimum duration,
 * then turns it back to the rotation it had before. OnEnterStateDerived stores the body, the timer
 * and the prior movement rotation. Each think steps the Towards, AwayFrom, Finished timeline and
 * may request waypoint, combat or follow states, and each tick can cut the look short. On exit,
 * the saved rotation is handed back as the ambient focus.
 */
using System;
using UnityEngine;

[Serializable]
internal class MentalStateLookAt : MentalState
{
	public override void InitializeMentalStateDerived()
	{
	}

	protected override void OnEnterStateDerived(FSMStateRequest stateRequest, IFSMStateInterface previousState)
	{
		MentalStateLookAt.Request request = stateRequest as MentalStateLookAt.Request;
		this.m_bodyToLookAt = request.m_bodyToLookAt;
		this.m_lookTimer = request.m_minLookDuration;
		this.m_lookRotation = Quaternion.LookRotation(this.GetAppropriateLookPosition(this.m_bodyToLookAt) - this.m_owningBrainAI.transform.position, this.m_owningBrainAI.transform.up);
		this.m_originalLookRotation = this.m_owningBrainAI.GetRotationFromMovementIntention();
		this.m_lookStates = MentalStateLookAt.LookStates.Towards;
	}

	/// <summary>
	/// The apple target is checked before the BehaviorComCreature check, so a waypoint request can
	/// happen even without those capabilities. Follow is requested only for a live ally when this
	/// brain is an ally follower.
	/// </summary>
	private void CheckForTargets()
	{
		AllyWaypoint appleTarget = this.m_owningBrainAI.GetAppleTarget();
		if (null != appleTarget)
		{
			MentalStateWaypoints.Request stateRequest = new MentalStateWaypoints.Request(appleTarget);
			this.m_owningBrainAI.m_aiBrainFSM.RequestStateChange(stateRequest);
			return;
		}
		BehaviorComCreature behaviorComCreature = this.m_owningBrainAI.m_body.GetBehaviorCapabilities(true) as BehaviorComCreature;
		if (null == behaviorComCreature)
		{
			return;
		}
		BodyComponent enemyBody = this.m_owningBrainAI.GetEnemyBody();
		if (null != enemyBody)
		{
			MentalStateCombat.Request stateRequest = new MentalStateCombat.Request(enemyBody);
			this.m_owningBrainAI.m_aiBrainFSM.RequestStateChange(stateRequest);
			return;
		}
		BodyComponent allyBody = this.m_owningBrainAI.GetAllyBody();
		if (null != allyBody && allyBody.WasAliveAndWellLastFrame() && this.m_owningBrainAI.IsAnAllyFollower())
		{
			MentalStateFollow.Request stateRequest = new MentalStateFollow.Request();
			this.m_owningBrainAI.m_aiBrainFSM.RequestStateChange(stateRequest);
		}
	}

	/// <summary>
	/// Only horizontal headings are compared. A dot product above 0.9 means the headings are within
	/// about 25.8 degrees. In AwayFrom, m_lookRotation holds the original rotation, so this detects
	/// that the body has turned back.
	/// </summary>
	private bool IsLookingAtFocus()
	{
		Vector3 focusForward = this.m_lookRotation * Vector3.forward;
		focusForward.y = 0f;
		focusForward.Normalize();
		Vector3 selfForward = this.m_owningBrainAI.transform.forward;
		selfForward.y = 0f;
		selfForward.Normalize();
		return Vector3.Dot(focusForward, selfForward) > 0.9f;
	}

	protected override void ThinkMentalStateDerived(float secondsSinceLastThought)
	{
		if (null == this.m_bodyToLookAt)
		{
			return;
		}
		this.CheckForTargets();
		switch (this.m_lookStates)
		{
		// The minimum duration counts down while the aim is refreshed on a live target; a dead
		// target leaves the last aim. For example, a 2-second duration with 0.5-second thinks
		// switches on the fourth think, at a timer of 0, to AwayFrom with a 1.5-second cap.
		case MentalStateLookAt.LookStates.Towards:
			this.m_lookTimer -= secondsSinceLastThought;
			if (this.m_lookTimer > 0f)
			{
				if (this.m_bodyToLookAt.WasAliveAndWellLastFrame())
				{
					this.m_lookRotation = Quaternion.LookRotation(this.GetAppropriateLookPosition(this.m_bodyToLookAt) - this.m_owningBrainAI.transform.position, this.m_owningBrainAI.transform.up);
				}
			}
			else
			{
				this.m_lookStates = MentalStateLookAt.LookStates.AwayFrom;
				this.m_lookRotation = this.m_originalLookRotation;
				this.m_lookTimer = 1.5f;
			}
			break;
		// AwayFrom ends when its 1.5 seconds run out or the heading is back within the
		// IsLookingAtFocus tolerance.
		case MentalStateLookAt.LookStates.AwayFrom:
			this.m_lookTimer -= secondsSinceLastThought;
			if (this.m_lookTimer < 0f || this.IsLookingAtFocus())
			{
				this.m_lookStates = MentalStateLookAt.LookStates.Finished;
			}
			break;
		}
		if (null != this.m_bodyToLookAt && this.m_bodyToLookAt.WasAliveAndWellLastFrame() && this.m_owningBrainAI.CanSeeCurrentTarget())
		{
			this.m_owningBrainAI.m_body.m_bodySockets.ForceBodyLook(this.m_bodyToLookAt);
		}
		else
		{
			this.m_owningBrainAI.m_body.m_bodySockets.ForceBodyLook(null);
		}
	}

	/// <summary>
	/// For a body parented under this NPC's transform, a player aims 100 units straight ahead and
	/// any other body aims at the player's head; an unparented body aims at its own head.
	/// </summary>
	private Vector3 GetAppropriateLookPosition(BodyComponent bodyToLookAt)
	{
		Vector3 result;
		if (bodyToLookAt.transform.IsChildOf(this.m_owningBrainAI.transform))
		{
			if (bodyToLookAt.IsPlayer())
			{
				result = this.m_owningBrainAI.transform.position + 100f * this.m_owningBrainAI.transform.forward;
			}
			else
			{
				result = WorldManager.s_PlayerBody.GetHeadPosition();
			}
		}
		else
		{
			result = bodyToLookAt.GetHeadPosition();
		}
		return result;
	}

	/// <summary>
	/// Ticks finish the look when there is no target, the body cannot rotate, it is being ridden,
	/// or the target sits more than 45 degrees above or below the head. For example, 3 up and 2
	/// across gives 9 &gt; 4.
	/// </summary>
	public override void TickMentalStateDerived(float fDeltaSeconds)
	{
		if (null == this.m_bodyToLookAt)
		{
			this.m_lookStates = MentalStateLookAt.LookStates.Finished;
			return;
		}
		if (!this.m_owningBrainAI.m_body.CanRotate())
		{
			this.m_lookStates = MentalStateLookAt.LookStates.Finished;
			return;
		}
		if (this.m_owningBrainAI.m_body.IsBeingRiddenLikeAPonyByThePlayer())
		{
			this.m_lookStates = MentalStateLookAt.LookStates.Finished;
		}
		Vector3 headToTarget = this.m_bodyToLookAt.GetColliderCenter() - this.m_owningBrainAI.m_body.GetHeadPosition();
		float verticalSq = headToTarget.y * headToTarget.y;
		float horizontalSq = headToTarget.x * headToTarget.x + headToTarget.z * headToTarget.z;
		if (verticalSq > horizontalSq)
		{
			this.m_lookStates = MentalStateLookAt.LookStates.Finished;
		}
	}

	protected override void OnExitStateDerived(FSMStateRequest pendingStateRequest)
	{
		// The rotation saved on entry is passed with 2.5 to SetAmbientRotationFocus, and the
		// forced look is released.
		this.m_owningBrainAI.SetAmbientRotationFocus(this.m_originalLookRotation, 2.5f);
		this.m_owningBrainAI.m_body.m_bodySockets.ForceBodyLook(null);
	}

	public override bool IsStateFinished()
	{
		return MentalStateLookAt.LookStates.Finished == this.m_lookStates;
	}

	public override Quaternion GetMentalStateRotationFocus()
	{
		return this.m_lookRotation;
	}

	public override Vector3 GetMentalStateDestination()
	{
		return this.m_owningBrainAI.transform.position;
	}

	public override string GetMentalStateDebugInfo()
	{
		string text = "\tStaring for " + this.m_lookTimer.ToString("0.0") + " seconds\n";
		if (this.m_bodyToLookAt)
		{
			text = text + "\tat " + this.m_bodyToLookAt.name + "\n";
		}
		return text;
	}

	public override MovementSpeed GetMentalStateMovementSpeed()
	{
		return MovementSpeed.Stand;
	}

	private MentalStateLookAt.LookStates m_lookStates;

	private BodyComponent m_bodyToLookAt;

	private Quaternion m_lookRotation;

	private Quaternion m_originalLookRotation;

	/// <summary>
	/// Holds -1 until OnEnterStateDerived copies the request's minimum duration; the debug text
	/// also shows it.
	/// </summary>
	private float m_lookTimer = -1f;

	public class Request : FSMStateRequest
	{
		public Request(BodyComponent bodyToLookAt, float minLookDuration) : base(typeof(MentalStateLookAt))
		{
			this.m_bodyToLookAt = bodyToLookAt;
			this.m_minLookDuration = minLookDuration;
		}

		public readonly BodyComponent m_bodyToLookAt;

		public readonly float m_minLookDuration;
	}

	private enum LookStates
	{
		Towards,
		AwayFrom,
		Finished
	}
}
