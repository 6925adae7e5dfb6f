/*
 * Text button that shows the escape menu when clicked. Its spawn helper creates a tagged object at
 * the given transform, initializes it at size 0.1 without fly-up, and returns the GameObject
 * rather than the component.
 */
using UnityEngine;

public class MC_GUIButton_ControlsBack : MC_GUIButton
{
	public void InitializeControlsBackButton( string text, Transform inTransform, float size )
	{
		base.Initialize( text, inTransform, ButtonContext.PlayerOwned, null, size );
		
		bShouldFlyUp = false;
	}

	public static GameObject SpawnControlsBackButton(string text, Transform inTransform)
	{
		GameObject messageObject = new GameObject(text);

		messageObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;

		messageObject.transform.position = inTransform.position;
		messageObject.transform.rotation = inTransform.rotation;

		MC_GUIButton_ControlsBack output = messageObject.AddComponent<MC_GUIButton_ControlsBack>();
		
		output.InitializeControlsBackButton( text, inTransform, 0.1f );

		return messageObject;
	}

	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		MindSpaceUIManager.DisplayEscapeMenu();
	}
}
