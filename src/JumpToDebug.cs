/*
 * Triggered by its type name, moves the Player object cached in Start to Destination's position.
 */
using UnityEngine;

public class JumpToDebug : DebugScripts
{
	private GameObject Player;
	public Transform Destination;
	
	public override void Start () 
	{
		base.Start();
		
		Player = GameObject.Find("Player");
	}
	
	public override void RunScript() 
	{
		base.RunScript();
		Player.transform.position = Destination.position;
	}
}
