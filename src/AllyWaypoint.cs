using UnityEngine;
using System;

/// <summary>
/// One placed route marker that grows in, draws an arc to its next marker, and shrinks out before
/// going back to its pool.
/// </summary>
public class AllyWaypoint : MonoBehaviour
{
	private const int kLineVertexCount = 8;
	private const float kPrevisScale = 0.25f;
	private const float kFullScale = 0.5f;

	///////////////////////////////////////////////////////////////////////////////
	///// waypoint state
	///////////////////////////////////////////////////////////////////////////////
	private enum WaypointState: int
	{
		GrowingIn,
		Displaying,
		ShrinkingOut
	};
	[NonSerialized]
	private AllyWaypoint.WaypointState m_waypointState;

	///////////////////////////////////////////////////////////////////////////////
	///// basic members
	///////////////////////////////////////////////////////////////////////////////
	[NonSerialized]
	public AllyWaypoint m_previousWaypoint;

	[NonSerialized]
	public AllyWaypoint m_nextWaypoint;

	[NonSerialized]
	private AllyWaypoint m_connectedWaypoint;

	///////////////////////////////////////////////////////////////////////////////
	///// basic components
	///////////////////////////////////////////////////////////////////////////////
	[NonSerialized]
	private LineRenderer m_directionalLine;

	///////////////////////////////////////////////////////////////////////////////
	///// animation members
	///////////////////////////////////////////////////////////////////////////////
	[NonSerialized]
	private float m_pulseScale;

	[NonSerialized]
	private IPool<GameObject> m_applePool;

	///////////////////////////////////////////////////////////////////////////////
	///// parent / child
	///////////////////////////////////////////////////////////////////////////////
	public void OnAllyWaypointAdd(IPool<GameObject> applePool, AllyWaypoint previous, BoxCollider boxCollider)
	{
		// hold on to the apple that spawned me
		m_applePool = applePool;

		// reset the animation state
		m_pulseScale = kPrevisScale;
		transform.localScale = new Vector3(m_pulseScale, m_pulseScale, m_pulseScale);
		m_waypointState = WaypointState.GrowingIn;

		// set the previous
		if (null != previous)
		{
			// Waypoints may only be appended; inserting after a linked node would lose its
			// successor.
			UtilityMethods.Assert(null == previous.m_nextWaypoint, "AllyWaypoints are assumed to always be added to the end of a route", gameObject);
			previous.m_nextWaypoint = this;
		}
		m_previousWaypoint = previous;
		m_nextWaypoint = null;

		// activate the renderer
		gameObject.SetActive(true);

		if (null != boxCollider)
		{
			// Parenting to the box lets the marker move with that object; it is unparented before
			// being pooled.
			transform.SetParent(boxCollider.transform);
		}

		// create the directional line if it doesn't exist
		if (null == m_directionalLine)
		{
			// The beam is made once and kept across pool reuse, so reused markers don't create
			// extra lines.
			m_directionalLine = Instantiate(GlobalManagers.GetInstance().m_NPCManager.m_allyWaypointBeam) as LineRenderer;
			m_directionalLine.enabled = false;
		}
	}
	
	public Vector3 GetSuggestedDestination()
	{
		Vector3 suggested = transform.rotation * Vector3.forward;
		
		// adjust the distance.  if it's upwards, multiply by a variable amount towards 1.0f.  if downwards, multiply by a fixed amount so they can all reach it
		float yComponent = suggested.y;
		// Upward aims shorten the reach from 3 toward 1 as the heading turns vertical, e.g. y=0.5
		// gives 2 units; level or downward aims always use 3.
		if (yComponent > 0.0f)
		{
			suggested *= Mathf.Lerp(3.0f, 1.0f, yComponent);
		}
		else
		{
			suggested *= 3.0f;
		}
		
		suggested = transform.position + suggested;
		
		return suggested;
	}

	public void OnAllyWaypointRemoval()
	{
		// link the endpoints of these two waypoints together
		if (null != m_previousWaypoint)
		{
			m_previousWaypoint.m_nextWaypoint = m_nextWaypoint;
		}
		if (null != m_nextWaypoint)
		{
			m_nextWaypoint.m_previousWaypoint = m_previousWaypoint;
		}
		m_previousWaypoint = null;
		m_nextWaypoint = null;

		// dissappear next update
		m_directionalLine.enabled = false;
		m_waypointState = WaypointState.ShrinkingOut;
	}

	///////////////////////////////////////////////////////////////////////////////
	///// unity functions
	///////////////////////////////////////////////////////////////////////////////
	private void Update()
	{
		float realTimeDelta = UtilityMethods.GetSafeDeltaRealTime();
		switch (m_waypointState)
		{
		case WaypointState.GrowingIn:
			UpdateDirectionalLine();
			UpdateGrowingIn(realTimeDelta);
			break;

		case WaypointState.Displaying:
			UpdateDirectionalLine();
			UpdateDisplaying(realTimeDelta);
			break;

		case WaypointState.ShrinkingOut:
			UpdateShrinkingOut(realTimeDelta);
			break;
		}
	}

	private void UpdateDirectionalLine()
	{
		// if the line to the next waypoint is different, update the line ends
		if (m_connectedWaypoint != m_nextWaypoint)
		{
			m_connectedWaypoint = m_nextWaypoint;
			bool displayLine = (null != m_nextWaypoint);
			m_directionalLine.enabled = displayLine;
			if (displayLine)
			{
				TMC_UtilityFX.UpdateVerticalArc(ref m_directionalLine, 5.0f, transform.position, m_nextWaypoint.transform.position, kLineVertexCount);
			}
		}
	}

	private void UpdateGrowingIn(float deltaSeconds)
	{
		// update the scale - ASSUMPTION: I'm starting at kPrevisScale and going to kFullScale
		m_pulseScale += deltaSeconds;

		// switch state
		if (m_pulseScale > kFullScale)
		{
			m_pulseScale = kFullScale;
			m_waypointState = WaypointState.Displaying;
		}

		// update the transform
		transform.localScale = new Vector3(m_pulseScale, m_pulseScale, m_pulseScale);
	}

	private void UpdateDisplaying(float deltaSeconds)
	{
	}

	private void UpdateShrinkingOut(float deltaSeconds)
	{
		// update the scale - ASSUMPTION: I'm starting at 0.5f and going to 0.0f
		m_pulseScale -= deltaSeconds;

		// switch state
		if (m_pulseScale < 0.0f)
		{
			m_pulseScale = 0.0f;
			
			transform.SetParent (null);
			gameObject.SetActive(false);
			m_applePool.Return(gameObject);
		}
		else
		{
			// update the transform
			transform.localScale = new Vector3(m_pulseScale, m_pulseScale, m_pulseScale);
		}
	}
}
