/*
 * One placed trap: a circular area that can take life from the player when added, blocks
 * pathfinding through a pooled NavmeshCut and plays a sound. On removal it gives its life back to
 * the player, and any remainder goes to the shared reserve. OnTrapAdd must come before
 * OnTrapRemove, because removal uses the blocker that adding fetches. m_GridObject must be
 * assigned before either call.
 */
using UnityEngine;
using Pathfinding;

public class TrapObject 
{
	public Vector3 m_TrapLocation;
	public Vector3 m_averageNormal;
	public Vector3 m_exactNormal;
	public float m_TrapRadius;
	public GameObject m_GridObject;
	public int m_TrapHealth;
	
	private NavmeshCut m_pathBlocker;
	private SECTR_AudioCueInstance m_trapLoopAudioInstance;
	
	
	public TrapObject( Vector3 position, Vector3 averageNormal, Vector3 exactNormal, float radius, int trapHealth )
	{	
		m_TrapLocation = position;
		m_averageNormal = averageNormal;
		m_exactNormal = exactNormal;
		m_TrapRadius = radius;
		m_TrapHealth = trapHealth;
	}
	
	
	public void OnTrapAdd( LifePoolManager lpm, PlayerObjectScript trapAdder )
	{
		// Give life to the trap by taking it from the player if applicable
		if (null != trapAdder)
		{
			BodyComponentPlayer body = WorldManager.s_PlayerBody;
			body.RemoveLife( m_TrapHealth );
		}

		GameObject pathBlocker = lpm.m_BlockerPool.Get();
		pathBlocker.transform.position = m_TrapLocation;
		pathBlocker.transform.parent = m_GridObject.transform;
		
		m_pathBlocker = pathBlocker.GetComponent<NavmeshCut>();
		m_pathBlocker.circleRadius = m_TrapRadius;
		m_pathBlocker.enabled = true;
		
			
		GlobalManagers gms = GlobalManagers.GetInstance();
		gms.m_WorldManager.InduceTrapActivationCheck();

		TMCConfigAudio audioConfig = gms.m_globalInfoComponent.m_audioConfigPrefab;
		// The rise section sound will take care of itself, but we need to start the loop
		// when the actual rise FX starts
		m_trapLoopAudioInstance = 
		SECTR_AudioSystem.Play( audioConfig.m_trapLoopCue, m_GridObject.transform, Vector3.zero, true );
	}
	
	
	public void OnTrapRemove( LifePoolManager lpm, PlayerObjectScript trapRemover )
	{
		// Stop playing loop
		// The fall sound will take care of itself.
		if (m_trapLoopAudioInstance)
		{
			m_trapLoopAudioInstance.Stop(false);
		}

		int excessLife = m_TrapHealth;
		if (null != trapRemover)
		{
			BodyComponentPlayer body = WorldManager.s_PlayerBody;
			// Only the missing health goes to the player. For example, trap health 20 with max 100
			// and current 90 gives room 10, so 10 is added to the player and 10 goes to the
			// reserve. Without a remover, all 20 go to the reserve.
			int roomForLife = body.GetMaxHealth() - body.GetCurrentHealth();
			int addedToPlayer = Mathf.Min( excessLife, roomForLife );
			if (addedToPlayer > 0)
			{
				excessLife -= addedToPlayer;
				body.AddLife( addedToPlayer );
				trapRemover.CheckLife();
			}
		}

		if (excessLife > 0)
		{
			lpm.AddCollectiveLifeReserve( excessLife );
		}

		m_TrapHealth = 0;
		// The blocker is disabled, shrunk to radius zero, detached and given ForceUpdate before it
		// goes back to the pool, so the cut no longer applies at this spot.
		m_pathBlocker.enabled = false;
		m_pathBlocker.circleRadius = 0.0f;
		m_pathBlocker.transform.parent = null;
		m_pathBlocker.ForceUpdate();
		lpm.m_BlockerPool.Return(m_pathBlocker.gameObject);
		m_pathBlocker = null;
		lpm.m_CleanupPositions.Add (m_TrapLocation);
		GlobalManagers.GetInstance().m_WorldManager.InduceTrapDeactivationCheck();	
	}
	
	
	public bool IsWithinTrapRange( Vector3 bodyPosition )
	{
		Vector3 trapFlatToLogicBody = bodyPosition - m_TrapLocation;
		// Comparing squared lengths avoids a square root, using the full 3D offset. A point
		// exactly on the radius counts as outside. For example, radius 2 and offset (1,1,1) give 3
		// < 4, so the point is inside.
		bool isWithinDistance = trapFlatToLogicBody.sqrMagnitude < UtilityMethods.Square( m_TrapRadius );
		return isWithinDistance;
	}
}
