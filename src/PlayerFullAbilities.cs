/*
 * Debug script that sets back to true the five player inventory flags DebugStartConditions clears,
 * leaving the ColorMesh renderer it hides untouched.
 */
using UnityEngine;

public class PlayerFullAbilities : DebugScripts
{
	public override void Start () 
	{
		base.Start();
	}
	
	public override void RunScript() 
	{
		base.RunScript();
		WorldManager.s_playerInventory.m_playerCanInspect = true;
		WorldManager.s_playerInventory.m_playerCanSpray = true;
		WorldManager.s_playerInventory.m_playerInventoryEnabled = true;
		WorldManager.s_playerInventory.m_playerHasWaypointTool = true;
		WorldManager.s_playerInventory.m_playerCanSeeGhosts = true;
	}
}
