/*
 * Steers an NPC brain toward its mental-state destination by switching between straight-line
 * ground movement, straight-line flight, A* paths from a Seeker and, for fliers, a nav-grid query,
 * all tracked in one status enum. ThinkSteeringInfluence tracks how long the body has been stuck,
 * decides whether direct movement is wanted, and starts any path asked for since the last think.
 * UpdateSteeringInfluence advances the status machine and the waypoint index, then turns the
 * intermediate destination into the vector that GetSteeringValue returns. Search results arrive
 * through two callbacks, which rework the waypoints, choose a navigating status and send pathing
 * success or fail stimuli to the brain.
 */
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

[Serializable]
public class SteeringInfluencePathfinding : SteeringInfluence
{
	/// <summary>
	/// Ground units use Idle, DirectGround, WaitingForPathResults and NavigatingGround. Fliers can
	/// also use DirectFlight, NavigatingFlightAlongGround (an A* path) and WaitingForGridResults
	/// and NavigatingFlightGrid (a nav-grid query). PathfindFailed lasts one update: it counts a
	/// failure and returns to Idle.
	/// </summary>
	public enum EPathSteeringStatus
	{
		Idle,
		DirectGround,
		DirectFlight,
		WaitingForPathResults,
		WaitingForGridResults,
		NavigatingGround,
		NavigatingFlightAlongGround,
		NavigatingFlightGrid,
		PathfindFailed
	}

	/// <summary>
	/// A waypoint within 0.8 units counts as reached; movement also starts easing off inside this
	/// distance of the final destination.
	/// </summary>
	private const float kWaypointProximityThreshold = 80f / 100f;
	public const float kDestinationProximityThreshold = 80f / 100f;

	/// <summary>
	/// Fliers aim this far above a distant direct-flight target; it is also the reach used by the
	/// wall, edge and trap repulsion probes.
	/// </summary>
	private const float kFlightHoverDistance = 1.5f;
	/// <summary>
	/// Within 8 units of a direct-flight target the hover offset is dropped and the flier aims
	/// straight at the target.
	/// </summary>
	private const float kFlightCloseInDistance = 8f;
	
	/// <summary>
	/// The stuck timer is clamped to [0, 1]. m_stuckOnGeo switches on just under this value and
	/// switches off again only near zero.
	/// </summary>
	private const float kTimeBeforeConsideringSelfStuck = 1f;

	/// <summary>
	/// Each call to GetRandomValue resets the give-up timer when a path starts or a waypoint is
	/// reached.
	/// </summary>
	RangedFloat m_TimeBeforeGivingUp = new RangedFloat(2.5f, 5.0f);

	private Seeker m_rAStarSeeker;

	//changes every frame
	private Vector3 m_intermediateDestination;
	/// <summary>
	/// The destination the current path or direct move was made for. NavigatingGround compares the
	/// live destination against it to detect a target that has moved.
	/// </summary>
	private Vector3 m_pathDestination;
	private Path m_calculatedPath;							//if not null, a path was received but not yet processed
	private List<Vector3> m_pathResult;						//only valid while navigating along the route
	/// <summary>
	/// Index into m_pathResult of the waypoint that m_intermediateDestination was copied from.
	/// </summary>
	private int m_currentWaypointIndex;

	private EPathSteeringStatus m_pathSteeringStatus;
	/// <summary>
	/// True once the intermediate destination equals the final destination. Reaching it then ends
	/// the route instead of advancing the index.
	/// </summary>
	private bool m_homeStretch;
	/// <summary>
	/// Set by RequestPath and consumed by the next ThinkSteeringInfluence. A new A* search
	/// therefore starts on a think, never inside an update.
	/// </summary>
	private bool m_pathRequestPending;

	/// <summary>
	/// Both flags are recomputed on each think, except while stuck or while a pending request is
	/// being served.
	/// </summary>
	private bool m_wantsDirectFlight;
	private bool m_wantsDirectGround;

	/// <summary>
	/// Counts down while following a path. When it drops below zero the path is abandoned and a
	/// failure is counted.
	/// </summary>
	private float m_giveUpTimer;
	private bool m_isNearDestination;

	private float m_stuckTimer;
	/// <summary>
	/// Hysteresis flag derived from m_stuckTimer. It switches off direct movement and feeds
	/// IsPathfindingStuck and WantsPushingOffWalls.
	/// </summary>
	private bool m_stuckOnGeo;

	private TMCNavGridQuery m_navGridQuery;

	private Vector3 m_movementIntentionWorldSpace = Vector3.zero;

	/// <summary>
	/// True from a think until the end of the following update. Gates the costlier raycasts so they
	/// run only on updates that follow a think.
	/// </summary>
	private bool m_lastFrameWasThoughtful;

	/// <summary>
	/// Sticky flag. Once set, direct ground movement is refused until a flying think resets it or a
	/// ground path is accepted without trouble.
	/// </summary>
	private bool m_waryOfTrapsOrEdges;

	/// <summary>
	/// Reset only when the brain is near its destination. More than three failures makes
	/// IsPathfindingStuck report true.
	/// </summary>
	private int m_numberOfSuccessivePathFailures;

	public SteeringInfluencePathfinding()
		: base()
	{
	}
	

	/////////////////////////
	//BEHAVIOURED OPERATION//
	/////////////////////////
	public EPathSteeringStatus GetCurrentSteeringStatus()
	{
		return m_pathSteeringStatus;
	}

	protected override void InitSteeringInfluenceDerived()
	{
		// Grid results are delivered to NavGridCompletionCallback, which can switch status on its
		// own.
		m_navGridQuery = new TMCNavGridQuery(NavGridCompletionCallback);

		//grab references
		m_rAStarSeeker = UtilityMethods.EnsureComponent<Seeker>(m_owningBrain.gameObject);
		// PreProcessPath runs before each search to give the seeker the brain's own nearest node
		// as the start hint.
		m_rAStarSeeker.preProcessPath = PreProcessPath;
		m_rAStarSeeker.startEndModifier.exactStartPoint = StartEndModifier.Exactness.ClosestOnNode;
		m_rAStarSeeker.startEndModifier.exactEndPoint = StartEndModifier.Exactness.ClosestOnNode;
		m_rAStarSeeker.saveGetNearestHints = true;

		// Both destinations start at the current position, so the steering vector is zero until a
		// route exists.
		m_intermediateDestination = m_owningBrain.transform.position;
		m_pathDestination = m_intermediateDestination;

		// The status is still the enum default, Idle, so this call only sets the walking speed and
		// then returns early.
		GoIdle();

		m_numberOfSuccessivePathFailures = 0;

        m_stuckTimer = 0f;
        m_stuckOnGeo = false;
	}
	
