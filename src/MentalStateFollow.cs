/*
 * Makes an NPC follow an ally body, or hold at home when following is switched off, until no ally
 * remains. OnEnterStateDerived picks the ally from GetAllyBody and gives it to the tracking
 * subprocess. Each tick, CheckForTargets may hand control to combat or waypoint states, or else
 * refresh the ally, and then the body look is set. Each think keeps the formation range up to
 * date, barks, and heralds the ally to nearby NPCs. Destination, rotation and speed come from
 * m_followAlly, the ally's health, the shielding subprocess and the tracking subprocess.
 */
using System;
using UnityEngine;

[Serializable]
internal class MentalStateFollow : MentalState
{
	public override void InitializeMentalStateDerived()
	{
		// Pathing results go to the tracking subprocess, and points of interest become a
		// scripted-state request; registering both subprocesses lets the base state run them with
		// this one.
		this.RegisterStimDelegate(typeof(BrainStimPathingFail), new StimFilter(this.StimFilterPathingFail));
		this.RegisterStimDelegate(typeof(BrainStimPathingSuccess), new StimFilter(this.StimFilterPathingSuccess));
		this.RegisterStimDelegate(typeof(BrainStimPointOfInterest), new StimFilter(this.StimFilterPointOfInterest));
		this.RegisterSubProcess(this.m_shieldAllySubProcess);
		this.RegisterSubProcess(this.m_trackMovingTargetSubProcess);
	}

	private bool StimFilterPathingFail(BrainStim stim)
	{
		this.m_trackMovingTargetSubProcess.OnPathingFail();
		return true;
	}

	private bool StimFilterPathingSuccess(BrainStim stim)
	{
		BrainStimPathingSuccess brainStimPathingSuccess = stim as BrainStimPathingSuccess;
		this.m_trackMovingTargetSubProcess.OnPathingSuccess(brainStimPathingSuccess.m_navigableDestination);
		return true;
	}

	private bool StimFilterPointOfInterest(BrainStim stim)
	{
		BrainStimPointOfInterest brainStimPointOfInterest = stim as BrainStimPointOfInterest;
		MentalStateScripted.RequestInterest stateRequest = new MentalStateScripted.RequestInterest(brainStimPointOfInterest.m_pointOfInterest);
		this.m_owningBrainAI.m_aiBrainFSM.RequestStateChange(stateRequest);
		return true;
	}

	protected override void OnEnterStateDerived(FSMStateRequest stateRequest, IFSMStateInterface previousState)
	{
		// Only followers get the 3.5–7.5 formation range here; ThinkMentalStateDerived later sets
		// or clears it as the ally's condition changes.
		if (this.m_followAlly)
		{
			this.m_owningBrainAI.SetFormationRange(MentalStateFollow.s_FollowRadius);
		}
		this.m_owningBrainAI.m_body.InduceCollidabilityRefresh();
		this.m_allyTarget = this.m_owningBrainAI.GetAllyBody();
		this.m_trackMovingTargetSubProcess.SetTargetBody(this.m_allyTarget);
		this.m_owningBrainAI.m_body.ForceWalkingSpeed(false);
		// m_lastKnownAllyTarget is saved in OnExitStateDerived, so re-entering with the same ally
		// keeps m_hasDoneFollowBark, and a player ally is not barked at again; a different ally
		// resets it.
		if (this.m_lastKnownAllyTarget != this.m_allyTarget)
		{
			this.m_hasDoneFollowBark = false;
		}
	}

	/// <summary>
	/// Checks run in priority order: nothing happens without BehaviorComCreature capabilities, then
	/// an enemy requests combat, then an apple target requests waypoints, and only then is the ally
	/// refreshed. Each request returns at once, so one call makes at most one change request. A
	/// null ally makes IsStateFinished true.
	/// </summary>
	private void CheckForTargets()
	{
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
		AllyWaypoint appleTarget = this.m_owningBrainAI.GetAppleTarget();
		if (null != appleTarget)
		{
			MentalStateWaypoints.Request stateRequest = new MentalStateWaypoints.Request(appleTarget);
			this.m_owningBrainAI.m_aiBrainFSM.RequestStateChange(stateRequest);
			return;
		}
		this.m_allyTarget = this.m_owningBrainAI.GetAllyBody();
		this.m_trackMovingTargetSubProcess.SetTargetBody(this.m_allyTarget);
		if (null == this.m_allyTarget)
		{
			return;
		}
		this.m_owningBrainAI.SetAITarget(this.m_allyTarget.gameObject);
	}

