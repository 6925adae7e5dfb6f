using UnityEngine;

/// <summary>
/// Movement slot: a creature holds at most one MovementData, so swaps replace it instead of adding
/// to a list.
/// </summary>
public class MC_GUIButton_Movement : MC_GUIButton
{
	// cached player script of the creature being inspected
	BehaviorComCreature m_inspectedCreatureBehaviors;
	
	public void InitializeMove(string text, Transform inTransform, Object movement, MC_GUIButton.ButtonContext owner, float size)
	{
		// put it in the game world
		base.Initialize(text, inTransform, owner, movement, size);
			
		// Use the creature currently being inspected
		this.m_inspectedCreatureBehaviors = MindSpaceUIManager.m_InspectedBehaviors as BehaviorComCreature;
	}
	
	public static MC_GUIButton_Movement SpawnMovementButton(string text, Transform inTransform, Object movement, MC_GUIButton.ButtonContext owner, float size)
	{
		GameObject newObject = new GameObject(text);
		newObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		newObject.transform.position = inTransform.position;
		newObject.transform.rotation = inTransform.rotation;
		MC_GUIButton_Movement newButton = newObject.AddComponent<MC_GUIButton_Movement>();
		
		newButton.InitializeMove(text, inTransform, movement, owner, size);
		return newButton;
	}
	
	void Update()
	{
		if (null != this.m_Data &&
			IsHighlighted())
		{
			GlobalManagers.GetInstance().m_screenManager.SetStatusMsg((this.m_Data as MovementData).GetLocalizedTooltip(), 0.25f, gameObject);
		}
	}
	
	public override void OnFlyIn()
	{
		SetTrayRegistration();
		
		bool bAddNothing = (this.m_buttonContext == MC_GUIButton.ButtonContext.CreatureEdit);
		AddHelperText(bAddNothing);
		
		MakePlayerTray(this, GetScreenCornerPos());
	}
	
	public override void OnFlyOut()
	{
		// The tray is cleared before the display is rebuilt, so a movement tray is not left on
		// screen.
		MindSpaceUIManager.ClearPlayerTray();
		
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
			// a movement-button
			sourceButton = null;
			HideButton();
			// Moves the tray two units left into the space freed by the hidden view button.
			startPosition.x -= 2.0f;
		}
		
		WorldManager.s_playerInventory.BuildMindspaceMovementTray(sourceButton,
		                                                          startPosition, 
		                                                          MindSpaceUIManager.kTrayTextSize);
	}
	
	public override void SetData(string newString, UnityEngine.Object newData)
	{
		MovementData newMovement = newData as MovementData;
		
		// ViewOnly: the creature's movement goes back into the inventory; the creature itself is
		// not changed here.
		if (MC_GUIButton.ButtonContext.ViewOnly == m_buttonContext &&
		    null != newMovement)
		{
			// In this case, a creature button has been clicked and just flown away
			// This can only happen if a button already exists on the target creature
			// So we can safely "remove" this from the creaturescript 
			WorldManager.s_playerInventory.AddMovementToInventory(newMovement, true);
			
		}
		else if(MC_GUIButton.ButtonContext.CreatureEdit == this.m_buttonContext)
		{
			// In this case, we're on a full creature sheet so the only thing that
			// could have flown away a movement button is an emptynamebutton
			// therefore we need to add the name button's data to the creature script
			this.m_inspectedCreatureBehaviors.SetMovement(newMovement, true);
			
			// ...and removing it from my inventory, if it is actually in there
			WorldManager.s_playerInventory.RemoveMovementFromInventory(newMovement, true);
		}
		
		m_Text.text = newString;
		this.m_Data = newMovement;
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
			
			// set the data
			MovementData newMovement = creatureButton.m_Data as MovementData;
			// An empty creature slot puts nothing into the inventory.
			if (null != newMovement)
			{
				WorldManager.s_playerInventory.AddMovementToInventory(newMovement, true);
			}
			
			MovementData oldMovement = this.m_Data as MovementData;
			// Called even when oldMovement is null; this relies on RemoveMovementFromInventory
			// accepting null.
			WorldManager.s_playerInventory.RemoveMovementFromInventory(oldMovement, true);
			
			// set the creature's movement, slamming the selected button's data
			this.m_inspectedCreatureBehaviors.SetMovement(oldMovement, true);
			
			// normally we'd be finished here...except	for the graphical update and inventory refresh!
			creatureButton.m_Data = oldMovement;
			creatureButton.m_Text.text = (null == oldMovement) ? TMCStrings.LABEL_NOTHING : oldMovement.GetLocalizedMovementName();

		}
		// from then on the action is the same as normal
		else if (this.m_buttonContext == MC_GUIButton.ButtonContext.CreatureEdit)
		{
			// creature
			if(null == this.m_Data)
			{
				// An empty slot stops the swap before the inventory or the tray is touched.
				return;
			}
			MovementData newMovement = this.m_Data as MovementData;
			
			// creature - move whatever was in this button to the inventory
			WorldManager.s_playerInventory.AddMovementToInventory(newMovement, true);
		
			// and remove the movement completely from the creature
			this.m_inspectedCreatureBehaviors.SetMovement(null, true);
			
			// finally, null out this button's data; code for spawning tray is in this object's ButtonClicked()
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
