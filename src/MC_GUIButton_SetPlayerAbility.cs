/*
 * Turns one player ability on or off in the player inventory. The inventory is read from
 * WorldManager.s_playerInventory once at initialization. Each click writes the preset value into
 * the flag matching the ability, then refreshes the workspace settings.
 */
using UnityEngine;

public class MC_GUIButton_SetPlayerAbility : MC_GUIButton
{
	// whether to enable or disable this setting
	private bool m_buttonValue = false;

	// enum describing what it controls
	private PlayerAbilities m_ability;

	// player inventory, cached because it's used a lot
	private BehaviorInventoryPlayer m_playerInventory;
	
	public void InitializeSetPlayerAbilityButton(string text, Transform inTransform, float size,
	                                             bool boolValue,
	                                             PlayerAbilities ability)
	{
		base.Initialize(text, inTransform, ButtonContext.PlayerOwned, null, size);

		this.m_buttonValue = boolValue;
		this.m_ability = ability;

		// Captured once, so a later change to WorldManager.s_playerInventory is not seen by this
		// button.
		m_playerInventory = WorldManager.s_playerInventory;

		this.bShouldFlyUp = false;
	}
	
	public static GameObject SpawnSetPlayerAbilityButton(string text, Transform inTransform, 
	                                                     bool buttonValue, PlayerAbilities ability)
	{
		GameObject newObject = new GameObject(text);
		newObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		newObject.transform.position = inTransform.position;
		newObject.transform.rotation = inTransform.rotation;
		MC_GUIButton_SetPlayerAbility newButton = newObject.AddComponent<MC_GUIButton_SetPlayerAbility>();
		
		newButton.InitializeSetPlayerAbilityButton(text, inTransform, 0.1f, buttonValue, ability);
		return newObject;
	}
	
	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		// Only ChangeLogsVisible and GhostVision are handled; any other ability value makes the
		// click do nothing, including no refresh.
		switch (this.m_ability)
		{
			case PlayerAbilities.ChangeLogsVisible:
				this.m_playerInventory.m_playerCanAccessCL = this.m_buttonValue;
				// The refresh comes after the flag is set so that it works from the new value.
				this.m_playerInventory.RefreshWorkspaceSettings();
				break;

			case PlayerAbilities.GhostVision:
				this.m_playerInventory.m_playerCanSeeGhosts = this.m_buttonValue;
				this.m_playerInventory.RefreshWorkspaceSettings();
				break;

		}
	}
}
