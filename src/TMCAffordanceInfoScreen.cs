/*
 * Ambient screen that shows a tutorial hint box near the top-left corner of the screen, listing
 * the controls for features the player has not used yet. UpdateScreenDerived decides each frame
 * whether the box is visible and rebuilds its text with DetermineHelperText. It measures the box
 * only when the text changes. OnGUIScreenDerived then draws the text twice for a one-pixel shadow
 * and frames it with one-pixel lines. IsScreenFinished never reports true, so the screen stays
 * until something else stops it.
 */
using UnityEngine;

[System.Serializable ]
internal class TMCAffordanceInfoScreen : TMCScreen {

	private GUIStyle        m_gUIStyle;
	private GUIStyle        m_lineGUIStyle;

	private bool            m_showAffordance = false;
	/// <summary>
	/// Computed once in InitScreenDerived: false on the two named scenes and whenever the player
	/// body reports IsSkyBastard at init time.
	/// </summary>
	private bool            m_isAppropriateForThisLevel = false;

	private string          m_displayedText = string.Empty;
    private string          m_lastDisplayedText = string.Empty;

	private Vector2         m_rectDimensions = new Vector2();
	private Rect            m_horizontalLine = new Rect();
	private Rect            m_verticalLine   = new Rect();

	public TMCAffordanceInfoScreen() : base( TMCScreenPriority.Ambient ) {
	}

	/// <summary>
	/// Shared by every instance; OnGUIScreenDerived resets all four fields with Set before each
	/// use, so nothing carries over between frames.
	/// </summary>
	private static Rect s_scratchWindowRect = new Rect();

	protected override void InitScreenDerived () {

		m_gUIStyle = m_owningManager.CloneInfoGUIStyle();
		m_lineGUIStyle = m_owningManager.CloneLineGUIStyle();
		// Bottom-left alignment means the trailing newline each hint line ends with adds empty
		// space under the text inside the measured box.
		m_gUIStyle.alignment = TextAnchor.LowerLeft;

		m_isAppropriateForThisLevel =   
			Application.loadedLevelName != "0-TitleScreen" &&
			Application.loadedLevelName != "00-ShowDisclaimer" &&
			! WorldManager.s_PlayerBody.IsSkyBastard();
	}

	protected override void StartScreenDerived () {
	}

	protected override void ResumeScreenDerived (TMCScreen previousScreen) {
		// Integer division, so a 1080-pixel-high screen gives font size 14; it is recomputed only
		// on resume.
		m_gUIStyle.fontSize = Screen.height / 75;
	}

	protected override void PauseScreenDerived () {
	}

	protected override void StopScreenDerived () {
	}

	protected override void UpdateScreenDerived ( float deltaSeconds ) {

		// Every condition must hold. Map display, hidden UI, disabled or inhibited input, a full
		// or partial cutscene, or the input-help option switched off each hide the box.
		m_showAffordance =  m_isAppropriateForThisLevel                 
						&& ! MapManager.m_DisplayingMap
						&& ! TMCScreenManager.s_hideUI
						&& PlayerInput.InputEnabled
						&& ! TMCInputManager.IsButtonInputInhibited()
						&& ! WorldManager.s_PlayerBody.m_InCutscene
						&& ! WorldManager.s_PlayerBody.m_InPartialCutscene
						&& GlobalManagers.GetInstance().m_options.m_inputHelp;

		if ( m_showAffordance )
		{
			DetermineHelperText();

            // Size is remeasured only when the text differs from the last measured text; otherwise
            // the previous dimensions are reused.
            if (!m_displayedText.Equals(m_lastDisplayedText))
            {
                m_rectDimensions = m_gUIStyle.CalcSize(new GUIContent(m_displayedText));
                m_rectDimensions = m_gUIStyle.CalcScreenSize(m_rectDimensions);

                m_lastDisplayedText = m_displayedText;
            }
        }

    }

	protected override void OnGUIScreenDerived() {

		  if ( ! m_showAffordance ) {
			  return;
		  }

		  // An empty text, for example when every hint has been used or tutorials are off, draws
		  // nothing rather than an empty frame.
		  if (WorldManager.s_isWorldSimulationPaused || m_displayedText.Length == 0) {
			  return;
		  }

		int width = Mathf.CeilToInt(m_rectDimensions.x);
		int height = Mathf.CeilToInt(m_rectDimensions.y);

		// Offsets are one twentieth of the screen size, e.g. 96 and 54 pixels on 1920x1080, with
		// sizes rounded up from the measured floats.
		int xHudOffset = Screen.width / 20;
		int yHudOffset = Screen.height / 20;

		s_scratchWindowRect.Set(xHudOffset, yHudOffset, width, height);

		GUI.backgroundColor = Color.black;
		Color oldGUIolor = Color.black;
		GUI.color = oldGUIolor;
		GUI.Label(s_scratchWindowRect, m_displayedText, m_gUIStyle);

		// The black copy stays at the original position and the cyan copy is drawn one pixel up
		// and left of it. The result is a shadow below and to the right, and the frame follows the
		// shifted rectangle.
		s_scratchWindowRect.x--;
		s_scratchWindowRect.y--;

		oldGUIolor = Color.cyan;
		GUI.color = oldGUIolor;
        GUI.Label(s_scratchWindowRect, m_displayedText, m_gUIStyle);

		Color lineColor = oldGUIolor;

		DrawHorizontalLine( s_scratchWindowRect.xMin, s_scratchWindowRect.xMax,  s_scratchWindowRect.yMax ,  lineColor );            
		DrawHorizontalLine( s_scratchWindowRect.xMin, s_scratchWindowRect.xMax,  s_scratchWindowRect.yMin ,  lineColor );            
		DrawVerticalLine( s_scratchWindowRect.yMax, s_scratchWindowRect.yMin,  s_scratchWindowRect.xMin  ,  lineColor );            
		DrawVerticalLine( s_scratchWindowRect.yMax, s_scratchWindowRect.yMin,  s_scratchWindowRect.xMax  ,  lineColor );
	}
	
