/*
 * Drives selection and clicking of mind-space buttons and the camera move into and out of editing
 * a button. Each frame, Update picks a current button by mouse ray or by D-pad navigation and
 * moves the highlight from last frame's button to it. It then routes inventory, exit and select
 * input according to m_cursorState. Selecting a bShouldFlyUp button runs CameraFlyUp, which ends
 * by calling OnFlyIn and entering Editing; exit runs CameraFlyOut, which calls OnFlyOut and
 * returns to Selecting. InputBuffer blocks input for 0.4 seconds around each switch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MC_GUIInput : MonoBehaviour 
{
	#region Helpers
	

	#endregion
	
	
	#region Publics
	/// <summary>
	/// Duration in seconds of each camera fly-in and fly-out; curTimer counts down from it.
	/// </summary>
	public float			kFlyInTime = 0.1f;
	public GUIStyle			DotStyle = new GUIStyle();
	#endregion
	
	#region DualShock
	public static bool		bLockMindspaceInput = false;
	#endregion

	#region Private
	/// <summary>
	/// False while InputBuffer runs; Update only picks and presses buttons when this is true.
	/// </summary>
	private bool				bTakingInputs;
	private Camera				MindCam;
	private Vector3				m_localCamPos;
	private Vector3				m_localButtonPos;
		/// <summary>
		/// Selecting is browsing buttons, Editing is zoomed onto m_EditedButton, and Dragging pins
		/// the selection on the previous button while the left mouse button is held.
		/// </summary>
		public CursorState		m_cursorState;
	private MC_GUIButton		CurrentButton;
	/// <summary>
	/// Button under the cursor when the left mouse button went down; a mouse press counts only if
	/// it still matches CurrentButton.
	/// </summary>
	private MC_GUIButton		m_potentiallyClickedButton;
	private MC_GUIButton		OldButton;
		/// <summary>
		/// Shared countdown for both camera flights; CameraFlyUp resets it itself, while callers of
		/// CameraFlyOut set it to kFlyInTime first.
		/// </summary>
		float				curTimer;
		Transform			m_OriginalParent;
		float				m_buttonDepth;	// Used for mouseover detection to remember where we put the button
	#endregion
	
	#region Post fly in/out detection
	private MC_GUIButton		m_EditedButton;
	#endregion
	
	#region Inventory
	public static   bool 					bLockMindspaceExit;
	#endregion
	#region Singleton
	public static MC_GUIInput							m_MCGUInput_Instance;
	#endregion
	#region Helpers
	protected UnityEngine.Object						m_editButtonData;
	protected Vector3									m_editButtonPosition;
	public static MC_GUIScrollableTray					s_activeScrollableTray;
	
	#endregion

	// Use this for initialization
	void Start () 
	{
		StartCoroutine( "InputBuffer" );
		MindCam = camera;
		m_localCamPos = MindCam.transform.localPosition;
		m_OriginalParent = MindCam.transform.parent;
		
		if ((null != m_MCGUInput_Instance))
		{
			Debug.LogWarning("More than one GUI_Input in the scene, fix this");
		}
		m_MCGUInput_Instance = this;
		s_activeScrollableTray = null;
	}
	
	private void DetermineCurrentButton()
	{
		if ((null != CurrentButton) && (false == CurrentButton.IsSelectable()))
		{
			CurrentButton = null;
		}
		
		// Mouse look counts as on whenever the player body is not in a cutscene, so this path also
		// covers the centre-screen aim while selecting.
		bool usingMouseLook = IsMouseLookEnabled() || TMCInputManager.IsUsingMouseAndKeyboard();
		if( usingMouseLook )
		{
			DetermineCurrentButtonWithMouse();
		}
		else if ((null == CurrentButton) && (null != MC_GUIInput.s_activeScrollableTray))
		{
			// Gamepad with nothing selected starts from the tray's default button, since D-pad
			// navigation needs a current button to move from.
			CurrentButton = MC_GUIInput.s_activeScrollableTray.GetDefaultButton();
		}
		else
		{
			DetermineCurrentButtonWithDPad();
		}
		
	}
	
	private void DetermineCurrentButtonWithMouse()
	{
		RaycastHit hit = new RaycastHit();
		
		Ray pointingRay;
		// While editing or dragging, the ray follows the mouse cursor; while selecting, it comes
		// from the screen centre, matching the locked cursor.
		if(( CursorState.Editing == m_cursorState ) || ( CursorState.Dragging == m_cursorState ))
		{
			pointingRay = MindCam.ScreenPointToRay( new Vector3( Input.mousePosition.x, Input.mousePosition.y, MindCam.nearClipPlane ));
		}
		else
		{
			pointingRay = MindCam.ScreenPointToRay( new Vector3( Screen.width / 2f, Screen.height / 2f, MindCam.nearClipPlane ));
		}

		if( m_cursorState != CursorState.Dragging )
		{			
			//	Try to detect based on clicking the Collider
			bool nearbyButtonCollided = Physics.Raycast( pointingRay, out hit );
			if( nearbyButtonCollided )
			{
				MC_GUIButton mouseoverButton = hit.collider.gameObject.GetComponent< MC_GUIButton >();
				if( null != mouseoverButton )
				{
					if( mouseoverButton.IsSelectable() ) 
					{
						CurrentButton = hit.collider.gameObject.GetComponent< MC_GUIButton >();
						m_buttonDepth = CurrentButton.transform.position.z;
					}
				}
				else
				{
					CurrentButton = GetNearestButtonFromMouseRay( pointingRay.direction );
				}
			}
			else
			{
				CurrentButton = GetNearestButtonFromMouseRay( pointingRay.direction );
			}
		}
	}
	
	private void DetermineCurrentButtonWithDPad()
	{
		MC_GUIButton newCurrentButton = null;
		TMCUINavigationDirection dir;
		bool attemptingMenuNavigate = TMCInputManager.IsAttemptingAnyMenuDirection( out dir, true, null );

		if( attemptingMenuNavigate )
		{
			// Without a current button this returns null, and with no candidate in that direction
			// the selection stays put.
			newCurrentButton = GetNearestButtonInDirection( CurrentButton, dir );
			if( null != newCurrentButton )
			{
				CurrentButton = newCurrentButton;
			}
		}
	}

	bool CurrentButtonGotConfidentlyPressed()
	{
		if (null == CurrentButton)
		{
			return false;
		}

		if (!TMCInputManager.IsAttemptingMenuSelect())
		{
			return false;
		}

		// With mouse and keyboard, the select must land on the same button that was under the
		// cursor at mouse-down, so a press that drifts to another button is dropped; other devices
		// accept any select.
		return ( m_potentiallyClickedButton == CurrentButton || !TMCInputManager.IsUsingMouseAndKeyboard() );
	}


	// Update is called once per frame
	void Update () 
	{
		if( TMCInputManager.IsButtonInputInhibited( null ) ) 	
		{
			return;
		}
		
		//	This section manages mouselocking.
		if( Input.GetMouseButtonUp(0) )
		{
			// Releasing the left button restores the cursor lock the world expects; pressing it
			// records the candidate for CurrentButtonGotConfidentlyPressed.
			Screen.lockCursor = WorldManager.m_PlayerCursorLocked;
		}
		else if( Input.GetMouseButtonDown(0) )
		{
			m_potentiallyClickedButton = CurrentButton;
		}
		
		if( bLockMindspaceInput )
		{
			if( OldButton != null )
			{
				OldButton.HighlightOff();
				OldButton = null;
				CurrentButton = null;
			}
		}
		else
		{
			//	Unlock the cursor if it's not needed.  The MC_GUIInput will lock it again if it wants.
			//	If ThirdPerson, then mouselook is enabled when the Left Stick L3 clicked.  Otherwise
			//	it's always on.
			UtilityMethods.LockPlayerCursorToMouseLook( ( (int)(m_cursorState) == (int)(CursorState.Selecting) ) && IsMouseLookEnabled() );
			
			if( bTakingInputs ) 	
			{
				DetermineCurrentButton();
				WorldManager.s_PlayerBrain.m_currentMindspaceButton = CurrentButton;
				
				if (CurrentButton != null)
				{
					if (OldButton != null && OldButton != CurrentButton)
					{
						OldButton.HighlightOff();
					}
					CurrentButton.HighlightOn();
				}
				else if (OldButton != null)
				{
					OldButton.HighlightOff();
				}
		
				bool binventoryOpen = TMCInputManager.IsAttemptingInventory();
				// The inventory opens only while selecting and not already inspecting the player
				// inventory; the early return skips the OldButton update at the end.
				if( binventoryOpen && !MindSpaceUIManager.bInspectingPlayerInventory && ( CursorState.Selecting == m_cursorState ) )
				{
					
					MindSpaceUIManager.BuildPlayerInventory(); 
					return;
				}
				else
				{
					bool exitPressed = ( TMCInputManager.IsAttemptingInventory() || TMCInputManager.IsAttemptingMenuExit() || TMCInputManager.IsAttemptingInspect() ) && !WorldManager.s_PlayerFunctionsScript.m_mindspaceTransitionInProgress;
					if( !bLockMindspaceExit && (exitPressed) && ( CursorState.Selecting == m_cursorState ) )
					{
						MindSpaceUIManager.ExitMindspaceWithTransition();
						return;
					}
					else
					{	
						if( ( CursorState.Selecting == m_cursorState ) && CurrentButtonGotConfidentlyPressed() )
						{ 
							// With a gamepad, presses are refused while the player brain has a
							// frob target.
							bool disallowPressMindspaceButton = ( !TMCInputManager.IsUsingMouseAndKeyboard() && ( null != WorldManager.s_PlayerBrain.GetFrobTarget() ) ); 
							if( false == disallowPressMindspaceButton )
							{
								FXManager.PlayEffect( gameObject, TMC_UtilityFX.MINDSPACE_SWITCH_MINOR ) ;
			 		 
								// Fly-up buttons are not clicked here: CameraFlyUp ends with
								// OnFlyIn and the Editing state. Other buttons are clicked at
								// once, with themselves as the edited button.
								if( CurrentButton.bShouldFlyUp )
								{
									StartCoroutine( "InputBuffer" );
									StartCoroutine( "CameraFlyUp" );
									return;
								}
								else
								{
									CurrentButton.ButtonClicked( CurrentButton );
								}
							}
						}
					}
					
					// The reason we're locked sometimes rather than calling exit is because we don't want 
					// to lock the cursor over top of the mindspace GUI, and this lock is intended to 
					// handle clicking inspecific
					if( exitPressed && CursorState.Editing == m_cursorState )
					{
						// curTimer must be reset first because CameraFlyOut only moves the camera
						// while it is above zero.
						m_cursorState =  CursorState.Selecting;
						curTimer = kFlyInTime; 					
						StartCoroutine( "InputBuffer" );
						StartCoroutine( "CameraFlyOut" );
						return;
					}	
					else if( Input.GetMouseButton(0)  && CursorState.Dragging == m_cursorState && ((OldButton != null)))
					{
						CurrentButton = OldButton;
					}
					
					if( CursorState.Editing == m_cursorState && CurrentButtonGotConfidentlyPressed() )
					{
						// In Editing, the click goes to the button under the cursor with the
						// edited button as argument; buttons whose renderer is disabled ignore the
						// press.
						if (m_EditedButton != null && CurrentButton.renderer.enabled)
						{
							CurrentButton.ButtonClicked(m_EditedButton);
						}
						return;
					}
				}
			}
			OldButton = CurrentButton;
		}  	// End if bLockMindspaceInput
	}  		// End Update
	
	private IEnumerator InputBuffer()
	{
		bTakingInputs = false;
		yield return UtilityMethods.WaitForRealtimeSeconds( this, 0.4f );
		bTakingInputs = true;
	}
	
	private IEnumerator CameraFlyUp()
	{
		StopCoroutine( "CameraFlyOut" );
		
		Screen.showCursor = true;
		m_EditedButton = CurrentButton;
		// The edited button stays protected for the whole flight and is released once the camera
		// arrives.
		MindSpaceUIManager.ProtectButton( m_EditedButton );
		
		bTakingInputs = false;
		curTimer = kFlyInTime;
		
		DisableMouselook();
		HideOtherText();

		MindCam.transform.parent = null;
		Vector3 startingPos = MindCam.transform.position;
		Vector3 buttonPos = CurrentButton.transform.position;
		// The target sits offset in the button's own axes, 1 unit left, 1.5 down and 3.5 back,
		// rotated with the button but not scaled.
		Vector3 EndPos = buttonPos + CurrentButton.transform.TransformDirection( -1f, -1.5f, -3.5f );
		Quaternion startRotation = transform.rotation;
		Quaternion endRotation = CurrentButton.transform.rotation;

		while (curTimer > 0)
		{ 
			curTimer -= UtilityMethods.GetSafeDeltaRealTime();
			// The lerp weight runs from 1 down to 0: with kFlyInTime 0.1, after 0.025 s it is
			// 0.75, a quarter of the way to EndPos; Lerp clamps any overshoot past zero.
			MindCam.transform.position = Vector3.Lerp( EndPos, startingPos, curTimer / kFlyInTime );
			MindCam.transform.rotation = Quaternion.Lerp( endRotation, startRotation, curTimer / kFlyInTime );
			yield return null;
		}
		
		if (curTimer <= 0)
		{
			MindCam.transform.position = EndPos;
			MindCam.transform.rotation = endRotation;
			
			MindSpaceUIManager.ReleaseButtonProtection( m_EditedButton );
			m_EditedButton.OnFlyIn();	// m_EditedButton != CurrentButten in case you get call out to someone and lose track of the mouse.
			m_cursorState = CursorState.Editing;
			Screen.lockCursor = false;
			WorldManager.m_PlayerCursorLocked = false;
		}
	}
	
	private IEnumerator CameraFlyOut()
	{
		StopCoroutine( "CameraFlyUp" );

		// m_EditedButton must still be set here; a fly-out only starts from Editing, which a
		// completed fly-up enters after setting it.
		MindSpaceUIManager.ReleaseButtonProtection( m_EditedButton );
		m_EditedButton.OnFlyOut();
		m_EditedButton = null;
		
		// Reparenting restores the saved rig, then the camera eases back to its saved local
		// position and to identity local rotation.
		MindCam.transform.parent = m_OriginalParent;
		Vector3 startingPos = MindCam.transform.localPosition;
		Vector3 EndPos = m_localCamPos;
		Quaternion startRotation = MindCam.transform.localRotation;
		
		while (curTimer > 0)
		{
			curTimer -= UtilityMethods.GetSafeDeltaRealTime();
			MindCam.transform.localPosition = Vector3.Lerp( EndPos, startingPos, curTimer / kFlyInTime );
			MindCam.transform.localRotation = Quaternion.Lerp( Quaternion.identity, startRotation, curTimer / kFlyInTime );
			yield return null;
		}
		
		if (curTimer <= 0)
		{
			MindCam.transform.localPosition = EndPos;
			MindCam.transform.localRotation = Quaternion.identity;
			EnableMouselook();
			Screen.lockCursor = true;
			WorldManager.m_PlayerCursorLocked = true;
		}
	
	}
	
	/// <summary>
	/// Mouse look is tracked through the player body's m_InCutscene flag, which IsMouseLookEnabled
	/// reads back.
	/// </summary>
	public void DisableMouselook()
	{
		WorldManager.s_PlayerBody.m_InCutscene = true;
	}
	
	public bool IsHighlightingButton()
	{
		return (null != CurrentButton);
	}
	
	public void BackOutEdit()
	{
		if( CursorState.Editing == m_cursorState )
		{
			m_cursorState =  CursorState.Selecting;
			curTimer = kFlyInTime; 					
			StartCoroutine( "InputBuffer" );
			StartCoroutine( "CameraFlyOut" );
		}
	}
	
	public void EnableMouselook()
	{
		WorldManager.s_PlayerBody.m_InCutscene = false;
	}
	
	private bool IsMouseLookEnabled()
	{
		return false == WorldManager.s_PlayerBody.m_InCutscene;
	}
	
	private void HideOtherText()
	{
		MindSpaceUIManager.ClearMindspaceText( false );
	}
	
	private void ShowOtherText()
	{
		foreach( GameObject textItem in MindSpaceUIManager.m_mindSpaceInstance.m_mindSpaceCreatureText )
		{
			textItem.SetActive( true );
		}
	}
	
	/// <summary>
	/// Re-anchors the tray registration near the top-left screen corner; MC_GUIButton_Special calls
	/// this after each swap.
	/// </summary>
	public void SetTrayRegistration()
	{
		MindSpaceUIManager.RegistrationReset();
		MindSpaceUIManager.SetRegistrationPos( GetScreenCornerPos() );
	}
	
	/// <summary>
	/// Projects the screen point at 10% width and 95% height, at the edited button's depth, back
	/// into the world; on 1920x1080 that is pixel (192, 1026), near the top-left since screen y
	/// grows upward. This needs m_EditedButton to be set.
	/// </summary>
	public Vector3 GetScreenCornerPos()
	{
		Vector3 screenPos = MindCam.WorldToScreenPoint( m_EditedButton.transform.position );
		Vector3 worldPos = MindCam.ScreenToWorldPoint( new Vector3 ( Screen.width * 0.1f, Screen.height * 0.95f, screenPos.z ) );
		return worldPos;
	}
	
	private Vector3 GetScreenBottomPos()
	{
		Vector3 screenPos = MindCam.WorldToScreenPoint( m_EditedButton.transform.position );
		Vector3 worldPos = MindCam.ScreenToWorldPoint( new Vector3 ( Screen.width * 0.3f, Screen.height * 0.1f, screenPos.z ) );
		return worldPos;
	}
	
	private MC_GUIButton GetNearestButtonFromMouseRay( Vector3 pointingVector )
	{
		MC_GUIButton buttonMouseIsRoughlyPointingAt = null;
		float closestDot = -1f;
		
		for( int k = 0; k < MindSpaceUIManager.m_mindSpaceInstance.m_mindSpaceBehaviorButtons.Count; ++k )
		{
			MC_GUIButton searchButton = MindSpaceUIManager.m_mindSpaceInstance.m_mindSpaceBehaviorButtons[ k ];
			if( false == searchButton.gameObject.activeInHierarchy )
			{
				continue;
			}
			if( false == searchButton.IsSelectable() ) 
			{
				continue;
			}
			Vector3 buttonVector = Vector3.Normalize( searchButton.transform.position - MindCam.transform.position );
	
			float dot = Vector3.Dot( pointingVector, Vector3.Normalize( buttonVector ) );

			// A dot above 0.85 means within about 32 degrees of the ray; the largest dot wins, and
			// null is returned when none qualify.
			if( dot > closestDot && dot > 0.85f ) 	// Optionally need to "snap" on close buttons. This is how far you can be off vertically before it says "good enough."
			{
				closestDot = dot;
				buttonMouseIsRoughlyPointingAt = searchButton;
			}
		}
	
		return buttonMouseIsRoughlyPointingAt;
	}
	
	private MC_GUIButton GetNearestButtonInDirection( MC_GUIButton currentButton, TMCUINavigationDirection inputDirection )
	{
		if( null == currentButton ) 
		{
			return null;
		}
		MC_GUIButton nearestButton = currentButton.m_navigationMatrix.GetNavigationCandidate( currentButton, inputDirection );
		return nearestButton;
	}
}
