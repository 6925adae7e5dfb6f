/*
 * Passive button that carries a label and a data object but does nothing when clicked.
 */
using UnityEngine;

#region HELPERS

#endregion

public class MC_GUIButton_Tooltip : MC_GUIButton
{
	#region SPAWNER
	public void InitializeTooltipButton( string text, Transform inTransform, UnityEngine.Object data, float size  )
	{
		Initialize( text, inTransform, ButtonContext.PlayerOwned, data, size );
		// No fly-up, so MC_GUIInput hands the press straight to the empty ButtonClicked, and only
		// the select sound plays.
		bShouldFlyUp = false;
	}
	
	public static GameObject SpawnTooltipButton( string text, Transform inTransform, UnityEngine.Object data )
	{
		GameObject newObject = new GameObject(text);
		newObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		newObject.transform.position = inTransform.position;
		newObject.transform.rotation = inTransform.rotation;
		
		MC_GUIButton_Tooltip newButton = newObject.AddComponent< MC_GUIButton_Tooltip >();
		// Size is fixed at 0.1 for every tooltip button.
		newButton.InitializeTooltipButton( text, inTransform, data, 0.1f );
		return(newObject);
	}
	#endregion

	#region Standard Button Accessors

	override public void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		
	}
	#endregion
}