	/// <summary>
	/// Always false for non-fliers. For fliers the result is the line test from the body to the
	/// target against the terrain mask.
	/// </summary>
	bool DetermineIfWantsDirectFlight(Vector3 targetLocation, bool bCanFly)
	{		
		if (!bCanFly)
		{
			return false;
		}

		// Clears the trap and edge caution, which only applies to ground movement, whenever a
		// flier is evaluated.
		m_waryOfTrapsOrEdges = false;

		RaycastHit hitInfo;
		bool bLineToTargetBlocked = UtilityMethods.HasClearLineFromSelf(m_owningBrain.m_body, targetLocation, out hitInfo, false, null, WorldManager.s_terrainLayerMask);

		return bLineToTargetBlocked;
	}

	/// <summary>
	/// Refuses direct ground movement for fliers, near traps or edges, without sight of the target,
	/// outside combat unless the ally body is the player's, without a mental target, or when the
	/// target spot cannot be landed on.
	/// </summary>
	bool DetermineIfWantsDirectGround(Vector3 targetLocation, bool bCanFly)
	{
		if (bCanFly)
			return false;

		if(m_waryOfTrapsOrEdges)
			return false;

		// Noticing traps or an edge both refuses this move and sets the sticky caution flag, so
		// later thinks refuse early at the check above.
		if(m_owningBrain.IsAvoidingTraps())
		{
			m_waryOfTrapsOrEdges = true;
			return false;
		}
		if(m_owningBrain.IsAvoidingEdge())
		{
			m_waryOfTrapsOrEdges = true;
			return false;
		}

		if(!m_owningBrain.CanSeeCurrentTarget())
			return false;
		
		// Outside combat, direct ground movement is allowed only when the brain's ally body is the
		// player body.
		if ( !m_owningBrain.IsInCombat() && m_owningBrain.GetAllyBody() != WorldManager.s_PlayerBody )
			return false;

		GameObject behaviorTarget = m_owningBrain.GetMentalTarget();
		if(null == behaviorTarget)
			return false;

		bool bCanLandOnTargetLocation = UtilityMethods.CanLandOn( m_owningBrain, targetLocation );
		return bCanLandOnTargetLocation;
	}

	/// <summary>
	/// Rejects direct movement while stuck, otherwise re-evaluates it. On a think that serves a
	/// pending request, the direct-movement flags are not re-evaluated, so StartNewPath uses the
	/// values from the previous think.
	/// </summary>
	public override void ThinkSteeringInfluence(float secondsSinceLastThought)
	{
		bool wasStuck = false;
        switch (m_pathSteeringStatus)
        {
            case EPathSteeringStatus.WaitingForPathResults:
            case EPathSteeringStatus.WaitingForGridResults:
            // Waiting for results or having just failed counts as stuck even when the body is not
            // touching anything.
            case EPathSteeringStatus.PathfindFailed:
                {
                    wasStuck = true;
                    break;
                }

            default:
                {
                    // In the other states a queued request or bumping into geometry counts as
                    // stuck.
                    wasStuck = m_pathRequestPending || m_owningBrain.m_body.IsBumpingAgainstSomething();
                    break;
                }
        }
		if(wasStuck)
		{
			m_stuckTimer += secondsSinceLastThought;
			if(m_stuckTimer > kTimeBeforeConsideringSelfStuck)
			{
				m_stuckTimer = kTimeBeforeConsideringSelfStuck;
			}
		}
		else
		{
			// Decays at the same rate it grows, so short gaps in being stuck do not reset progress
			// toward the threshold.
			m_stuckTimer -= secondsSinceLastThought;		//gaps between this being true might allow it to actually reach completion
			if(m_stuckTimer < 0)
			{
				m_stuckTimer = 0;
			}
		}
        //Hysteresis state check
		if(m_stuckOnGeo)
		{
			// Hysteresis example: after 1 s of stuck thinks the timer is at its cap of 1 and the
			// flag turns on above 0.99. It stays on until about 0.99 s of unstuck thinks bring the
			// timer to 0.01 or lower.
			m_stuckOnGeo = m_stuckTimer > 0.01f;
		}
		else
		{
			m_stuckOnGeo = m_stuckTimer > kTimeBeforeConsideringSelfStuck-0.01f;
		}

		if (m_pathRequestPending)
		{
			// The flag is cleared after StartNewPath, so a direct request made inside it (which
			// also clears the flag) ends in the same state.
			StartNewPath();
			m_pathRequestPending = false;
		}
		else
		{
			if(m_stuckOnGeo)
			{
				m_wantsDirectGround = false;
				m_wantsDirectFlight = false;
			}
			else
			{
				bool canFly = m_owningBrain.m_body.CanFly();

				Vector3 targetLocation = m_owningBrain.GetMentalStateDestination();

				m_wantsDirectGround = DetermineIfWantsDirectGround(targetLocation, canFly);
				m_wantsDirectFlight = DetermineIfWantsDirectFlight(targetLocation, canFly);
			}
		}
		
		m_lastFrameWasThoughtful = true;
	}

	public bool IsNearDestination()
	{
		return m_isNearDestination;
	}

