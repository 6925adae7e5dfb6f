/*
 * Scroll arrow button, spawned from a prefab under a parent and tagged out of save/load. It is
 * initialized with no text and no layout transform, so it keeps the prefab's placement and does
 * not fly up.
 */
using UnityEngine;

public class MC_GUIButton_Arrow : MC_GUIButton
{
	MC_GUIScrollableTray m_owningTray;

	public void InitializeArrow( MC_GUIScrollableTray owningTray )
	{
		m_owningTray = owningTray;

		base.Initialize( string.Empty, null, ButtonContext.PlayerOwned, null, 1.0f );

		bShouldFlyUp = false;
	}

	public static MC_GUIButton_Arrow SpawnArrowButton(Transform parentTransform, Vector3 position, Quaternion rotation, MC_GUIScrollableTray owningTray )
	{
		GameObject messageObject = Instantiate( MindSpaceUIManager.s_ScrollArrow, position, rotation ) as GameObject; 
		messageObject.transform.SetParent( parentTransform );
		
		messageObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		
		MC_GUIButton_Arrow output = messageObject.AddComponent<MC_GUIButton_Arrow>();

		output.InitializeArrow( owningTray );

		return output;
	}
}
