/*
 * A group kind named Everything whose membership test accepts every candidate, null included.
 */
using UnityEngine;

public class GroupIDEverything : GroupID
{

	public GroupIDEverything()
	{
		m_groupName			= "Everything";
		m_groupNamePlural	= "Everything";
	}

	public override bool IsCandidateWithinThisGroup( GroupID testCandidateID )
	{
		//Everything equals everything
		return true;
	}
}