	/// <summary>
	/// Works out whether the brain is near its destination, runs the status machine, and finally
	/// computes the movement intention from whatever intermediate destination the machine left
	/// behind.
	/// </summary>
	public override void UpdateSteeringInfluence(float fDeltaTime)
	{
		Vector3 selfPosition = m_owningBrain.transform.position;
		Vector3 destinationPos = m_owningBrain.GetMentalStateDestination();
		bool bCanFly = m_owningBrain.m_body.CanFly();
		
		// Only the ground branch uses this: ground units ignore up to 3 units of height
		// difference.
		float allowedVerticalError = (bCanFly) ? kWaypointProximityThreshold : 3f;
		if(!bCanFly && Mathf.Abs(selfPosition.y - destinationPos.y) < allowedVerticalError)
		{
			// Example: self at y=1 and destination at y=3 differ by 2, which is under 3. The
			// heights are equalised, so only the horizontal distance is compared with 0.8.
			selfPosition.y = destinationPos.y;
		}

		m_isNearDestination = destinationPos.AlmostEquals(selfPosition, kDestinationProximityThreshold) 
							|| m_owningBrain.ShouldIgnorePathfinding();


		// Being near the destination is the only thing that clears the failure count.
		m_numberOfSuccessivePathFailures = m_isNearDestination ? 0 : m_numberOfSuccessivePathFailures;

		// When near the destination the brain idles on every update. GoIdle still reapplies the
		// walking speed each time.
		if(m_isNearDestination)
			GoIdle();

		switch (m_pathSteeringStatus)
		{
		case EPathSteeringStatus.Idle:
			if (m_isNearDestination)
			{
				m_intermediateDestination = destinationPos;
			}
			else if(m_wantsDirectFlight)
			{
				RequestDirectFlight(destinationPos);
			}
			else if(!m_waryOfTrapsOrEdges && m_wantsDirectGround)
			{
				RequestDirectGround(destinationPos);
			}
			else
			{
				// Only queues the request. The status stays Idle, and with it the intermediate
				// destination, until the next think starts the search.
				RequestPath();
			}
			break;

		// An A* search in flight can be abandoned if direct movement becomes possible. Its result
		// is then ignored by the callback's status check.
		case EPathSteeringStatus.WaitingForPathResults:
			if(m_wantsDirectFlight)
			{
				RequestDirectFlight(destinationPos);
			}
			else if(!m_waryOfTrapsOrEdges && m_wantsDirectGround)
			{
				RequestDirectGround(destinationPos);
			}
			break;

		case EPathSteeringStatus.WaitingForGridResults:
			// Grid queries are only meaningful for fliers, so a body that lost flight drops back
			// to Idle.
			if(!bCanFly)
			{
				GoIdle();
			}
			else if(m_wantsDirectFlight)
			{
				RequestDirectFlight(destinationPos);
			}
			break;

		//no path states
		case EPathSteeringStatus.DirectFlight:
			if(!bCanFly)
			{
				GoIdle();
			}
			else if(m_wantsDirectFlight)
			{
				CheckDirectFlight(destinationPos);
			}
			else
			{
				RequestPath();
			}
			break;

		//path states: using RAStar
		case EPathSteeringStatus.NavigatingFlightAlongGround:
			if(!bCanFly)
			{
				GoIdle();
			}
			else if(m_wantsDirectFlight)
			{
				RequestDirectFlight(destinationPos);
			}
			else
			{
				CheckGroundFlight(destinationPos, fDeltaTime);
			}
			break;

		case EPathSteeringStatus.NavigatingFlightGrid:
			if(!bCanFly)
			{
				GoIdle();
			}
			else if(m_wantsDirectFlight)
			{
				RequestDirectFlight(destinationPos);
			}
			else
			{
				CheckGridFlight(destinationPos, fDeltaTime);
			}
			break;

		//no path states
		case EPathSteeringStatus.DirectGround:
			if(bCanFly || m_waryOfTrapsOrEdges)
			{
				GoIdle();
			}
			else if(m_wantsDirectGround)
			{
				CheckDirectGround(destinationPos);
			}
			else
			{
				RequestPath();
			}
			break;

		//path states: using RAStar
		case EPathSteeringStatus.NavigatingGround:
			{
			if(bCanFly)
			{
				GoIdle();
			}
			else
			{
				m_giveUpTimer -= fDeltaTime;
				bool ranOutOfTime = m_giveUpTimer < 0f;

				// The path stays in use while time remains and the live destination is within 0.8
				// of the one it was computed for. Otherwise a direct move or a new search replaces
				// it.
				if(!ranOutOfTime && destinationPos.AlmostEquals(m_pathDestination, kWaypointProximityThreshold))
				{
					CheckGroundPath(destinationPos, fDeltaTime);
				}
				else if(!m_waryOfTrapsOrEdges && m_wantsDirectGround)
				{
					RequestDirectGround(destinationPos);
				}
				else 
				{
					// Only a timeout counts as a failure. A destination that merely moved triggers
					// a new search without one.
					if(ranOutOfTime)
					{
						m_numberOfSuccessivePathFailures ++;
					}

					RequestPath();
				}
			}
			break;
			}

		case EPathSteeringStatus.PathfindFailed:
			// The failure is counted once here. GoIdle then leaves Idle to request a new path on
			// the next update.
			m_numberOfSuccessivePathFailures ++;
			GoIdle();
			break;
		}

		// Runs after every status change this update, so the steering vector always reflects the
		// latest intermediate destination.
		CalculateMovementIntention(destinationPos);

		//DEBUG
		float fAbsCos = Mathf.Abs(Mathf.Cos(Time.realtimeSinceStartup));
		Debug.DrawLine(m_owningBrain.transform.position, m_intermediateDestination, new Color(0, fAbsCos, 0));
		Debug.DrawLine(m_owningBrain.transform.position, destinationPos, new Color(0, 0.5f, 0));

		// Cleared here, so the following updates skip the think-gated raycasts until the next
		// think.
		m_lastFrameWasThoughtful = false;
	}

	public override void ShutdownSteeringInfluence()
	{
		// Returns the path claimed in PathCompletionCallback to the pathfinding library's pool.
		if(m_calculatedPath != null)
			m_calculatedPath.Release(this);
	}

	/// <summary>
	/// Returns a unit vector toward the intermediate point, or zero if already within 0.01 of it.
	/// The scaling uses the distance to the final destination, not to the intermediate point.
	/// Example: 0.4 units from the final destination gives 0.4/0.8 = 0.5 of full length.
	/// </summary>
	static Vector3 CalculateScaledMovement(Vector3 selfPosition, Vector3 intermediate, float fDistFromLastDestination)
	{
		if(selfPosition.AlmostEquals(intermediate, 0.01f))
		{
			return Vector3.zero;
		}
		
		Vector3 directionToIntermediate = intermediate - selfPosition;
		directionToIntermediate.Normalize();
		
		//ease into the waypoint
		if(fDistFromLastDestination < kWaypointProximityThreshold)
		{
			float fWaypointProximityPercentage = fDistFromLastDestination/kWaypointProximityThreshold;
			directionToIntermediate *= fWaypointProximityPercentage;
		}

		return directionToIntermediate;
	}

