using UnityEngine;

/// <summary>
/// Keeps an LOD group at level 1 until the player stands in this trigger, then forces level 0.
/// </summary>
public class ForceLOD : MonoBehaviour
{
	public LODGroup m_lodToControl;
	[System.NonSerialized]
	private bool m_playerIsInsideMe = false;

	private void Start()
	{
		m_lodToControl.ForceLOD(1);
	}
	
	void OnTriggerEnter (Collider other)
	{
		// Compared against the player object, so other colliders never change the LOD.
		if(other.gameObject == WorldManager.s_PlayerObject) // will be triggered by the capsule collision hull only
		{
			m_playerIsInsideMe = true;
			m_lodToControl.ForceLOD(0);
		}
	}
	
	void OnTriggerExit (Collider other)
	{
		if(other.gameObject == WorldManager.s_PlayerObject)
		{
			m_playerIsInsideMe = false;
			m_lodToControl.ForceLOD(1);
		}
	}

	private void Update()
	{
		// With the player collider disabled no exit event arrives, so the exit is forced here to
		// return to level 1.
		if(m_playerIsInsideMe)
		{
			// I'm realizing that this is needed since the trigger won't be enabled when crouching in a ventilation system.  I mean to fix that, but, this never hurt anything....
			if((null != WorldManager.s_PlayerBody.collider) && !WorldManager.s_PlayerBody.collider.enabled)
			{
				OnTriggerExit(WorldManager.s_PlayerBody.collider);
			}
		}
	}
}
