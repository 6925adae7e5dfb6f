/*
 * Teleports the player, or interactable objects, when they enter this trigger. Players go either
 * to the current well through its death teleport, directly to the well's DeathTeleport point while
 * bypassing the death system, or to TeleportDestination. Interactables are sent to the player's
 * current well, or to their spawn point if they are NPC bodies. Start hides the renderers of the
 * trigger and its destination.
 */
using UnityEngine;

public class PlayerTeleport : MonoBehaviour 
{	
	public GameObject TeleportDestination;
    public bool WellTeleport = false;
    public bool m_bypassDeathSystem = false;

    // Use this for initialization
	void Start () 
	{
		// disable the Warp point renderers
		if(null != TeleportDestination && null != TeleportDestination.renderer)
		{
			TeleportDestination.renderer.enabled = false;
		}
		
		if(null != this.renderer)
		{
			this.renderer.enabled = false;
		}
	}
	
	void OnTriggerEnter(Collider other) 
	{
        Debug.Log("PlayerTeleport.OnTriggerEnter");
		if( other.gameObject == WorldManager.s_PlayerObject )
		{
			// If both flags are true, m_bypassDeathSystem wins and the direct teleport is used.
			if( WellTeleport == true && m_bypassDeathSystem == false )
			{
				WorldManager.s_PlayerObjectScript.CurrentWell.PlayerDeathTeleport(WorldManager.s_PlayerObject);
                return;
			}
            else if (m_bypassDeathSystem == true)
            {
                DirectTeleport();
                return;
            }
			// Reached only when neither well option applies. A missing destination leaves the
			// player where it is.
			if(null != TeleportDestination) 
			{
				Debug.Log("Trying to teleport to " + TeleportDestination.name);
				WorldManager.s_PlayerObject.transform.position = TeleportDestination.transform.position;
			}
		}
		else if (other.tag == "Interactable")
		{
			// Interactables move only while the player has a current well; otherwise entering this
			// trigger does nothing to them.
			WellObjectScript curWell = WorldManager.s_PlayerObjectScript.CurrentWell;
			if (null != curWell)
			{
				BodyComponentNPC body = other.gameObject.GetComponent<BodyComponentNPC>();
				if (null == body)
				{										
					// Objects without an NPC body are placed at the well's "WellDestination"
					// child, which must exist.
					other.gameObject.transform.position = curWell.transform.FindChild("WellDestination").position;
				}
				else
				{
					body.TeleportToSpawnPoint();
				}
			} 
		}
	}

    void DirectTeleport()
    {
        NPCManager npcManager = GlobalManagers.GetInstance().m_NPCManager;
        BodyComponentPlayer playerBode = WorldManager.s_PlayerBody;

        // The collider center is read before the move, so NPCs receive the point the player
        // teleports from.
        Vector3 centerPos = playerBode.GetColliderCenter();
        npcManager.BroadcastBrainStimToAllNPCs(null, new BrainStimPlayerTeleported(centerPos), centerPos);

        // Needs a current well with a DeathTeleport; position and rotation are both taken from
        // that transform.
        playerBode.TeleportBody(WorldManager.s_PlayerObjectScript.CurrentWell.DeathTeleport.transform.position, WorldManager.s_PlayerObjectScript.CurrentWell.DeathTeleport.transform.rotation, true, true);
        npcManager.ResetLivingCreatures();
    }
}