	void CalculateMovementIntention(Vector3 finalDestination)
	{
		// Starts from zero, so ignoring pathfinding or being on the intermediate point yields no
		// steering.
		m_movementIntentionWorldSpace = Vector3.zero;
		if (m_owningBrain.ShouldIgnorePathfinding())
			return;
		
		//running or flying under other circumstances
		Vector3 selfPosition = m_owningBrain.transform.position;
		Vector3 delta = finalDestination - selfPosition;
		float distFromFinalDestination = delta.magnitude;
		switch(m_pathSteeringStatus)
		{
		case EPathSteeringStatus.DirectFlight:
			m_movementIntentionWorldSpace = CalculateScaledMovement(selfPosition, m_intermediateDestination, distFromFinalDestination);
			//Characters fly as if the upwards movement are twice as valuable
			m_movementIntentionWorldSpace.y *= 2f;
			break;

		default:
			m_movementIntentionWorldSpace = CalculateScaledMovement(selfPosition, m_intermediateDestination, distFromFinalDestination);
			break;
		}
	}

	public override Vector3 GetSteeringValue()
	{
		return m_movementIntentionWorldSpace;
	}



	//##################
	//Operations

	void GoIdle()
	{
		bool bCombatMode = m_owningBrain.IsInCombat();
		m_owningBrain.m_body.ForceWalkingSpeed(!bCombatMode);

		if (m_pathSteeringStatus == EPathSteeringStatus.Idle)
			return;

		//cancel any outstanding tasks
		GlobalManagers.GetInstance().m_NPCManager.m_navGrid.StopQuery(m_navGridQuery);
		m_intermediateDestination = m_owningBrain.transform.position;
		m_pathSteeringStatus = EPathSteeringStatus.Idle;
		
		m_homeStretch = false;
	}

	/// <summary>
	/// Abandons any grid query and goes straight for the destination. A success stimulus is sent at
	/// once because no search is involved.
	/// </summary>
	void RequestDirectFlight(Vector3 desiredDestination)
	{
		//cancel any outstanding tasks
		GlobalManagers.GetInstance().m_NPCManager.m_navGrid.StopQuery(m_navGridQuery);

		//no path relevant settings
		m_owningBrain.m_body.ForceWalkingSpeed(false);
		m_homeStretch = false;
		m_intermediateDestination = desiredDestination;
		m_pathDestination = desiredDestination;
		m_pathSteeringStatus = EPathSteeringStatus.DirectFlight;
		m_pathRequestPending = false;

		m_owningBrain.ReceiveBrainStim(new BrainStimPathingSuccess(desiredDestination));
	}

	void RequestDirectGround(Vector3 desiredDestination)
	{
		//cancel any outstanding tasks
		GlobalManagers.GetInstance().m_NPCManager.m_navGrid.StopQuery(m_navGridQuery);

		//no path relevant settings
		m_owningBrain.m_body.ForceWalkingSpeed(false);
		m_homeStretch = false;
		m_intermediateDestination = desiredDestination;
		m_pathDestination = desiredDestination;
		m_pathSteeringStatus = EPathSteeringStatus.DirectGround;
		m_pathRequestPending = false;

		m_owningBrain.ReceiveBrainStim(new BrainStimPathingSuccess(desiredDestination));
	}

	/// <summary>
	/// Draws a new give-up time first. If direct movement is wanted it reuses m_pathDestination;
	/// otherwise it reads the live destination, nudges the start point off nearby walls and starts
	/// an A* search with PathCompletionCallback as its callback.
	/// </summary>
	void StartNewPath()
	{
		m_giveUpTimer = m_TimeBeforeGivingUp.GetRandomValue();

		//If we weren't pathfinding before, we might just be on direct flight or run to the goal
		if(m_wantsDirectFlight)
		{
			RequestDirectFlight(m_pathDestination);
		}
		else if(!m_waryOfTrapsOrEdges && m_wantsDirectGround)
		{
			RequestDirectGround(m_pathDestination);
		}
		else
		{
			m_owningBrain.m_body.ForceWalkingSpeed(false );
			m_homeStretch = false;
			m_pathDestination = m_owningBrain.GetMentalStateDestination();
			// The status must be set before StartPath, because PathCompletionCallback discards
			// results unless this status is current.
			m_pathSteeringStatus = EPathSteeringStatus.WaitingForPathResults;
			
			Vector3 selfCenter = m_owningBrain.m_body.GetColliderCenter();
			
			//workaroundish for using pointing to a corner of geometry
			Vector3 wallAvoidVec = UtilityMethods.CalculateWallAvoidance(selfCenter, m_owningBrain.transform.forward, 3, kFlightHoverDistance, 0.25f, WorldManager.s_terrainLayerMask);
			selfCenter += wallAvoidVec;

			GlobalManagers.GetInstance().m_NPCManager.m_navGrid.StopQuery(m_navGridQuery);
			m_rAStarSeeker.StartPath(selfCenter, m_pathDestination, PathCompletionCallback);
		}
	}

	/// <summary>
	/// Same start-point nudge as StartNewPath, but sends the query to the shared nav grid. Results
	/// arrive in NavGridCompletionCallback.
	/// </summary>
	void StartGridPath()
	{
		m_giveUpTimer = m_TimeBeforeGivingUp.GetRandomValue();
		m_owningBrain.m_body.ForceWalkingSpeed(false);
		m_homeStretch = false;
		m_pathDestination = m_owningBrain.GetMentalStateDestination();
		m_pathSteeringStatus = EPathSteeringStatus.WaitingForGridResults;
		
		Vector3 selfCenter = m_owningBrain.m_body.GetColliderCenter();
		
		//workaroundish for using pointing to a corner of geometry
		Vector3 wallAvoidVec = UtilityMethods.CalculateWallAvoidance(selfCenter, m_owningBrain.transform.forward, 3, kFlightHoverDistance, 0.25f, WorldManager.s_terrainLayerMask);
		selfCenter += wallAvoidVec;

		GlobalManagers.GetInstance().m_NPCManager.m_navGrid.StartQuery(m_navGridQuery, selfCenter, m_pathDestination);
	}

	void RequestPath()
	{
		m_pathRequestPending = true;
	}

	public void OnReset()
	{
		GoIdle();
	}

