/*
 * Debug script that sets the assigned PlayerColor transform's local scale to the Scale vector.
 */
using UnityEngine;

public class ScaleColor : DebugScripts
{
	public Transform PlayerColor;
	public Vector3 Scale;

	public override void Start () 
	{
		base.Start();
	}
	
	public override void RunScript() 
	{
		base.RunScript();
		PlayerColor.localScale = Scale;
	}
}
