using UnityEngine;

/// <summary>
/// Ally or enemy slot holding a GroupID; CreatureEdit buttons sit on the inspected creature,
/// ViewOnly ones stand for the player's inventory.
/// </summary>
public class MC_GUIButton_ID : MC_GUIButton
{
	// cached player script of the creature being inspected
	BehaviorComCreature m_inspectedCreatureBehaviors;
	
	public void InitializeID(string text, Transform inTransform, Object ID, MC_GUIButton.ButtonContext owner, bool isEnemy, float size)
	{
		// put it in the game world
		base.Initialize(text, inTransform, owner, ID, size);
		this.bEnemyButton = isEnemy;
			
		// Use the creature currently being inspected
		m_inspectedCreatureBehaviors = MindSpaceUIManager.m_InspectedBehaviors as BehaviorComCreature;
	}
	
	public static MC_GUIButton_ID SpawnIDButton(string text, Transform inTransform, Object ID, MC_GUIButton.ButtonContext owner, bool isEnemy, float size)
	{
		GameObject newObject = new GameObject(text);
		newObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		newObject.transform.position = inTransform.position;
		newObject.transform.rotation = inTransform.rotation;
		MC_GUIButton_ID newButton = newObject.AddComponent<MC_GUIButton_ID>();
		
		newButton.InitializeID(text, inTransform, ID, owner, isEnemy, size);
		return newButton;
	}
	
	void Update()
	{
		if (null != this.m_Data &&
		     IsHighlighted())
		{
			GlobalManagers.GetInstance().m_screenManager.SetStatusMsg((this.m_Data as GroupID).GetLocalizedTooltip(), 0.25f, gameObject);
		}
	}
	
	public override void OnFlyIn()
	{
		SetTrayRegistration();
		
		// Creature-edit trays get a helper text that adds no "nothing" entry.
		bool bAddNothing = (this.m_buttonContext == MC_GUIButton.ButtonContext.CreatureEdit);
		AddHelperText(bAddNothing);
		
		MakePlayerTray(this, GetScreenCornerPos());
	}
	
	public override void OnFlyOut()
	{
		switch (this.m_buttonContext)
		{
			case MC_GUIButton.ButtonContext.CreatureEdit:
				MindSpaceUIManager.RefreshCreatureDisplay();
				break;
			
			case MC_GUIButton.ButtonContext.ViewOnly:
				MindSpaceUIManager.BuildPlayerInventory();
				break;
		}
	}
	
	public override void MakePlayerTray(MC_GUIButton sourceButton, Vector3 startPosition)
	{
		if (MC_GUIButton.ButtonContext.ViewOnly == this.m_buttonContext)
		{
			// We know that the player fired a view-button, so we don't actually want to spawn
			// an id-button
			sourceButton = null;
			HideButton();
			// Moves the tray two units left to fill the space freed by the hidden view button.
			startPosition.x -= 2.0f;
		}
		
		WorldManager.s_playerInventory.BuildMindspaceIDTray(sourceButton,
		                                                    startPosition, 
		                                                    MindSpaceUIManager.kTrayTextSize, 
		                                                    bEnemyButton);
	}
	
	public override void SetData(string newString, UnityEngine.Object newData)
	{
		GroupID newGroupID = newData as GroupID;
		
		// ViewOnly and a GroupID: the item leaves the creature and goes back into the player
		// inventory.
		if (MC_GUIButton.ButtonContext.ViewOnly == m_buttonContext &&
		    null != newGroupID)
		{
			// In this case, an ally or enemy button has been clicked and just flown away
			// This can only happen if a button already exists on the target creature
			// So we can safely "remove" this from the creaturescript 
			if (null != this.m_inspectedCreatureBehaviors)
			{
				// so now move the data into the player inventory
				WorldManager.s_playerInventory.AddGroupIDToInventory(newGroupID, true);
                
				// bEnemyButton picks which list of the creature changes, so ally and enemy data
				// never mix.
				if (bEnemyButton)
				{
					this.m_inspectedCreatureBehaviors.RemoveEnemy(newGroupID, true);

				}
				else
				{
					this.m_inspectedCreatureBehaviors.RemoveAlly(newGroupID, true);
				}
			}
			
		}
		else if((null != newGroupID) &&
		   (MC_GUIButton.ButtonContext.CreatureEdit == this.m_buttonContext))
		{
			// In this case, we're on a full creature sheet so the only thing that
			// could have flown away an id button is an emptynamebutton
			// therefore we need to add the name button's data to the creature script
			if (bEnemyButton)
			{
				this.m_inspectedCreatureBehaviors.AddEnemy(newGroupID, true);
			}
			else
			{
				this.m_inspectedCreatureBehaviors.AddAlly(newGroupID, true);
			}
		}
		
		m_Text.text = newString;
		// A null GroupID is still stored, which empties the slot.
		this.m_Data = newGroupID;
	}
	
	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		// in the view-only button case, we shouldn't be able to click on this
		// shouldn't get here, but just in case...
		if (MC_GUIButton.ButtonContext.ViewOnly == this.m_buttonContext)
		{
			return;
		}
		