	/////////////////////
	//A star callbacks //
	/////////////////////

	public void PreProcessPath(Path p)
	{
		ABPath ABP = p as ABPath;
		
		//If not null, a nearest node has already been found
		//the path tries to recalculate the start and end points by default
		//we override to preserve sanity.
		if (ABP != null) 
		{
			// The start hint is the node nearest the character, so the search does not look up
			// its own nearest node for the start.
			ABP.startHint = m_owningBrain.GetNearestNodeToSelf();
			ABP.endHint = null;
		}
	}

	/// <summary>
	/// Rebuilds p.vectorPath in place: reworked waypoints are appended after the originals, and the
	/// originals are removed at the end. Returns false when a ground waypoint loses its ground
	/// after repulsion. The loop stops there, so the path is cut short.
	/// </summary>
	private bool ProcessCalculatedPath(Path p, bool bCanFly)
	{
		LifePoolManager lifePoolManager = GlobalManagers.GetInstance().m_LifePoolManager;
		
		// The two trail positions are the last two accepted waypoints, starting at the brain's
		// position. The smoothing test compares a new waypoint against the older one.
		Vector3 previousFakeWallCrawlingPosition = m_owningBrain.transform.position;
		Vector3 currentFakeWallCrawlingPosition = previousFakeWallCrawlingPosition;
		bool sendRays = m_lastFrameWasThoughtful;
		// Updates that follow a think pass one more layer to the edge and wall probe (4 instead of
		// 3).
		int wallCrawlLayers = sendRays ? 4 : 3;
		int originalPathLength = p.vectorPath.Count;
        float g = 1.0f;
		float distanceToCheckForward = kWaypointProximityThreshold * g;
		
		//run a simple algorithm to alter the waypoint altitude for flight
		bool navigationSuccess = true;
		for(int i = 0; i < originalPathLength; i++)
		{
			Vector3 currentWaypoint = p.vectorPath[i];
			
			//ground vehicles may prefer to recalculate around obstacles
			if(!bCanFly)
			{
                //find ground under the ground request
                bool foundGround = UtilityMethods.CheckForGroundUnderneath(ref currentWaypoint, 5f, g);
				if(!foundGround)
					continue;
				
				//wall avoid the waypoint
				Vector3 forward = currentWaypoint - currentFakeWallCrawlingPosition;
				forward.Normalize();
                Vector3 wallAvoidance = lifePoolManager.CalculateRepulsionFromTraps(currentWaypoint, kFlightHoverDistance);
				// Wall and edge repulsion is only computed when trap repulsion is small
				// (squared length at most 0.1). Near traps, the waypoint moves only by the trap
				// term.
				bool avoidingTraps = wallAvoidance.sqrMagnitude > 0.1f;
				Vector3 geoRepulsionVec;
				if(!avoidingTraps)
				{
					geoRepulsionVec = UtilityMethods.CalculateEdgeAndWallAvoidance(currentWaypoint+Vector3.up*0.5f, forward, wallCrawlLayers, kFlightHoverDistance, 0.25f, WorldManager.s_terrainLayerMask);
				}
				else
				{
					geoRepulsionVec = Vector3.zero;
				}
				// Geometry repulsion is scaled by the hover distance; trap repulsion is added
				// unscaled.
				Vector3 repulsionVec = kFlightHoverDistance * geoRepulsionVec + wallAvoidance;
				currentWaypoint += repulsionVec;
				
				//findify
                foundGround = UtilityMethods.CheckForGroundUnderneath(ref currentWaypoint, 5f, g);
				if(!foundGround)
				{
					navigationSuccess = false;
					break;
				}
			}
			
			//optimization
			//smooth out retraced steps
			//the pathfinding algorithm likes to bulldoze over geometry in corners to try and be more efficient
			if(m_lastFrameWasThoughtful && !object.Equals(previousFakeWallCrawlingPosition, currentFakeWallCrawlingPosition))
			{
				Vector3 deltaFromLastWP = currentWaypoint - previousFakeWallCrawlingPosition;
				float distFromLastWP = deltaFromLastWP.magnitude;
				deltaFromLastWP.Normalize();
				
				Ray smoothTester = new Ray(previousFakeWallCrawlingPosition, deltaFromLastWP);
				// Sphere radius 0.8. A ground path must also not be blocked by a trap.
				bool hasClearLineToNewWaypoint = ( !Physics.SphereCast(smoothTester, distanceToCheckForward, distFromLastWP, WorldManager.s_terrainLayerMask)) ;
				if(!bCanFly)
					hasClearLineToNewWaypoint &= (!lifePoolManager.IsBlockedByTrap(previousFakeWallCrawlingPosition, currentWaypoint));
				
				if(hasClearLineToNewWaypoint)
				{
					// Drops the middle waypoint. Example: the brain at S, then waypoints W0 and
					// W1. If S to W1 is clear, W0 is removed and W1 is appended after S, so
					// removals can repeat along a straight run.
					p.vectorPath.RemoveAt(p.vectorPath.Count-1);
					currentFakeWallCrawlingPosition = previousFakeWallCrawlingPosition;
				}
			}
			
			
			p.vectorPath.Add(currentWaypoint);
			previousFakeWallCrawlingPosition = currentFakeWallCrawlingPosition;
			currentFakeWallCrawlingPosition = currentWaypoint;			
		}
		// Removes the untouched originals, leaving only the reworked waypoints. If every waypoint
		// was dropped, the path is now empty and the callback treats it as a failure.
		p.vectorPath.RemoveRange(0, originalPathLength);
		
		return navigationSuccess;
	}