	protected override void ThinkMentalStateDerived(float secondsSinceLastThought)
	{
		if (null == this.m_allyTarget)
		{
			return;
		}
		bool isPlayerAlly = this.m_allyTarget.IsPlayer();
		if (this.m_followAlly)
		{
			bool isAllyWell = this.m_allyTarget.WasAliveAndWellLastFrame();
			// When the ally is not the player and this body has SpecialAttributeTeleportOther, the
			// ally is treated as unwell, so the formation range is cleared rather than set.
			if (isAllyWell && !isPlayerAlly)
			{
				if (null != this.m_owningBrainAI.m_body.GetSpecialAttribute<SpecialAttributeTeleportOther>())
				{
					isAllyWell = false;
				}
			}
			if (isAllyWell)
			{
				this.m_owningBrainAI.SetFormationRange(MentalStateFollow.s_FollowRadius);
			}
			else
			{
				this.m_owningBrainAI.ClearFormationRange();
			}
		}
		BodyComponentNPC body = this.m_owningBrainAI.m_body;
		CreatureVoice voice = body.GetVoice();
		// A non-player ally gets the bark whenever the voice is free; a player ally gets it once
		// per ally. After a bark, InhibitBarks holds off barks at this priority for a random
		// interval from the audio config.
		if (!isPlayerAlly || !this.m_hasDoneFollowBark)
		{
			if (!voice.IsBarking() && voice.AttemptBark(this.m_followBark))
			{
				this.m_hasDoneFollowBark = true;
				TMCConfigAudio audioConfigPrefab = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
				voice.InhibitBarks(this.m_followBark.m_barkPriority, audioConfigPrefab.m_barkIntervalsPatrolFollow.GetRandomValue());
			}
		}
		// Every think sends a BrainStimAllyHerald carrying the ally to NPCs within 15 units of
		// this body's head.
		GlobalManagers.GetInstance().m_NPCManager.BroadcastBrainStimToAllNPCs(body, new BrainStimAllyHerald(this.m_allyTarget), body.GetHeadPosition(), 15f, false);
	}

	public override void TickMentalStateDerived(float fDeltaSeconds)
	{
		this.CheckForTargets();
		// The body looks at the ally only when following, the ally exists and is visible, and the
		// ally is not the player riding this body; otherwise the look is cleared with null.
		bool shouldLookAtAlly = this.m_followAlly && null != this.m_allyTarget && this.m_owningBrainAI.CanSeeCurrentTarget();
		if (shouldLookAtAlly)
		{
			shouldLookAtAlly = !(this.m_allyTarget.IsPlayer() && this.m_owningBrainAI.m_body.IsBeingRiddenLikeAPonyByThePlayer());
		}
		if (shouldLookAtAlly)
		{
			this.m_owningBrainAI.m_body.m_bodySockets.ForceBodyLook(this.m_allyTarget);
		}
		else
		{
			this.m_owningBrainAI.m_body.m_bodySockets.ForceBodyLook(null);
		}
	}

	protected override void OnExitStateDerived(FSMStateRequest pendingStateRequest)
	{
		// The ally is stored for the bark reset on re-entry, then the AI target, formation range
		// and forced look set by this state are undone.
		this.m_lastKnownAllyTarget = this.m_allyTarget;
		this.m_owningBrainAI.SetAITarget(null);
		this.m_owningBrainAI.ClearFormationRange();
		this.m_owningBrainAI.m_body.InduceCollidabilityRefresh();
		this.m_owningBrainAI.m_body.m_bodySockets.ForceBodyLook(null);
	}

	public override bool IsStateFinished()
	{
		return null == this.m_allyTarget;
	}

