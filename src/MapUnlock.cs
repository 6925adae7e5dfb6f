/*
 * Unlocks m_AreaToUnlock on the player's map when an object named "Player" enters the trigger.
 */
using UnityEngine;

public class MapUnlock : MonoBehaviour
{
	public MapArea m_AreaToUnlock;

	protected bool m_Tripped;

	private void OnTriggerEnter(Collider other)
	{
		if (!(other.name != "Player") && !m_Tripped)
		{
			GlobalManagers.GetInstance().m_MapManager.m_PlayerMap.UnlockMapArea(m_AreaToUnlock);
		}
	}
}