		// this functions as a call to SwapData()
		SwapData(currentlyEditedButton);
		
		FXManager.PlayEffect (gameObject, TMC_UtilityFX.MINDSPACE_SWITCH_SFX);
	}
	
	public override void SwapData(MC_GUIButton creatureButton)
	{
		// Only used in the PlayerOwned branch, where the creature button is taken to be an ID button.
		MC_GUIButton_ID otherAsID = creatureButton as MC_GUIButton_ID;
		
		
		// if we're a player-owned tray button, we want to make the buttons "swap", but in reverse		
		// so we calculate the calling button....
		MC_GUIButton thisButton = this;
		
		// ...and override the logic of the swapper
		if (MC_GUIButton.ButtonContext.PlayerOwned == this.m_buttonContext)
		{
			// make the "hidden" button be the caller (which also means that if
			// this needs to do anything special depending on our calling button type,
			// it won't crap out)
			thisButton = creatureButton;
			
			// set the data from their data
			GroupID newGroupID = creatureButton.m_Data as GroupID;
			
			// and now use this button's text fields as a GroupID template
			GroupID oldGroupID = this.m_Data as GroupID;
			
			// player
			if (otherAsID.bEnemyButton)
			{
				// you no longer dislike it!
				WorldManager.s_playerInventory.AddGroupIDToInventory(newGroupID, true);
				
                m_inspectedCreatureBehaviors.RemoveEnemy(newGroupID, true);
				if (null != oldGroupID)
				{
					m_inspectedCreatureBehaviors.AddEnemy(oldGroupID, true);
				}
			}
			else
			{
				// you no longer like it!
				WorldManager.s_playerInventory.AddGroupIDToInventory(newGroupID, true);
				
                m_inspectedCreatureBehaviors.RemoveAlly(newGroupID, true);
				if (null != oldGroupID)
				{
					m_inspectedCreatureBehaviors.AddAlly(oldGroupID, true);
				}
			}
			
			// swap data like normal, but using the name button as the source instead of the data button as the source
			// this is the inverse of the swap commands as well!
			creatureButton.m_Data = oldGroupID;
			// The creature button shows the inventory item that was swapped in, or the "nothing"
			// label.
			creatureButton.m_Text.text = (null == oldGroupID) ? TMCStrings.LABEL_NOTHING : oldGroupID.GetLocalizedGroupName();
		}

		// from then on the action is the same as normal
		else if (this.m_buttonContext == MC_GUIButton.ButtonContext.CreatureEdit)
		{
			//creature
			if(null == this.m_Data)
			{
				// An empty slot has nothing to give back, so the tray is not refreshed either.
				return;
			}
			GroupID newGroupID = this.m_Data as GroupID;
			
			// creature
			WorldManager.s_playerInventory.AddGroupIDToInventory(newGroupID, true);
			
			if (this.bEnemyButton)
			{
                m_inspectedCreatureBehaviors.RemoveEnemy(newGroupID, true);
			}
			else
			{
                m_inspectedCreatureBehaviors.RemoveAlly(newGroupID, true);
			}
			
			// null out this button's data; code for spawning tray is in this object's ButtonClicked()
			creatureButton.m_Text.text = TMCStrings.LABEL_NOTHING;
			creatureButton.m_Data = null;
		}
		
		// Tray registration must be set before the refresh, which uses the shared input's screen
		// corner.
		MC_GUIInput.m_MCGUInput_Instance.SetTrayRegistration();
		
		// refresh the tray with the new data
		RefreshPlayerTray(thisButton, MC_GUIInput.m_MCGUInput_Instance.GetScreenCornerPos());
	}
}
