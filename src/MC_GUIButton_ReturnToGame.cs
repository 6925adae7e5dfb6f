/*
 * Leaves the options screen when clicked; a click while options are not open does nothing.
 */
using UnityEngine;

public class MC_GUIButton_ReturnToGame : MC_GUIButton {

	public void InitializeReturnToGameButton(string text, Transform inTransform, float size)
	{
		// put it in the game world
		base.Initialize(text, inTransform, ButtonContext.PlayerOwned, null, size);
		this.bShouldFlyUp = false;
	}
	
	public static GameObject SpawnReturnButton(string text, Transform inTransform)
	{
		GameObject newObject = new GameObject(text);
		newObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		newObject.transform.position = inTransform.position;
		newObject.transform.rotation = inTransform.rotation;
		MC_GUIButton_ReturnToGame newButton = newObject.AddComponent<MC_GUIButton_ReturnToGame>();
		
		newButton.InitializeReturnToGameButton(text, inTransform, 0.1f);
		return newObject;
	}
	
	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		// The bInOptions check keeps ExitOptions from running when the options screen is not open,
		// for example when the button is clicked after options have already been left.
		if (MindSpaceUIManager.bInOptions)
		{
			MindSpaceUIManager.ExitOptions();
		}
	}
}