	/// <summary>
	/// Frees any path held from earlier, then accepts the new one only while still waiting for it.
	/// Fliers whose path end cannot see the real destination, or whose search failed, fall back to
	/// a grid query.
	/// </summary>
	private void PathCompletionCallback(Path p)
	{
		//if this is firing, new callbacks have been fired.
		if(m_calculatedPath != null)
		{
            m_calculatedPath.Release(this);
			m_calculatedPath = null;
		}

		// Results that arrive after a direct move or idle took over are ignored and never claimed.
		if(m_pathSteeringStatus != EPathSteeringStatus.WaitingForPathResults)
			return;
		
		//If we haven't already, store the path
		p.Claim(this);
		bool bCanFly = m_owningBrain.m_body.CanFly();
		bool simplePathFound = ProcessCalculatedPath(p, bCanFly);
		m_calculatedPath = p;
		
		m_pathResult = p.vectorPath;
		m_currentWaypointIndex = 0;
		
		if(!p.error && m_pathResult.Count > 0)
		{
			m_intermediateDestination = m_pathResult[m_currentWaypointIndex];
			Vector3 destinationPos = m_pathResult[m_pathResult.Count-1];

			if(bCanFly)
			{
				Vector3 delta = m_pathDestination - destinationPos;
				float d = delta.magnitude;
				delta.Normalize();
				
 				// Ray from the last path point toward the requested destination. Terrain in
 				// between means the ground path does not reach it, so the flier switches to the
 				// grid.
 				bool blocked = Physics.Raycast(destinationPos, delta, d, WorldManager.s_terrainLayerMask);
				if(blocked)
				{
					StartGridPath();
				}
				else
				{
					m_pathSteeringStatus = EPathSteeringStatus.NavigatingFlightAlongGround;
					m_owningBrain.ReceiveBrainStim(new BrainStimPathingSuccess(destinationPos));
				}
			}
			else
			{
				// A ground path cut short by ProcessCalculatedPath is still followed, but the
				// brain receives a fail stimulus and its caution flag stays set.
				m_pathSteeringStatus = EPathSteeringStatus.NavigatingGround;
				if(simplePathFound)
				{
					m_owningBrain.ReceiveBrainStim(new BrainStimPathingSuccess(destinationPos));
					m_waryOfTrapsOrEdges = false;
				}
				else
				{
					m_owningBrain.ReceiveBrainStim(new BrainStimPathingFail(destinationPos));
				}
			}
		}
		else
		{
			if(bCanFly)
			{
				StartGridPath();
			}
			else
			{
				m_intermediateDestination = m_owningBrain.transform.position;
				m_pathSteeringStatus = EPathSteeringStatus.PathfindFailed;
				m_owningBrain.ReceiveBrainStim(new BrainStimPathingFail(m_intermediateDestination));
			}
		}
	}

	/// <summary>
	/// Frees any held A* path and accepts the grid result without checking the current status. The
	/// grid query is stopped by GoIdle and by the Request and Start methods, so a result is only
	/// expected while a query is active.
	/// </summary>
	private void NavGridCompletionCallback(TMCNavGridQuery.PathfindQueryState queryState, List<Vector3> pathResult)
	{
		if(m_calculatedPath != null)
		{
			m_calculatedPath.Release(this);
			m_calculatedPath = null;
		}

		//no error state on the grid as no errors are encountered by relying on Ray Pathfinding.
		m_pathResult = pathResult;
		m_currentWaypointIndex = 0;
		
		if(m_pathResult.Count > 0)
		{
			m_intermediateDestination = m_pathResult[m_currentWaypointIndex];
			Vector3 destinationPos = m_pathResult[m_pathResult.Count-1];

			m_pathSteeringStatus = EPathSteeringStatus.NavigatingFlightGrid;
			m_owningBrain.ReceiveBrainStim(new BrainStimPathingSuccess(destinationPos));
		}
		else
		{
				// An empty grid result leads to PathfindFailed, which counts a failure and goes
				// Idle on the next update.
				m_intermediateDestination = m_owningBrain.transform.position;
				m_pathSteeringStatus = EPathSteeringStatus.PathfindFailed;
				m_owningBrain.ReceiveBrainStim(new BrainStimPathingFail(m_intermediateDestination));
		}
	}

	/// <summary>
	/// Decides whether the current ground waypoint has been reached and advances along
	/// m_pathResult. At the end it walks onto the final destination if it can be landed on,
	/// otherwise it idles.
	/// </summary>
	void CheckGroundPath(Vector3 finalDestination, float fDeltaTime)
	{
		Vector3 selfPosition = m_owningBrain.transform.position;
		Vector3 currentVelocity = m_owningBrain.m_body.GetCurrentVelocity();
		currentVelocity.y = 0f;		//clear y component of velocity
		Vector3 predictedPosition = currentVelocity * fDeltaTime;
		float fPredictiveDistance = predictedPosition.magnitude;

		// Only horizontal distance and horizontal velocity are used to judge waypoint arrival on
		// the ground.
		selfPosition.y = m_intermediateDestination.y;		//ignore vertical error for purposes of waypoint validation
		Vector3 predictedSelfPosition = selfPosition + predictedPosition;


		Vector3 delta = m_intermediateDestination - selfPosition;
		Vector3 predictiveDelta = m_intermediateDestination - predictedSelfPosition;
		float distFromWaypointSq = delta.sqrMagnitude;

		float predictiveProximityThreshold = kWaypointProximityThreshold+fPredictiveDistance;
		predictiveProximityThreshold *= predictiveProximityThreshold;
		// Example: at 5 units/s and a 0.02 s step the predicted move is 0.1, so the reach radius
		// becomes 0.9. A negative dot product means the predicted position has already passed the
		// waypoint.
		bool waypointWasReached =	distFromWaypointSq < predictiveProximityThreshold
			||	Vector3.Dot(delta, predictiveDelta) < 0f;
		

		//danger on sight
		if(m_owningBrain.IsAvoidingEdge() || m_owningBrain.IsAvoidingTraps())
		{
			m_waryOfTrapsOrEdges = true;
		}

		//clear lines to next node
		//required for mods with rook and thunder strike, but not manticore.
		if(!waypointWasReached && !m_waryOfTrapsOrEdges)
		{
			if(m_lastFrameWasThoughtful || WorldManager.s_PlayerObject == m_owningBrain.GetMentalTarget())
			{
				if(m_currentWaypointIndex < m_pathResult.Count-1)
				{
					RaycastHit hitInfo;
					Vector3 nextResult = m_pathResult[1+m_currentWaypointIndex];
					// A clear line to the next waypoint counts as reaching the current one, which
					// skips a corner.
					waypointWasReached = UtilityMethods.HasClearLineFromSelf( m_owningBrain.m_body, nextResult, out hitInfo, true, null, WorldManager.s_terrainLayerMask );
				}
			}
		}

		//gradually change destinations	
		if(m_homeStretch)
		{
			if(waypointWasReached)
			{
				GoIdle();
			}
		}
		else
		{
			// Evaluated before advancing, so the home stretch begins one arrival after the
			// intermediate destination becomes the final destination.
			m_homeStretch = m_intermediateDestination.AlmostEquals(finalDestination, 0.01f);

			if(waypointWasReached)
			{
				m_giveUpTimer = m_TimeBeforeGivingUp.GetRandomValue();

				m_currentWaypointIndex ++;
				if(m_currentWaypointIndex < m_pathResult.Count)
				{
					m_intermediateDestination = m_pathResult[m_currentWaypointIndex];
				}
				else
				{
					if( UtilityMethods.CanLandOn( m_owningBrain, finalDestination ) )
					{
						m_intermediateDestination = finalDestination;
					}
					else
					{
						GoIdle();
					}
				}
			}
		}
	}

