/*
 * Text button that leaves the mind space and loads a level chosen at spawn time. The spawn helper
 * tags the object, places it at the transform with size 0.1 and no fly-up, and returns the
 * GameObject.
 */
using UnityEngine;

public class MC_GUIButton_EnableEditorDemo : MC_GUIButton
{
	private string m_LeveltoLoad;

	public void InitializeEnableEditorButton( string text, Transform inTransform, float size, string level )
	{
		base.Initialize( text, inTransform, ButtonContext.PlayerOwned, null, size );
		
		m_LeveltoLoad = level;
		
		bShouldFlyUp = false;
	}
	
	public static GameObject SpawnEnableEditorButton(string text, Transform inTransform, string level )
	{
		GameObject messageObject = new GameObject(text);
		
		messageObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		
		messageObject.transform.position = inTransform.position;
		messageObject.transform.rotation = inTransform.rotation;
		
		MC_GUIButton_EnableEditorDemo output = messageObject.AddComponent<MC_GUIButton_EnableEditorDemo>();
		
		output.InitializeEnableEditorButton( text, inTransform, 0.1f, level );
		
		return messageObject;
	}
	
	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		if( "" != m_LeveltoLoad )
		{
			// Player and mind-space input flags are reset before the load starts, so input is
			// enabled once the mind space is left.
			MindSpaceUIManager.ExitMindSpace();
			PlayerInput.InputEnabled = true;
			MC_GUIInput.bLockMindspaceInput = false;
			MC_GUIInput.bLockMindspaceExit = false;
			GlobalManagers.GetInstance().LoadLevelWithPROgress(m_LeveltoLoad, true);
		}
	}
}
