/*
 * Runs the player's death-and-revive cycle: CheckLife compares the player body's health with the
 * ghosted flag and calls Die or Revive. Die turns the player into a ghost and moves the hands and
 * the player object to ghost layers. Outside of save restoring, it also notifies body and FSM
 * listeners, sends the player back to the current well or resets creatures, and later moves life
 * to the well. Revive undoes the layers and flag and sends the matching notifications.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PlayerObjectScript : InteractableObjectScript 
{
	public WellObjectScript CurrentWell;
	public GameObject cleaner;
	private GameObject m_hands;
	private GameObject m_handMesh;
	
	public override void InitAwake() 
	{
		// Loads the "GlobalInfo" prefab from Resources and instantiates one copy on each call.
		GameObject go = Resources.Load("GlobalInfo", typeof(GameObject)) as GameObject;
		Instantiate(go);
		
		m_hands = GameObject.FindGameObjectWithTag("Hands");
		if (m_hands != null)
		{
			// Needs a "Line04" child under the object tagged Hands, or the renderer access fails.
			// The overlay value is written to the shared material, so every renderer using that
			// material sees it.
			Renderer handrenderer = m_hands.transform.FindChild("Line04").renderer;
			m_handMesh = handrenderer.gameObject;		
			handrenderer.sharedMaterial.SetFloat("_OverlayMask", -5.0f);
		}
	}

	public override void CheckLife()
	{
        int currentHealth = WorldManager.s_PlayerBody.GetCurrentHealth();

		// Health at or below zero always goes to Die, whose isGhosted guard makes repeat calls
		// harmless. Revive happens only when a ghosted player has health above zero again.
		if(currentHealth <= 0)
		{
			Debug.Log(this.gameObject + "Died");
			Die();
		}
		else if(isGhosted && currentHealth > 0)
        {
             Revive();
        }
	}
	
	public override void Die()
	{
        // The guard makes Die run once per death, until Revive clears isGhosted.
        if (isGhosted)
        {
            return;
        }

        base.Die();

        // Health is forced to 0, so a later CheckLife will not revive the player until something
        // else raises it.
        WorldManager.s_PlayerBody.SetCurrentHealth( 0);
		isGhosted = true;
		
		PlayerFunctions playFunScript = WorldManager.s_PlayerFunctionsScript;
		if(playFunScript.heldObject != null)
		{
			playFunScript.DropObject();
		}
		
        if (m_hands != null)
		{
			m_hands.layer = WorldManager.s_ghostLayer;
			m_handMesh.layer = WorldManager.s_ghostLayer;
		}
		
        this.gameObject.layer = WorldManager.s_playerGhostLayer;

        // When a scene is being restored from a save, only the state changes above are applied. No
        // events, teleport or life transfer happen, so a restored ghost stays in place.
        bool restoringFromSave = GlobalManagers.GetInstance().m_SaveLoadManager.IsRestoringSceneFromSaveFile();
        if (!restoringFromSave)
        {
            WorldManager.s_PlayerBody.TriggerPlaymakerBodyEvent(PlaymakerBodyEventType.Ghosted); 
            
            if (null != MyFSMs)
            {
                for (int i = 0, count = MyFSMs.Length; i < count; ++i)
                {
                    MyFSMs[i].Fsm.Event("PlayerIsGhosted");
                }
            }

            bool bAlreadySprayingIntoAWell = playFunScript.m_isCurrentlySprayingIntoAWell;
            // If the player is already spraying into a well, neither the creature reset nor the
            // well teleport runs.
            if (!bAlreadySprayingIntoAWell)
            {
                if (null == CurrentWell)
                {
                    GlobalManagers.GetInstance().m_NPCManager.ResetLivingCreatures();
                }
                else
                {
                    // reset player to well position
                    CurrentWell.PlayerDeathTeleport(this.gameObject);
                }
            }

            // Started only when not restoring, after the teleport above.
            StartCoroutine(MoveBloodToWell());
        }


    }
    
    public override void Revive()
	{
		base.Revive();
		
		// Revive has no save-restore check, so its events are sent even during a restore.
		isGhosted = false;

        BodyComponent m_body = this.gameObject.GetComponent<BodyComponent>();
        m_body.TriggerPlaymakerBodyEvent(PlaymakerBodyEventType.Revive); 

        if (m_hands != null)
        {
            m_hands.layer = WorldManager.s_defaultLayer;
            m_handMesh.layer = WorldManager.s_defaultLayer;
        }

        this.gameObject.layer = WorldManager.s_defaultLayer;

        if (null != MyFSMs)
        {
            for (int i = 0, count = MyFSMs.Length; i < count; ++i)
            {
                MyFSMs[i].Fsm.Event("PlayerNotGhosted");
            }
        }
	}
	
	public IEnumerator MoveBloodToWell()
	{		
		// The wait uses real time, so 0.2 seconds pass even when the game's time scale changes.
		yield return UtilityMethods.WaitForRealtimeSeconds(this, 0.2f);
				
		GlobalManagers.GetInstance().m_LifePoolManager.SendAllLifeToWell();
		
		if(null != CurrentWell)
		{
			// Lets the well react to the life it just received.
			CurrentWell.CheckLife();	
		}
	}
}
