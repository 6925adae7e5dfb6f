/*
 * Hides a target renderer while an object named Player is inside this trigger and shows it again
 * on exit.
 */
using UnityEngine;

public class DisableVisibilityVolume : MonoBehaviour {
    public Renderer m_RenderToDisable;

	// contingency in case we lose trigger enter/exit events
	[System.NonSerialized]
	private bool m_playerIsInsideMe = false;

	
	private void OnTriggerEnter(Collider other) {
        if(other.name == "Player" && null != m_RenderToDisable){
			m_playerIsInsideMe = true;
            m_RenderToDisable.enabled = false;
        }
    }
    
    
    private void OnTriggerExit(Collider other) {
        if(other.name == "Player" && null != m_RenderToDisable){			
			m_playerIsInsideMe = false;
            m_RenderToDisable.enabled = true;
        }
    }

	private void Update()
	{
		// Runs every frame but acts only while the flag set in OnTriggerEnter is on, taking the
		// exit path once the player's collider is disabled.
		if(m_playerIsInsideMe && WorldManager.s_PlayerBody.collider && !WorldManager.s_PlayerBody.collider.enabled){
			OnTriggerExit(WorldManager.s_PlayerBody.collider);
		}
	}
}
