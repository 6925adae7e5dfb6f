/*
 * A button that holds an ActionData, either in the player's inventory (PlayerOwned) or in the
 * inspected creature's slot (CreatureEdit), or just for viewing (ViewOnly). Flying in sets the
 * tray registration, adds helper prompts and builds the action tray. Clicking swaps actions
 * between inventory and creature, updating both the inventory and the creature's behaviours, and
 * then rebuilds the tray. While highlighted, the button shows the action's tooltip.
 */
using UnityEngine;

public class MC_GUIButton_Action : MC_GUIButton
{
	BehaviorComCreature m_inspectedCreatureBehaviors;

	public void InitializeAction( string text, Transform inTransform, Object action, ButtonContext owner, float size )
	{
		base.Initialize( text, inTransform, owner, action, size );

		// Cached here because SetData and SwapData write the creature's action through it.
		m_inspectedCreatureBehaviors = MindSpaceUIManager.m_InspectedBehaviors as BehaviorComCreature;
	}

	public static MC_GUIButton_Action SpawnActionButton(string text, Transform inTransform, Object action, ButtonContext owner, float size)
	{
		GameObject messageObject = new GameObject(text);
		messageObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;

		messageObject.transform.position = inTransform.position;
		messageObject.transform.rotation = inTransform.rotation;
		

		MC_GUIButton_Action output = messageObject.AddComponent<MC_GUIButton_Action>();
		output.InitializeAction(text, inTransform, action, owner, size);

		return output;
	}

	public override void OnFlyIn()
	{		
		SetTrayRegistration();

		AddHelperText( ButtonContext.CreatureEdit == m_buttonContext );

		MakePlayerTray(this, GetScreenCornerPos());
	}

	public override void OnFlyOut()
	{
		MindSpaceUIManager.ClearPlayerTray();
		
		if(m_buttonContext == ButtonContext.CreatureEdit)
		{
			MindSpaceUIManager.RefreshCreatureDisplay();
		}
		else if(m_buttonContext == ButtonContext.ViewOnly)
		{
			MindSpaceUIManager.BuildPlayerInventory();
		}
	}

	public override void MakePlayerTray( MC_GUIButton sourceButton, Vector3 startPosition )
	{
		// View-only trays get no source button; this button is hidden and the tray shifts 2 units
		// left.
		if( m_buttonContext == ButtonContext.ViewOnly )
		{
			sourceButton = null;

			HideButton();

			startPosition.x -= 2.0f;
		}

		WorldManager.s_playerInventory.BuildMindspaceActionTray( sourceButton, startPosition, MindSpaceUIManager.kTrayTextSize );
	}
	
	/// <summary>
	/// Player-owned buttons add a non-null action to the inventory; creature buttons move the
	/// action from the inventory onto the creature. A value that is not an ActionData is stored as
	/// null.
	/// </summary>
	public override void SetData(string newString, Object newData)
	{
		ActionData action = newData as ActionData;

		// Self
		if( m_buttonContext == ButtonContext.PlayerOwned && null != action )
		{
			WorldManager.s_playerInventory.AddActionToInventory(action, true);
		}
		// Other
		else if( m_buttonContext == ButtonContext.CreatureEdit )
		{
			m_inspectedCreatureBehaviors.SetAction(action, true);
			WorldManager.s_playerInventory.RemoveActionFromInventory(action, true);
		}

		m_Text.text = newString;
		m_Data = action;
	}

	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		if( m_buttonContext == ButtonContext.ViewOnly )
		{
			return;
		}

		SwapData( currentlyEditedButton );

        FXManager.PlayEffect(gameObject, TMC_UtilityFX.MINDSPACE_SWITCH_SFX);
    }

	void Update()
	{
		if( null != m_Data && IsHighlighted() )
		{
			// Re-sent every frame with a 0.25 s lifetime, so the status message lasts as long as
			// the highlight.
			GlobalManagers.GetInstance().m_screenManager.SetStatusMsg((m_Data as ActionData).GetLocalizedTooltip(), 0.25f, gameObject);
		}
	}

	public override void SwapData(MC_GUIButton creatureButton)
	{
		MC_GUIButton saveParent = this;

		// On an inventory button, the creature's old action goes back to the inventory and this
		// one leaves the inventory for the creature. The tray is then rebuilt around the creature
		// button.
		if( m_buttonContext == ButtonContext.PlayerOwned )
		{
			saveParent = creatureButton;

			ActionData enemyData = creatureButton.m_Data as ActionData;
			ActionData playerData = m_Data as ActionData;
			
			if( null != enemyData )
			{
				WorldManager.s_playerInventory.AddActionToInventory( enemyData, true );
			}

			WorldManager.s_playerInventory.RemoveActionFromInventory( playerData, true );

			m_inspectedCreatureBehaviors.SetAction( playerData, true );
			
			creatureButton.m_Data = playerData;
			creatureButton.m_Text.text = (null == playerData) ? TMCStrings.LABEL_NOTHING : playerData.GetLocalizedActionName();
		}
		else if( m_buttonContext == ButtonContext.CreatureEdit )
		{
			// On a creature button that holds an action, the action returns to the inventory and
			// the slot is cleared.
			if( null == m_Data )
			{
				return;
			}

			ActionData playerData = m_Data as ActionData;
			WorldManager.s_playerInventory.AddActionToInventory( playerData, true );
			m_inspectedCreatureBehaviors.SetAction(null, true);
			creatureButton.m_Text.text = TMCStrings.LABEL_NOTHING;
			creatureButton.m_Data = null;
		}

		// Refresh these things.
		MC_GUIInput.m_MCGUInput_Instance.SetTrayRegistration();
		RefreshPlayerTray(saveParent, MC_GUIInput.m_MCGUInput_Instance.GetScreenCornerPos());
	}
}
