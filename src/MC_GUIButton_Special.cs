using UnityEngine;

#region HELPERS

#endregion

/// <summary>
/// Button for one special ability slot, either on the inspected creature (CreatureEdit) or in the
/// player's inventory tray (PlayerOwned). Moving specials between the two always goes through the
/// inspected creature.
/// </summary>
public class MC_GUIButton_Special : MC_GUIButton
{
	#region SPAWNER
	public void InitializeSpecial( string text, Transform inTransform, UnityEngine.Object special, ButtonContext owner, float size  )
	{
		Initialize( text, inTransform, owner, special, size );
	}
	
	public static MC_GUIButton_Special SpawnSpecialButton( string text, Transform inTransform, UnityEngine.Object special, ButtonContext owner, float size  )
	{
		GameObject newObject = new GameObject(text);
		// Tagged so the save system skips these runtime-only menu objects.
		newObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		newObject.transform.position = inTransform.position;
		newObject.transform.rotation = inTransform.rotation;
		
		MC_GUIButton_Special newButton = newObject.AddComponent< MC_GUIButton_Special >();
		newButton.InitializeSpecial( text, inTransform, special, owner, size );
		return(newButton);
	}
	
	#endregion

	#region Standard Button Accessors

	void Update() 
	{
		// Tooltip is refreshed every frame while highlighted, with a 0.25 second lifetime, so it
		// fades soon after the highlight leaves.
		if( null != m_Data && IsHighlighted() )
		{
			GlobalManagers.GetInstance().m_screenManager.SetStatusMsg( ((SpecialData)m_Data).GetLocalizedTooltip(), 0.25f, gameObject );
		}
	}

	override public void OnFlyIn()
	{
		SetTrayRegistration();
		AddHelperText( (ButtonContext.CreatureEdit == m_buttonContext ) );
		MakePlayerTray( this, GetScreenCornerPos() );
	}
	
	override public void OnFlyOut()
	{
		// Contexts other than CreatureEdit and ViewOnly do nothing on fly out.
		switch( m_buttonContext )
		{
		case ButtonContext.CreatureEdit:
			MindSpaceUIManager.RefreshCreatureDisplay();
			break;
		
		case ButtonContext.ViewOnly:
			MindSpaceUIManager.BuildPlayerInventory();
			break;
		}
	}
	
	override public void MakePlayerTray( MC_GUIButton sourceButton, Vector3 startPosition )
	{
		// In the inventory view the source button is dropped and hidden, and the tray starts 2
		// units further left so it does not overlap where the hidden button was.
		if( m_buttonContext == ButtonContext.ViewOnly )
		{
			sourceButton = null;
			HideButton();
			startPosition.x -= 2f;
		}
		WorldManager.s_playerInventory.BuildMindspaceSpecialTray( sourceButton, MindSpaceUIManager.kTrayTextSize, startPosition );
	}
	
	override public void SetData( string newString, UnityEngine.Object newData  )
	{
		// NOTE: the player inventory is NEVER directly manipulated here.
		// Instead the creature moves the specials from it's own inventory into the player's sometimes.
		BehaviorComCreature creature = MindSpaceUIManager.m_InspectedBehaviors as BehaviorComCreature;
		SpecialData special = newData as SpecialData;
		
		// When no creature is being inspected, only the label and data change and no special is
		// moved.
		if( ButtonContext.ViewOnly == m_buttonContext && null != special )
		{
			if( null != creature )
			{
				creature.MoveSpecialToInventory( special, WorldManager.s_playerInventory );
			}
		}
		else if( ButtonContext.CreatureEdit == m_buttonContext && null != special )
		{
			if (null != creature)
			{
				creature.MoveSpecialFromInventory( special, WorldManager.s_playerInventory );
			}
		}
		
		m_Text.text = newString;
		m_Data = special;
	}
	
	override public void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		// Inventory-view buttons ignore clicks.
		if( m_buttonContext == ButtonContext.ViewOnly ) 
		{
			return;
		}
		
		SwapData(currentlyEditedButton);
		FXManager.PlayEffect( gameObject, TMC_UtilityFX.MINDSPACE_SWITCH_SFX );
	}
	
	override public void SwapData(MC_GUIButton creatureButton)
	{
		// NOTE: the player inventory is NEVER directly manipulated here.
		// Instead the creature moves the specials from it's own inventory into the player's sometimes.
		MC_GUIButton playerButton = this;
		BehaviorComCreature creature = MindSpaceUIManager.m_InspectedBehaviors as BehaviorComCreature;
		
		// For a player-owned tray button the roles flip: the passed-in button is the creature slot
		// and this button holds the incoming special. The creature's current special goes back to
		// the inventory before the new one comes out, so it is never held twice.
		if( m_buttonContext == ButtonContext.PlayerOwned )
		{
			playerButton = creatureButton;
			SpecialData latestSpecial = creatureButton.m_Data as SpecialData;
			SpecialData unsetSpecial = m_Data as SpecialData;
			
			if (null != creature)
			{
				if (null != latestSpecial)
				{
					creature.MoveSpecialToInventory( latestSpecial, WorldManager.s_playerInventory );
				}
				creature.MoveSpecialFromInventory( unsetSpecial, WorldManager.s_playerInventory );
			}
			
			creatureButton.m_Data = unsetSpecial;
			creatureButton.m_Text.text = (null == unsetSpecial) ? TMCStrings.LABEL_NOTHING : unsetSpecial.GetLocalizedSpecialName();
		}
		else if( m_buttonContext == ButtonContext.CreatureEdit )
		{
			// An empty creature slot has nothing to return to the inventory.
			if( null == m_Data ) 
			{
				return;
			}
			
			SpecialData unsetSpecial = m_Data as SpecialData;
			if (null != creature)
			{
				creature.MoveSpecialToInventory( unsetSpecial, WorldManager.s_playerInventory );
			}
			creatureButton.m_Text.text = TMCStrings.LABEL_NOTHING;
			creatureButton.m_Data = null;
		}
		
		// Registration is reset before the tray rebuild so the tray lays out from the screen
		// corner of the edited button.
		MC_GUIInput.m_MCGUInput_Instance.SetTrayRegistration();
		RefreshPlayerTray( playerButton, MC_GUIInput.m_MCGUInput_Instance.GetScreenCornerPos() );
    }
	
	#endregion
}
