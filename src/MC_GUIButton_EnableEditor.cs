/*
 * Spawns a tagged text button of size 0.1 at the given transform, without fly-up, and returns its
 * GameObject. Its click override has an empty body, so clicking it does nothing of its own.
 */
using UnityEngine;

public class MC_GUIButton_EnableEditor : MC_GUIButton
{
	public void InitializeEnableEditorButton( string text, Transform inTransform, float size )
	{
		base.Initialize( text, inTransform, ButtonContext.PlayerOwned, null, size );
		
		bShouldFlyUp = false;
	}
	
	public static GameObject SpawnEnableEditorButton(string text, Transform inTransform )
	{
		GameObject messageObject = new GameObject(text);
		
		messageObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		
		messageObject.transform.position = inTransform.position;
		messageObject.transform.rotation = inTransform.rotation;
		
		MC_GUIButton_EnableEditor output = messageObject.AddComponent<MC_GUIButton_EnableEditor>();
		
		output.InitializeEnableEditorButton( text, inTransform, 0.1f );
		
		return messageObject;
	}
	
	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
	}
}
