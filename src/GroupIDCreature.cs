/*
 * Defines the creature group kind, whose constructor replaces the base default names, and carries
 * a list of further creature group references.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroupIDCreature : GroupID
{

	[Tooltip("These are other IDs that allow non-reciprocal groupthink mastering, like baby being master to guards but not the other way around")]
	public List< GroupIDCreature > m_extraGroupThinkMasters = new List< GroupIDCreature >();


	public GroupIDCreature()
	{
		m_groupName			= "Creature";
		m_groupNamePlural	= "Creatures";
	}
}