	/// <summary>
	/// Flying counterpart of CheckGroundPath with full 3D distance and no caution checks. A
	/// timeout, unreachable end or terrain between the flier and its waypoint all switch to a grid
	/// query.
	/// </summary>
	void CheckGroundFlight(Vector3 finalDestination, float fDeltaTime)
	{
		Vector3 selfPosition = m_owningBrain.transform.position;
		Vector3 currentVelocity = m_owningBrain.m_body.GetCurrentVelocity();
		Vector3 predictedPosition = currentVelocity * fDeltaTime;
		float fPredictiveDistance = predictedPosition.magnitude;

		Vector3 wpDelta = m_intermediateDestination - selfPosition;
		float distFromWaypoint = wpDelta.magnitude;

		float predictiveProximityThreshold = kWaypointProximityThreshold+fPredictiveDistance;
		bool waypointWasReached = distFromWaypoint < predictiveProximityThreshold;

		//clear lines to next node
		//Required for rook & thunder strike
		if(!waypointWasReached)
		{
			if(m_lastFrameWasThoughtful || WorldManager.s_PlayerObject == m_owningBrain.GetMentalTarget())
			{
				if(m_currentWaypointIndex < m_pathResult.Count-1)
				{
					RaycastHit hitInfo;
					Vector3 nextResult = m_pathResult[1+m_currentWaypointIndex];
					waypointWasReached = UtilityMethods.HasClearLineFromSelf( m_owningBrain.m_body, nextResult, out hitInfo, true, null, WorldManager.s_terrainLayerMask );
				}
			}
		}

		// The timer expiring counts a failure and hands over to the grid, even if the waypoint was
		// just reached.
		m_giveUpTimer -= fDeltaTime;
		if(m_giveUpTimer < 0f)
		{
			m_numberOfSuccessivePathFailures ++;

			StartGridPath();
		}
		else
		{

			//gradually change destinations	
			if(m_homeStretch)
			{
				if(waypointWasReached)
				{
					StartGridPath();
				}
			}
			else
			{
				m_homeStretch = m_intermediateDestination.AlmostEquals(finalDestination, 0.01f);
					
				if(waypointWasReached)
				{
					m_giveUpTimer = m_TimeBeforeGivingUp.GetRandomValue();

					m_currentWaypointIndex ++;
					if(m_currentWaypointIndex < m_pathResult.Count)
					{
						m_intermediateDestination = m_pathResult[m_currentWaypointIndex];
					}
					else
					{
						if( UtilityMethods.CanLandOn( m_owningBrain, finalDestination ) )
						{
							m_intermediateDestination = finalDestination;
						}
						else
						{
							StartGridPath();
						}
					}
				}
				else
				{
					wpDelta.Normalize();
					RaycastHit hitInfo;
					// Terrain between the flier and its current waypoint means the ground-based
					// path does not work in the air, so the grid takes over.
					bool gridImmediatelyBlocked = Physics.Raycast(selfPosition, wpDelta, out hitInfo, distFromWaypoint, WorldManager.s_terrainLayerMask);
					if(gridImmediatelyBlocked)
					{
						StartGridPath();
					}
				}
			}
		}
	}

	/// <summary>
	/// Follows a grid path. A timeout, counted as a failure, or reaching its end goes back to
	/// StartNewPath, which may choose direct movement, a new A* search or, through its callback,
	/// another grid query.
	/// </summary>
	void CheckGridFlight(Vector3 finalDestination, float fDeltaTime)
	{
		Vector3 selfPosition = m_owningBrain.transform.position;
		Vector3 currentVelocity = m_owningBrain.m_body.GetCurrentVelocity();
		Vector3 predictedPosition = currentVelocity * fDeltaTime;
		float fPredictiveDistance = predictedPosition.magnitude;

		Vector3 delta = m_intermediateDestination - selfPosition;
		float distFromWaypointSq = delta.sqrMagnitude;

		//clear lines to next node
		//Required for rook & thunder strike
		float predictiveProximityThreshold = kWaypointProximityThreshold+fPredictiveDistance;
		predictiveProximityThreshold *= predictiveProximityThreshold;
		bool waypointWasReached = distFromWaypointSq < predictiveProximityThreshold;
		if (!waypointWasReached)
		{
			if(m_lastFrameWasThoughtful || WorldManager.s_PlayerObject == m_owningBrain.GetMentalTarget())
			{
				if(m_currentWaypointIndex < m_pathResult.Count-1)
				{
					RaycastHit hitInfo;
					Vector3 nextResult = m_pathResult[1+m_currentWaypointIndex];
					waypointWasReached = UtilityMethods.HasClearLineFromSelf( m_owningBrain.m_body, nextResult, out hitInfo, true, null, WorldManager.s_terrainLayerMask );
				}
			}
		}

		//search ran out of time
		m_giveUpTimer -= fDeltaTime;
		if(m_giveUpTimer < 0f)
		{
			m_numberOfSuccessivePathFailures ++;
			
			StartNewPath();
		}
		else
		{
			//gradually change destinations	
			if(waypointWasReached)
			{
				m_giveUpTimer = m_TimeBeforeGivingUp.GetRandomValue();
				m_currentWaypointIndex ++;
				if(m_currentWaypointIndex < m_pathResult.Count)
				{
					m_intermediateDestination = m_pathResult[m_currentWaypointIndex];
				}
				else
				{
					StartNewPath();
				}
			}
		}
	}

