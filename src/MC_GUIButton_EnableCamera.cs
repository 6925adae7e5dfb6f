/*
 * Text button that calls ChangeVideoFeed on the behaviour passed at spawn. The spawn helper builds
 * a tagged object at the transform with size 0.1 and no fly-up, and returns the GameObject.
 */
using UnityEngine;

public class MC_GUIButton_EnableCamera : MC_GUIButton
{
	BehaviorComSkyBastard m_skyBastardBehavior;

	public void InitializeEnableCameraButton( string text, Transform inTransform, float size, BehaviorComSkyBastard skyBastardBehavior )
	{
		base.Initialize( text, inTransform, ButtonContext.PlayerOwned, null, size );
		
		bShouldFlyUp = false;

		m_skyBastardBehavior = skyBastardBehavior;
	}
	
	public static GameObject SpawnEnableCameraButton(string text, Transform inTransform, BehaviorComSkyBastard skyBastardBehavior )
	{
		GameObject messageObject = new GameObject(text);

		messageObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		
		messageObject.transform.position = inTransform.position;
		messageObject.transform.rotation = inTransform.rotation;
		
		MC_GUIButton_EnableCamera output = messageObject.AddComponent<MC_GUIButton_EnableCamera>();
		
		output.InitializeEnableCameraButton( text, inTransform, 0.1f, skyBastardBehavior );
		
		return messageObject;
	}
	
	/// <summary>
	/// Requires the behaviour given at spawn to be non-null.
	/// </summary>
	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		m_skyBastardBehavior.ChangeVideoFeed();
	}
}