	/// <summary>
	/// Non-followers face their home rotation when within 2 units of home horizontally
	/// (sqrMagnitude &lt; 4; for example 1.5 units gives 2.25), or else face their movement
	/// direction. An unwell ally also gives the movement direction. A shielding target is faced
	/// next. Otherwise the ally is faced only if the tracker allows lock-on, the body is not being
	/// ridden, and the ally is visible, in formation, or the body cannot navigate.
	/// </summary>
	public override Quaternion GetMentalStateRotationFocus()
	{
		Quaternion result;
		BodyComponent currentShieldingTarget = this.m_shieldAllySubProcess.GetCurrentShieldingTarget();
		if (!this.m_followAlly)
		{
			Vector3 homeLocation;
			Quaternion homeRotation;
			this.m_owningBrainAI.GetHomeLocationAndRotation(out homeLocation, out homeRotation);
			Vector3 homeToSelf = this.m_owningBrainAI.transform.position - homeLocation;
			homeToSelf.y = 0f;
			if (homeToSelf.sqrMagnitude < 4f)
			{
				result = homeRotation;
			}
			else
			{
				result = this.m_owningBrainAI.GetRotationFromMovementIntention();
			}
		}
		else if (this.m_allyTarget && !this.m_allyTarget.WasAliveAndWellLastFrame())
		{
			result = this.m_owningBrainAI.GetRotationFromMovementIntention();
		}
		else if (currentShieldingTarget)
		{
			result = Quaternion.LookRotation(currentShieldingTarget.GetColliderCenter() - this.m_owningBrainAI.transform.position, this.m_owningBrainAI.transform.up);
		}
		else
		{
			GameObject trackedFormationTarget;
			if (null != this.m_allyTarget && this.m_trackMovingTargetSubProcess.AllowTargetLockOn(this.m_allyTarget.GetColliderCenter()) && !this.m_owningBrainAI.m_body.IsBeingRiddenLikeAPonyByThePlayer() && (this.m_owningBrainAI.CanSeeCurrentTarget() || this.m_owningBrainAI.IsInFormation(out trackedFormationTarget) || !this.m_owningBrainAI.m_body.CanNavigate()))
			{
				result = Quaternion.LookRotation(this.m_allyTarget.GetColliderCenter() - this.m_owningBrainAI.transform.position, this.m_owningBrainAI.transform.up);
			}
			else
			{
				result = this.m_owningBrainAI.GetRotationFromMovementIntention();
			}
		}
		return result;
	}

	/// <summary>
	/// Non-followers head home, the body stays put while the ally is unwell or the player rides it,
	/// and otherwise it uses the tracker's recommended point.
	/// </summary>
	public override Vector3 GetMentalStateDestination()
	{
		Vector3 result;
		if (!this.m_followAlly)
		{
			Quaternion homeRotation;
			this.m_owningBrainAI.GetHomeLocationAndRotation(out result, out homeRotation);
		}
		else if (this.m_allyTarget && !this.m_allyTarget.WasAliveAndWellLastFrame())
		{
			result = this.m_owningBrainAI.transform.position;
		}
		else if (this.m_owningBrainAI.m_body.IsBeingRiddenLikeAPonyByThePlayer())
		{
			result = this.m_owningBrainAI.transform.position;
		}
		else
		{
			result = this.m_trackMovingTargetSubProcess.GetRecommendedDestination();
		}
		return result;
	}

	public override MovementSpeed GetMentalStateMovementSpeed()
	{
		return this.m_trackMovingTargetSubProcess.GetRecommendedMovementSpeed();
	}

	public override string GetMentalStateDebugInfo()
	{
		return (!(null != this.m_allyTarget) || !this.m_owningBrainAI.m_body.IsBeingRiddenLikeAPonyByThePlayer()) ? "\tFollowing faithfully\n" : "\tBeing ridden like a pony\n";
	}

	/// <summary>
	/// The formation range changes at once instead of waiting for the next enter or think.
	/// </summary>
	public void SetFollowAlly(bool wantFollow)
	{
		this.m_followAlly = wantFollow;
		if (wantFollow)
		{
			this.m_owningBrainAI.SetFormationRange(MentalStateFollow.s_FollowRadius);
		}
		else
		{
			this.m_owningBrainAI.ClearFormationRange();
		}
	}

	public bool IsAnAllyFollower()
	{
		return this.m_followAlly;
	}

	/// <summary>
	/// One range is shared by every instance and passed to SetFormationRange: 3.5 to 7.5.
	/// </summary>
	private static RangedFloat s_FollowRadius = new RangedFloat(3.5f, 7.5f);

	[SerializeField]
	private CreatureBark m_followBark = new CreatureBark(BarkPriority.Casual);

	[SerializeField]
	private MentalSubProcessShieldAlly m_shieldAllySubProcess = new MentalSubProcessShieldAlly();

	[SerializeField]
	private MentalSubProcessTrackMovingTarget m_trackMovingTargetSubProcess = new MentalSubProcessTrackMovingTarget(false);

	[NonSerialized]
	private bool m_followAlly = true;

	[NonSerialized]
	private BodyComponent m_allyTarget;

	[NonSerialized]
	private BodyComponent m_lastKnownAllyTarget;

	[NonSerialized]
	private bool m_hasDoneFollowBark;

	public class Request : FSMStateRequest
	{
		public Request() : base(typeof(MentalStateFollow))
		{
		}
	}
}