    /// <summary>
    /// Draws a one-pixel-high box from left to right at yPosition, tinted through
    /// GUI.backgroundColor, which stays set after the call.
    /// </summary>
    private void DrawHorizontalLine ( float left , float right , float yPosition , Color lineColor ) {

		GUI.backgroundColor = lineColor;
		m_horizontalLine.Set( left , yPosition , right- left , 1 );
		GUI.Box( m_horizontalLine , string.Empty , m_lineGUIStyle );
	}

    /// <summary>
    /// Draws a one-pixel-wide box at xPosition starting at top, with height bottom minus top, so
    /// the order of the caller's arguments decides the sign.
    /// </summary>
    private void DrawVerticalLine ( float top , float bottom , float xPosition , Color lineColor ) {

		GUI.backgroundColor = lineColor;
		m_verticalLine.Set( xPosition , top , 1, bottom - top );
		GUI.Box( m_verticalLine , string.Empty , m_lineGUIStyle );
	}

	/// <summary>
	/// Rebuilds the hint text from scratch each call. Each hint is "control name: label" plus a
	/// newline, appended in a fixed order: menu, inventory, map, zoom, jump, then one equipment
	/// hint. For example, a standing player who has neither opened the menu nor jumped gets exactly
	/// two lines, menu first.
	/// </summary>
	private void DetermineHelperText() {

		m_displayedText =  string.Empty;

		GlobalManagers globalManagers           = GlobalManagers.GetInstance();
	 	// A non-null final shipping game or tutorials switched off leave the text empty, which
	 	// hides the box.
	 	if(globalManagers.GetFinalShippingGame() != null)
		{
			return;
		}

        if ( ! globalManagers.m_options.m_tutorials ) {
            return;
        }



		var playerInventory = WorldManager.s_playerInventory;
		bool usesMouseAndKeyboard = TMCInputManager.IsUsingMouseAndKeyboard();

		if ( ! playerInventory.m_hasVisitedMenu ) {

			// The menu hint uses a fixed key name chosen by input device instead of asking an
			// input mapping.
			m_displayedText = ( usesMouseAndKeyboard ? "Esc: " : "BACK: " );
			m_displayedText += TMCStrings.MENU;
			m_displayedText += "\n";
		}

		if ( playerInventory.m_playerInventoryEnabled && ! playerInventory.m_hasVisitedInventory ) {

			m_displayedText += TMCInputManager.s_inputMappingInventory.GetInputName( usesMouseAndKeyboard ) + ": " + TMCStrings.INVENTORY;
			m_displayedText += "\n";
		}

		if ( ! playerInventory.m_hasVisitedMap && MapManager.s_CanAccessMap ) {

			m_displayedText += TMCInputManager.s_inputMappingMap.GetInputName( usesMouseAndKeyboard ) + ": " + TMCStrings.MAP;
			m_displayedText += "\n";
		}
		
		if ( ! playerInventory.m_hasZoomed && WorldManager.s_PlayerBrain.CanPlayerManuallyZoom() ) {

			m_displayedText += TMCInputManager.s_inputMappingZoom.GetInputName( usesMouseAndKeyboard ) + ": " + TMCStrings.ZOOM;
			m_displayedText += "\n";
		}

		if ( ! playerInventory.m_hasJumped && WorldManager.s_PlayerBody.IsOnGround() ) {

			m_displayedText += TMCInputManager.s_inputMappingJump.GetInputName( usesMouseAndKeyboard ) + ": " + TMCStrings.JUMP;
			m_displayedText += "\n";
		}

		// Only one equipment hint appears at a time. With nothing or the ally waypoint equipped it
		// suggests switching to the trap; with the trap equipped it suggests the waypoint. Any
		// other selection adds nothing.
		switch ( WorldManager.s_PlayerFunctionsScript.m_EquippedSpray ) {
		case SpraySelection.None:
		case SpraySelection.AllyWaypoint:
			if ( playerInventory.m_playerCanSpray && ! playerInventory.m_hasPlacedTrap) {

				m_displayedText += TMCInputManager.s_inputMappingCycleEquipment.GetInputName( usesMouseAndKeyboard ) + ": " + TMCStrings.SWITCH_TRAP;
				m_displayedText += "\n";
			}
			break;
		case SpraySelection.Trap:
			if (playerInventory.m_playerHasWaypointTool && ! playerInventory.m_hasPlacedWaypoint) {

				m_displayedText += TMCInputManager.s_inputMappingCycleEquipment.GetInputName( usesMouseAndKeyboard ) + ": " + TMCStrings.SWITCH_WAYPOINT;
				m_displayedText += "\n";
			}
			break;
		}

	}


	public override bool IsScreenFinished ()  {
		return ( false );
	}
}
