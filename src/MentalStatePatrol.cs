/*
 * Moves an NPC along a patrol route from the PatrolRouteManager, one waypoint at a time, and
 * leaves for combat on an enemy or for follow on an ally. OnEnterStateDerived clears the route
 * state. Each tick, UpdatePatrol finds a route, then a closest waypoint, then advances on arrival
 * or pathing failure. Each think checks for targets and barks. Destination, rotation and speed
 * read the waypoint fields kept by UpdatePatrol and AcquireNewWaypoint.
 */
using System;
using Pathfinding;
using UnityEngine;

[Serializable]
internal class MentalStatePatrol : MentalState
{
	public override void InitializeMentalStateDerived()
	{
		// Squaring 1.6 to 2.56 lets arrival and home checks compare sqrMagnitude directly.
		this.m_wayPointProximityThresholdSq = 1.6f;
		this.m_wayPointProximityThresholdSq *= this.m_wayPointProximityThresholdSq;
		this.RegisterStimDelegate(typeof(BrainStimPathingFail), new StimFilter(this.StimFilterPathingFail));
		this.RegisterStimDelegate(typeof(BrainStimPointOfInterest), new StimFilter(this.StimFilterPointOfInterest));
	}

	private bool StimFilterPathingFail(BrainStim stim)
	{
		// The next UpdatePatrol uses this flag to advance as if arrived, but without matching
		// rotation, since matchRotation needs hasArrived.
		this.m_induceNextWaypoint = true;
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
		this.m_currentPatrolRoute = null;
		this.m_currentWaypoint = null;
		this.m_backTracking = false;
		this.m_matchWaypointRotation = false;
		this.m_waypointDestination = this.m_owningBrainAI.transform.position;
		// Arriving from MentalStateSearch starts at a run; UpdatePatrol drops back to the patrol
		// speed at the first waypoint change.
		if (previousState != null && typeof(MentalStateSearch) == previousState.GetType())
		{
			this.m_currentMovementSpeed = MovementSpeed.Run;
		}
		else
		{
			this.m_currentMovementSpeed = this.m_patrolMovementSpeed;
		}
		this.m_induceNextWaypoint = false;
	}

	/// <summary>
	/// Returns true when a change was requested, so Think skips barking. Any ally found requests
	/// follow, without a health or follower check.
	/// </summary>
	private bool CheckForTargets()
	{
		BehaviorComCreature behaviorComCreature = this.m_owningBrainAI.m_body.GetBehaviorCapabilities(true) as BehaviorComCreature;
		if (null == behaviorComCreature)
		{
			return false;
		}
		BodyComponent enemyBody = this.m_owningBrainAI.GetEnemyBody();
		if (null != enemyBody)
		{
			MentalStateCombat.Request stateRequest = new MentalStateCombat.Request(enemyBody);
			this.m_owningBrainAI.m_aiBrainFSM.RequestStateChange(stateRequest);
			return true;
		}
		BodyComponent allyBody = this.m_owningBrainAI.GetAllyBody();
		if (null != allyBody)
		{
			MentalStateFollow.Request stateRequest = new MentalStateFollow.Request();
			this.m_owningBrainAI.m_aiBrainFSM.RequestStateChange(stateRequest);
			return true;
		}
		return false;
	}

	protected override void ThinkMentalStateDerived(float secondsSinceLastThought)
	{
		if (this.CheckForTargets())
		{
			return;
		}
		CreatureVoice voice = this.m_owningBrainAI.m_body.GetVoice();
		if (!voice.IsBarking() && voice.AttemptBark(this.m_patrolBark))
		{
			TMCConfigAudio audioConfigPrefab = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;
			voice.InhibitBarks(this.m_patrolBark.m_barkPriority, audioConfigPrefab.m_barkIntervalsPatrolFollow.GetRandomValue());
		}
	}

	public override void TickMentalStateDerived(float fDeltaSeconds)
	{
		this.UpdatePatrol();
	}

	private void UpdatePatrol()
	{
		// Each tick does one phase: find a route (which also yields a starting waypoint), else
		// pick the route's closest waypoint, else test for arrival.
		if (null == this.m_currentPatrolRoute)
		{
			this.m_currentPatrolRoute = GlobalManagers.GetInstance().m_PatrolRouteManager.GetNearestCompatibleRoute(this.m_owningBrainAI.m_body, out this.m_currentWaypoint);
		}
		else if (null == this.m_currentWaypoint)
		{
			float distanceFromWaypoint;
			GameObject newWaypoint = this.m_currentPatrolRoute.GetClosestWaypoint(this.m_owningBrainAI.m_body, out distanceFromWaypoint);
			this.AcquireNewWaypoint(newWaypoint);
		}
		else
		{
			Vector3 selfPosition = this.m_owningBrainAI.transform.position;
			Vector3 waypointDestination = this.m_waypointDestination;
			// Ground bodies ignore height. Fliers ignore it only when the vertical gap is within
			// 1.6: a gap of 1.0 gives 1.0 < 2.56 and is flattened, while 2.0 gives 4.0 and must
			// still be climbed.
			if (this.m_owningBrainAI.m_body.CanFly())
			{
				float heightGapSq = UtilityMethods.Square(Mathf.Abs(waypointDestination.y - selfPosition.y));
				if (heightGapSq < this.m_wayPointProximityThresholdSq)
				{
					waypointDestination.y = selfPosition.y;
				}
			}
			else
			{
				waypointDestination.y = selfPosition.y;
			}
			bool hasArrived = (selfPosition - waypointDestination).sqrMagnitude < this.m_wayPointProximityThresholdSq;
			if (this.m_induceNextWaypoint || hasArrived)
			{
				this.m_induceNextWaypoint = false;
				// A route no longer relevant to the player is dropped, so the next tick looks up
				// the nearest compatible route again.
				if (this.m_currentPatrolRoute.IsRelevantToPlayer())
				{
					GameObject nextWaypoint = this.m_currentPatrolRoute.GetNextWaypoint(this.m_currentWaypoint, ref this.m_backTracking);
					// Rotation matching applies only on a real arrival when the route returns the
					// same waypoint. AcquireNewWaypoint clears the flag, so it is set after that
					// call.
					bool matchRotation = hasArrived && nextWaypoint == this.m_currentWaypoint;
					this.AcquireNewWaypoint(nextWaypoint);
					this.m_matchWaypointRotation = matchRotation;
				}
				else
				{
					this.m_currentPatrolRoute = null;
				}
				this.m_currentMovementSpeed = this.m_patrolMovementSpeed;
			}
		}
	}

