/*
 * Back button for the mind-space UI, spawned at a registration transform with a fixed text size
 * and an optional flag for exiting back to the creature. Clicking rebuilds the player inventory,
 * backs out of the current edit or refreshes the creature display.
 */
using UnityEngine;

public class MC_GUIButton_Back : MC_GUIButton
{
	protected bool bExitToCreature;

	public void InitializeBackButton( string text, Transform inTransform, float size, bool ExitToCreature )
	{
		base.Initialize( text, inTransform, ButtonContext.PlayerOwned, null, size );

		bExitToCreature = ExitToCreature;

		bShouldFlyUp = false;
	}

	public static MC_GUIButton_Back SpawnBackButton(string text, Transform inTransform)
	{
		GameObject messageObject = new GameObject(text);

		messageObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;

		messageObject.transform.position = inTransform.position;
		messageObject.transform.rotation = inTransform.rotation;

		MC_GUIButton_Back output = messageObject.AddComponent<MC_GUIButton_Back>();
		output.InitializeBackButton(text, inTransform, 0.07f, false);

		return output;
	}

	/// <summary>
	/// AddHelperText uses this overload with the flag set; the two-argument overload uses size 0.07
	/// and always passes false.
	/// </summary>
	public static MC_GUIButton_Back SpawnBackButton(string text, Transform inTransform, bool bExitToCreature)
	{
		GameObject messageObject = new GameObject(text);

		messageObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;

		messageObject.transform.position = inTransform.position;
		messageObject.transform.rotation = inTransform.rotation;
		
		MC_GUIButton_Back output = messageObject.AddComponent<MC_GUIButton_Back>();
		output.InitializeBackButton(text, inTransform, 0.05f, bExitToCreature);
		
		return output;
	}

	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		// Checked in order: the exit flag takes priority over the creature display, but an
		// inventory view without the flag rebuilds the inventory first.
		if( MindSpaceUIManager.bInspectingPlayerInventory && !bExitToCreature )
		{
			MindSpaceUIManager.BuildPlayerInventory();
		}
		else if( bExitToCreature )
		{
			MC_GUIInput.m_MCGUInput_Instance.BackOutEdit( );
		}
		else if( MindSpaceUIManager.bDisplayingBehaviors )
		{
			MindSpaceUIManager.RefreshCreatureDisplay();
		}
	}
}
