/*
 * Debug script that strips the player back: RunScript hides the ColorMesh renderer cached in Start
 * and turns off spray, inspect, inventory, waypoint tool and ghost sight.
 */
using UnityEngine;

public class DebugStartConditions : DebugScripts
{
	private GameObject PlayerColor;
	
	public override void Start () 
	{
		base.Start();
		
		PlayerColor = GameObject.Find("Player").transform.FindChild("ColorMesh").gameObject;
	}
	
	public override void RunScript() 
	{
		PlayerColor.renderer.enabled = false;
		WorldManager.s_playerInventory.m_playerCanSpray = false;
		WorldManager.s_playerInventory.m_playerCanInspect = false;
		WorldManager.s_playerInventory.m_playerInventoryEnabled = false;
		WorldManager.s_playerInventory.m_playerHasWaypointTool = false;
		WorldManager.s_playerInventory.m_playerCanSeeGhosts = false;
	}
}
