/*
 * Button that asks the inspected creature to upgrade one stat against the player's inventory, and
 * redraws the creature display when the upgrade succeeds.
 */
using UnityEngine;

#region HELPERS

#endregion

public class MC_GUIButton_UpgradeStat : MC_GUIButton
{
	/// <summary>
	/// Both fields are set once in InitializeUpgradeStat; m_inspectedCreature must be non-null
	/// before any click.
	/// </summary>
	BehaviorComCreature m_inspectedCreature;
	CreatureStatType m_creatureStat;

	#region SPAWNER
	public void InitializeUpgradeStat( string text, Transform inTransform, float size, BehaviorComCreature inspectedCreature, CreatureStatType creatureStat  )
	{
		Initialize( text, inTransform, ButtonContext.PlayerOwned, null, size );
		// No fly-up, so a press from the Selecting state clicks immediately.
		bShouldFlyUp = false;
		m_inspectedCreature = inspectedCreature;
		m_creatureStat = creatureStat;
	}
	
	public static MC_GUIButton_UpgradeStat SpawnButton( string text, Transform inTransform, BehaviorComCreature inspectedCreature, CreatureStatType creatureStat )
	{
		GameObject newObject = new GameObject(text);
		newObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		newObject.transform.position = inTransform.position;
		newObject.transform.rotation = inTransform.rotation;
		
		MC_GUIButton_UpgradeStat newButton = newObject.AddComponent< MC_GUIButton_UpgradeStat >();
		newButton.InitializeUpgradeStat( text, inTransform, 0.1f, inspectedCreature, creatureStat );
		return(newButton);
	}
	#endregion

	#region Standard Button Accessors

	override public void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		// AttemptStatUpgrade decides success; on failure nothing is refreshed and the display
		// stays as it was.
		if( m_inspectedCreature.AttemptStatUpgrade( WorldManager.s_playerInventory, m_creatureStat ) )
		{
			MindSpaceUIManager.RefreshCreatureDisplay();
		}
	}
	#endregion
}