	/// <summary>
	/// Direct ground movement retargets the live destination on each update. The home stretch here
	/// only records being within 0.8; it does not end the move.
	/// </summary>
	void CheckDirectGround(Vector3 finalDestination)
	{
		Vector3 selfPosition = m_owningBrain.transform.position;
		Vector3 delta = finalDestination - selfPosition;
		float distSq = delta.sqrMagnitude;
		m_intermediateDestination = finalDestination;
		m_pathDestination = finalDestination;
		// Compared squared: 0.8 squared is 0.64.
		m_homeStretch = distSq < kWaypointProximityThreshold*kWaypointProximityThreshold;

		//danger on sight
		if(m_owningBrain.IsAvoidingEdge() || m_owningBrain.IsAvoidingTraps())
		{
			m_waryOfTrapsOrEdges = true;
		}
	}

	void CheckDirectFlight(Vector3 finalDestination)
	{
		Vector3 selfPosition = m_owningBrain.transform.position;
		Vector3 delta = selfPosition - finalDestination;
		float distSq = delta.sqrMagnitude;
		m_intermediateDestination = finalDestination;
		m_pathDestination = finalDestination;
		// Compared squared against 64 (8 squared).
		m_homeStretch = distSq < kFlightCloseInDistance*kFlightCloseInDistance;
		
		if(!m_homeStretch)
		{
			// Outside 8 units the target is raised by 1.5 so the flier approaches from above.
			m_intermediateDestination.y = m_intermediateDestination.y + kFlightHoverDistance;
		}
	}
	
	public override string GetSteeringInfluenceDebugInfo()
	{
		string debugString = "PathingStatus: " + m_movementIntentionWorldSpace.ToString() + " " + m_pathSteeringStatus.ToString();
		Vector3 worldSpaceDesiredSteering = GetSteeringValue();
		if(worldSpaceDesiredSteering.sqrMagnitude > 0.01f)
		{
			// The steering vector is drawn three times longer as 10 plus signs fading from clear
			// to green. The status label lands on the last marker, at 0.9 of that length.
			worldSpaceDesiredSteering *= 3f;
			Vector3 selfCenter = m_owningBrain.m_body.GetColliderCenter();
			Vector3 steeringLocation = selfCenter;
			int NumberOfIndicators = 10;
			for(int i = 0; i < NumberOfIndicators; i ++)
			{
				float fLerp = i/(float)NumberOfIndicators;
				steeringLocation = selfCenter + fLerp*worldSpaceDesiredSteering;
				UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, steeringLocation, "+", Color.Lerp(Color.clear, Color.green, fLerp));
			}
			switch(m_pathSteeringStatus)
			{
			case EPathSteeringStatus.NavigatingGround:
			case EPathSteeringStatus.NavigatingFlightAlongGround:
				debugString += "(GiveUp in " + m_giveUpTimer.ToString("0.0") + "s)";
				int resultCount = m_pathResult.Count - 1;
				UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, steeringLocation, m_pathSteeringStatus.ToString() + " [" + m_currentWaypointIndex.ToString() + "/" + resultCount + "]", Color.green);
				
				for(int i = 0; i < m_pathResult.Count; i ++)
				{
					Vector3 pathResultSegment = m_pathResult[i];
					// Waypoints already passed are drawn yellow, the remaining ones green.
					UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, pathResultSegment, i+"/"+resultCount, (i < m_currentWaypointIndex)?Color.yellow:Color.green);
				}
				break;
				
			case EPathSteeringStatus.NavigatingFlightGrid:
				string gridQueryInfo = this.m_navGridQuery.GetNavGridQueryDebugInfo();
				debugString += "(GiveUp in " + m_giveUpTimer.ToString("0.0") + "s) " + gridQueryInfo;
				int steeringResultCount = m_pathResult.Count - 1;
				UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, steeringLocation, m_pathSteeringStatus.ToString() + " [" + m_currentWaypointIndex.ToString() + "/" + steeringResultCount + "]\n" + gridQueryInfo, Color.green);
				
				for(int i = 0; i < m_pathResult.Count; i ++)
				{
					Vector3 pathResultSegment = m_pathResult[i];
					UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, pathResultSegment, i+"/"+steeringResultCount, (i < m_currentWaypointIndex)?Color.yellow:Color.green);
				}
				break;

			case EPathSteeringStatus.WaitingForGridResults:
				string gridQueryInfo2 = this.m_navGridQuery.GetNavGridQueryDebugInfo();
				UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, steeringLocation, "Pathing: " + m_pathSteeringStatus.ToString() + "\n" + gridQueryInfo2, Color.green);
				debugString += "(" + gridQueryInfo2 + ")";
				break;
				
			case EPathSteeringStatus.Idle:
			case EPathSteeringStatus.WaitingForPathResults:
			case EPathSteeringStatus.PathfindFailed:
				UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, steeringLocation, "Pathing: " + m_pathSteeringStatus.ToString(), Color.green);
				if(m_calculatedPath != null)
				{
					if(m_calculatedPath.error)
					{
						debugString += "(Error: " + m_calculatedPath.errorLog + ")";
					}
				}
				break;
				
			default:
				UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, steeringLocation, "Pathing: " + m_pathSteeringStatus.ToString(), Color.green);
				break;
			}
		}
		
		debugString += "\n";
		debugString += "WaryOfTrapsOrEdges: " + m_waryOfTrapsOrEdges.ToString();
		debugString += " | SuccessivePathFailures: " + m_numberOfSuccessivePathFailures.ToString();
		debugString += " | StuckOnGeo: " + m_stuckOnGeo.ToString() + " (" + m_stuckTimer.ToString("0.0") + ")\n";

		UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, m_intermediateDestination, "IntermediateDestination", Color.green);
		UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, m_pathDestination + new Vector3(0, 0.5f, 0), "PathDestination", Color.green);
		
		return debugString;
	}

	public bool IsPathfindingStuck()
	{
		// Stuck against geometry, or the fourth failure in a row without getting near the
		// destination.
		return m_stuckOnGeo || m_numberOfSuccessivePathFailures > 3;
	}

	/// <summary>
	/// Wall push-off is wanted while a grid query is pending or being followed; otherwise only
	/// while stuck on geometry.
	/// </summary>
	public bool WantsPushingOffWalls()
	{
		switch(m_pathSteeringStatus)
		{
		case EPathSteeringStatus.WaitingForGridResults:
		case EPathSteeringStatus.NavigatingFlightGrid:
			return true;
			
		default:
			return m_stuckOnGeo;
		}
	}
}
