/*
 * Debug script that returns the Player object, found in Start, to the StartPosition transform's
 * position.
 */
using UnityEngine;

public class StartGame : DebugScripts
{
	private GameObject player;
	public Transform StartPosition;
	
	public override void Start () 
	{
		base.Start();
		player = GameObject.Find("Player");
	}

	public override void RunScript() 
	{
		base.RunScript();
		player.transform.position = StartPosition.position;
	}
}
