/*
 * Closes the modal help view. Once the button has been active long enough, each frame it either
 * fires on a menu exit or select input, or casts a ray from the mouse through the camera captured
 * at initialization to drive highlighting and mouse clicks. Every click path ends in
 * ButtonClicked, which calls MindSpaceUIManager.ExitModalHelp.
 */
using UnityEngine;

public class MC_GUIButton_ExitModalHelp : MC_GUIButton
{
	// cached current camera
	Camera m_currentCam;

	public void InitializeExitModalHelpButton(string text, Transform inTransform, float size)
	{
		base.Initialize(text, inTransform, ButtonContext.PlayerOwned, null, size);
		this.bShouldFlyUp = false;
		
		// Captured once, so if the UI manager switches cameras later, the mouse ray still uses
		// this one.
		this.m_currentCam = GlobalManagers.GetInstance().m_MindSpaceUIManager.m_CurrentCam;
	}

	public static GameObject SpawnExitModalHelpButton(string text, Transform inTransform, float size)
	{
		GameObject newObject = new GameObject(text);
		newObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		newObject.transform.position = inTransform.position;
		newObject.transform.rotation = inTransform.rotation;
		MC_GUIButton_ExitModalHelp newButton = newObject.AddComponent<MC_GUIButton_ExitModalHelp>();
		
		newButton.InitializeExitModalHelpButton(text, inTransform, size);
		return newObject;
	}
	
	public static GameObject SpawnExitModalHelpButton(string text, Transform inTransform)
	{
		return SpawnExitModalHelpButton(text, inTransform, 0.1f);
	}

	void Update()
	{
		if (!HasBeenActiveLongEnough())
		{
			return;
		}
		
		if (TMCInputManager.IsAttemptingMenuExit() || 
		    TMCInputManager.IsAttemptingMenuSelect())
		{
			ButtonClicked(null);
		}
		else
		{
			MC_GUIButton hoveredButton = null;
			
			RaycastHit rayHitInfo;
			Ray screenPointRay = this.m_currentCam.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, this.m_currentCam.nearClipPlane));
			if (Physics.Raycast(screenPointRay, out rayHitInfo))
			{
				// Any collider carrying an MC_GUIButton counts as a hover, not only this button,
				// and a ray that hits nothing leaves the highlight as it was.
				if(rayHitInfo.collider.gameObject.GetComponent<MC_GUIButton>())
				{
					hoveredButton = rayHitInfo.collider.gameObject.GetComponent<MC_GUIButton>();
					HighlightOn ();
				}
				else
				{
					HighlightOff ();
				}
				
				if (hoveredButton && Input.GetMouseButtonUp(0))
				{
					ButtonClicked(null);
				}
			}
		}
	}

	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		MindSpaceUIManager.ExitModalHelp();
	}
}
