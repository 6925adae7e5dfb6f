/*
 * Holds a list of member objects and a light position kept as a running average of member
 * positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class LifeLightGroup
{
	private List<GameObject> m_MemberGlobs = new List<GameObject>();
	private Vector3 m_LightPosition = Vector3.zero;
	
	public LifeLightGroup(){}
	
	private Vector3 UpdateLightPosition(Vector3 newPosition)
	{
		// This assumes the new member is already counted: with 3 members and an old mean of
		// (2,0,0), adding (8,0,0) gives ((4,0,0)+(8,0,0))/3 = (4,0,0).
		Vector3 weightedPosition = m_LightPosition * (m_MemberGlobs.Count - 1);
		return (weightedPosition + newPosition) / m_MemberGlobs.Count;
	}
	
	private void RegisterNewGlob(GameObject newGlob)
	{
	}
}