	/// <summary>
	/// The waypoint becomes the AI target. Non-fliers have the destination moved to the ground via
	/// CheckForGroundUnderneath with 5 and 1 as arguments.
	/// </summary>
	private void AcquireNewWaypoint(GameObject newWaypoint)
	{
		this.m_currentWaypoint = newWaypoint;
		this.m_owningBrainAI.SetAITarget(this.m_currentWaypoint);
		this.m_waypointDestination = this.m_currentWaypoint.transform.position;
		this.m_matchWaypointRotation = false;
		if (!this.m_owningBrainAI.m_body.CanFly())
		{
			UtilityMethods.CheckForGroundUnderneath(ref this.m_waypointDestination, 5f, 1f);
		}
	}

	protected override void OnExitStateDerived(FSMStateRequest pendingStateRequest)
	{
		this.m_owningBrainAI.SetAITarget(null);
	}

	public override string GetMentalStateDebugInfo()
	{
		return (!(null == this.m_currentPatrolRoute)) ? ("\t" + this.m_currentPatrolRoute.ToString() + "\n") : "\tPatrolRoute Not Found\n";
	}

	/// <summary>
	/// With no mental target, the destination falls back to home.
	/// </summary>
	public override Vector3 GetMentalStateDestination()
	{
		Vector3 result;
		GameObject mentalTarget = this.m_owningBrainAI.GetMentalTarget();
		if (null == mentalTarget)
		{
			Quaternion homeRotation;
			this.m_owningBrainAI.GetHomeLocationAndRotation(out result, out homeRotation);
		}
		else
		{
			result = this.m_waypointDestination;
		}
		return result;
	}

	/// <summary>
	/// Without a waypoint, the body takes the home rotation within 1.6 units of home horizontally,
	/// or else its movement direction. When matching, a ReduxWaypoint's intended rotation is used
	/// before the waypoint's own transform rotation.
	/// </summary>
	public override Quaternion GetMentalStateRotationFocus()
	{
		Quaternion result;
		if (null == this.m_currentWaypoint)
		{
			Vector3 homeLocation;
			Quaternion homeRotation;
			this.m_owningBrainAI.GetHomeLocationAndRotation(out homeLocation, out homeRotation);
			Vector3 homeToSelf = this.m_owningBrainAI.transform.position - homeLocation;
			homeToSelf.y = 0f;
			if (homeToSelf.sqrMagnitude < this.m_wayPointProximityThresholdSq)
			{
				result = homeRotation;
			}
			else
			{
				result = this.m_owningBrainAI.GetRotationFromMovementIntention();
			}
		}
		else if (this.m_matchWaypointRotation)
		{
			ReduxWaypoint reduxWaypoint = this.m_currentWaypoint.GetComponent<ReduxWaypoint>();
			if (reduxWaypoint)
			{
				result = reduxWaypoint.GetIntendedPatrolRotation();
			}
			else
			{
				result = this.m_currentWaypoint.transform.rotation;
			}
		}
		else
		{
			result = this.m_owningBrainAI.GetRotationFromMovementIntention();
		}
		return result;
	}

	public override MovementSpeed GetMentalStateMovementSpeed()
	{
		return this.m_currentMovementSpeed;
	}

	[SerializeField]
	private MovementSpeed m_patrolMovementSpeed = MovementSpeed.Walk;

	[SerializeField]
	private CreatureBark m_patrolBark = new CreatureBark(BarkPriority.Casual);

	private PatrolRoute m_currentPatrolRoute;

	private GameObject m_currentWaypoint;

	private bool m_backTracking;

	private float m_wayPointProximityThresholdSq;

	private bool m_matchWaypointRotation;

	private MovementSpeed m_currentMovementSpeed;

	private Vector3 m_waypointDestination;

	/// <summary>
	/// Set by the pathing-failure stim and cleared when UpdatePatrol uses it.
	/// </summary>
	private bool m_induceNextWaypoint;

	public class Request : FSMStateRequest
	{
		public Request() : base(typeof(MentalStatePatrol))
		{
		}
	}
}
