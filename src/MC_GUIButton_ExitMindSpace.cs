/*
 * Text button that leaves the mind space through the transition path when clicked. Its spawn
 * helper tags a new object, places it at the given transform, initializes it with the caller's
 * size and no fly-up, and returns the component.
 */
using UnityEngine;

public class MC_GUIButton_ExitMindSpace : MC_GUIButton
{
	public void InitializeExitMindSpaceButton( string text, Transform inTransform, float size )
	{
		base.Initialize( text, inTransform, ButtonContext.PlayerOwned, null, size );

		bShouldFlyUp = false;
	}

	public static MC_GUIButton_ExitMindSpace SpawnExitMindSpaceButton(string text, Transform inTransform, float size )
	{
		GameObject messageObject = new GameObject(text);

		messageObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;

		messageObject.transform.position = inTransform.position;
		messageObject.transform.rotation = inTransform.rotation;
		
		MC_GUIButton_ExitMindSpace output = messageObject.AddComponent<MC_GUIButton_ExitMindSpace>();
		
		output.InitializeExitMindSpaceButton( text, inTransform, size );
		
		return output;
	}

	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		MindSpaceUIManager.ExitMindspaceWithTransition();
	}
}
