/*
 * Polls the keyboard, the mouse and the active InControl device, turns raw values into per-action
 * queries, and keeps a shared flag saying whether mouse and keyboard or a controller was used
 * last. UpdateInputManager runs each frame: it ticks the inhibition timer, buffers mouse motion,
 * computes movement, feeds the d-pad and stick digitizers for each menu direction, and hands at
 * most one action to the top input eater. FixedUpdateInputManager then drains the buffered mouse
 * motion into look input. All state is static, and most queries first pass one of two inhibition
 * gates. Mappings are saved and loaded by name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using InControl;
using System;
using System.Collections;
using System.Collections.Generic;

// This class is responsible for tracking input state since the last frame was
// rendered.  That is, it will poll for the current value of any inputs(raw), and
// compare them against the most recent inputs to determine when the user
// pressed/released a button.

// It also has the responsibility of tracking which device/devices an input came
// from, which makes it convenient to allow the user to use keyboard/mouse at the
// same time as a controller, while being able to know which input to prompt
// appropriately in a tutorial.

public class TMCInputManager {
	/// <summary>
	/// Stick magnitudes below this read as zero in movement and look input, and the range from here
	/// to 1 is rescaled to 0..1, so a raw 0.665 becomes (0.665 - 0.33) / 0.67 = 0.5.
	/// </summary>
	public const float DEAD_ZONE_THRESHOLD = 0.33f;
	/// <summary>
	/// Intensity must be strictly greater than this for a direction digitizer to count as pressed,
	/// so a stick resting at exactly 0.8 does not navigate.
	/// </summary>
	private const float ANALOG_MENU_NAV_PRESS_THRESHOLD = 0.8f;
	public const float kSkipCinematicHoldDuration = 2f;

	/// <summary>
	/// Turns one analog value into button-like edges and, while held, auto-repeat pulses whose
	/// spacing shrinks with each repeat. The three LastFrame flags describe only the most recent
	/// UpdateAnalogInputDigitizer call and are cleared at its start.
	/// </summary>
	public class AnalogInputDigitizer {
		private const float kRepeatIntervalRatioGrowthFactor = 1f;
		private const float kRepeatIntervalRatioDecrement = 0.5f;

		public float m_currentInputIntensity;
		public bool m_isCurrentlyPressed;
		public bool m_wasPressedDownLastFrame;
		public bool m_wasPressedOrRepeatedLastFrame;
		public bool m_wasReleasedLastFrame;

		/// <summary>
		/// The first update call overwrites this starting value in every branch, because that call
		/// is either a state change or a not-pressed frame.
		/// </summary>
		private float m_pressTimer = kRepeatIntervalRatioDecrement;
		/// <summary>
		/// Scale fed to kRepeatInterval when the timer resets, kept in 0..1: each repeat lowers it
		/// by 0.5 and every released frame raises it by deltaSeconds, capped at 1.
		/// </summary>
		private float m_repeatIntervalRatio = kRepeatIntervalRatioGrowthFactor;
		private static RangedFloat kRepeatInterval = new RangedFloat( 0.05f, 0.5f );

		public AnalogInputDigitizer( ) {
			m_currentInputIntensity = 0f;
			m_repeatIntervalRatio = kRepeatIntervalRatioGrowthFactor;
			m_isCurrentlyPressed = false;
			m_wasPressedOrRepeatedLastFrame = false;
			m_wasPressedDownLastFrame = false;
			m_wasReleasedLastFrame = false;
		}

		/// <summary>
		/// Press and release are judged against pressThreshold each call, and deltaSeconds drives
		/// both the hold timer and the recovery of the repeat ratio, so it must be the real frame
		/// time.
		/// </summary>
		public void UpdateAnalogInputDigitizer( float inputIntensity, float deltaSeconds, float pressThreshold ) {
			m_currentInputIntensity = inputIntensity;

			bool feelsPressed = ( inputIntensity > pressThreshold );
			m_wasPressedOrRepeatedLastFrame = false;
			m_wasPressedDownLastFrame = false;
			m_wasReleasedLastFrame = false;
			// A state change sets exactly one edge: the release flag, or both the press flag and
			// the press-or-repeat flag, so menu code reacting to press-or-repeat fires on the
			// first frame of a hold.
			if ( feelsPressed != m_isCurrentlyPressed ) {
				if ( m_isCurrentlyPressed ) {
					// Recently released
					m_wasReleasedLastFrame = true;
				} else {
					// Recently pressed
					m_wasPressedOrRepeatedLastFrame = true;
					m_wasPressedDownLastFrame = true;
				}
				m_isCurrentlyPressed = feelsPressed;

				// Reset timer
				m_pressTimer = kRepeatInterval.GetScaledValue( m_repeatIntervalRatio );
			} else if ( feelsPressed ) {
				// Held
				m_pressTimer -= deltaSeconds;
				// Each time the hold outlasts the timer a repeat fires and the ratio drops:
				// starting from 1 it becomes 0.5 after the first repeat and 0 after the second,
				// where the clamp keeps it.
				if ( m_pressTimer < 0 ) {
					// Time spent holding exceeded interval threshold
					m_wasPressedOrRepeatedLastFrame = true;
					m_repeatIntervalRatio -= kRepeatIntervalRatioDecrement;
					if ( m_repeatIntervalRatio < 0 ) {
						m_repeatIntervalRatio = 0;
					}

					// Reset timer
					m_pressTimer = kRepeatInterval.GetScaledValue( m_repeatIntervalRatio );
				}
			} else {
				// Not pressed
				m_repeatIntervalRatio += ( deltaSeconds * kRepeatIntervalRatioGrowthFactor );
				// After letting go, the ratio climbs back at one unit per second, so a tap 0.3 s
				// after a long hold starts at ratio 0.3 rather than 1, and quick re-presses keep
				// some of the faster repeat.
				if ( m_repeatIntervalRatio > kRepeatIntervalRatioGrowthFactor ) {
					m_repeatIntervalRatio = kRepeatIntervalRatioGrowthFactor;
				}

				// Reset timer
				m_pressTimer = kRepeatInterval.GetScaledValue( m_repeatIntervalRatio );
			}
		}
	};
		
	/// <summary>
	/// Shared device flag, passed by ref into mapping queries so they can switch it. It is also set
	/// by menu select and exit, by look-input comparison, and by directional input.
	/// </summary>
	private static bool s_usingMouseAndKeyboard = true;

	private static Vector2 s_lookInput = Vector2.zero;
	private static Vector3 s_movementInput = Vector3.zero;
	/// <summary>
	/// Summed raw mouse axes since the last FixedUpdateInputManager call;
	/// ExtractAccumulatedLookInput zeroes it after reading.
	/// </summary>
	private static Vector2 s_accumulatedMouseMovement = Vector2.zero;
	private static bool s_lookAndMovementInhibited = false;	
		
	// A reference to this array is publicly available because it has useful methods
	// that are tedious to do by hand in the caller(m_currentInputIntensity, etc.)!
	private static int kNumDirections = Enum.GetValues( typeof( TMCUINavigationDirection ) ).Length;
	private static AnalogInputDigitizer[ ] s_analogStickInput = UtilityMethods.CreatePopulatedArray(
		kNumDirections,
		( ) => { return new AnalogInputDigitizer( ); } );
	/// <summary>
	/// Public so callers can read per-direction fields such as m_currentInputIntensity or
	/// m_isCurrentlyPressed directly.
	/// </summary>
	public static AnalogInputDigitizer[ ] s_analogDPadInput = UtilityMethods.CreatePopulatedArray(
		kNumDirections,
		( ) => { return new AnalogInputDigitizer( ); } );
	
	/// <summary>
	/// Seconds left of generic inhibition. It is counted down only in UpdateInputManager, and only
	/// on frames when button input is inhibited for any reason, so it can drift below zero; every
	/// check uses &gt; 0.
	/// </summary>
	private static float s_inputInhibitionTimer = 0f;
	/// <summary>
	/// Only consulted while the timer is positive, where it lets look and movement through even
	/// though buttons stay blocked.
	/// </summary>
	private static bool s_lookAndMovementAllowedWhileInhibited = false;

	// Static so that input mappings can be accessed by Control Options code
	public static TMCInputMapping s_inputMappingMoveForward = new TMCInputMapping( KeyCode.W, InputControlType.None );
	/// <summary>
	/// Each mapping pairs a keyboard or mouse key with an InControl control. None on either side,
	/// as for Charge or the equip mappings, leaves that side unbound by default.
	/// </summary>
	public static TMCInputMapping s_inputMappingMoveBackwards = new TMCInputMapping( KeyCode.S, InputControlType.None );
	public static TMCInputMapping s_inputMappingMoveLeft = new TMCInputMapping( KeyCode.A, InputControlType.None );
	public static TMCInputMapping s_inputMappingMoveRight = new TMCInputMapping( KeyCode.D, InputControlType.None );
	public static TMCInputMapping s_inputMappingJump = new TMCInputMapping( KeyCode.Space, InputControlType.Action4 );
	public static TMCInputMapping s_inputMappingFrob = new TMCInputMapping( KeyCode.F, InputControlType.Action1 );
	public static TMCInputMapping s_inputMappingZoom = new TMCInputMapping( KeyCode.LeftShift, InputControlType.RightStickButton );
	public static TMCInputMapping s_inputMappingThrowPickup = new TMCInputMapping( KeyCode.F, InputControlType.RightBumper );
	public static TMCInputMapping s_inputMappingMap = new TMCInputMapping( KeyCode.M, InputControlType.DPadRight );
	public static TMCInputMapping s_inputMappingFill = new TMCInputMapping( KeyCode.Mouse0, InputControlType.RightTrigger );
	public static TMCInputMapping s_inputMappingDrain = new TMCInputMapping( KeyCode.Mouse1, InputControlType.LeftTrigger );
	public static TMCInputMapping s_inputMappingCharge = new TMCInputMapping( KeyCode.None, InputControlType.None );
	public static TMCInputMapping s_inputMappingInspect = new TMCInputMapping( KeyCode.E, InputControlType.Action3 );	
	public static TMCInputMapping s_inputMappingCycleAlly = new TMCInputMapping( KeyCode.Q, InputControlType.DPadUp );
	public static TMCInputMapping s_inputMappingInventory = new TMCInputMapping( KeyCode.I, InputControlType.Start );
	public static TMCInputMapping s_inputMappingCycleEquipment = new TMCInputMapping( KeyCode.Tab, InputControlType.LeftBumper );
	public static TMCInputMapping s_inputMappingEquipTrap = new TMCInputMapping( KeyCode.Alpha1, InputControlType.None );
	public static TMCInputMapping s_inputMappingEquipWaypoint = new TMCInputMapping( KeyCode.Alpha2, InputControlType.None );

	/// <summary>
	/// Clears the input eater stack so that eaters pushed before this call no longer block input or
	/// receive actions.
	/// </summary>
	public static void AwakenInputManager( ) {
		s_inputStack.Clear( );
	}

	// A time in seconds that input is inhibited for some standard delay
	// necessary when we don't want to accept input during some transition, but
	// want to be prepared to accept it quickly after.
	public static void InhibitInput( float duration = 0.25f, bool allowLookAndMovement = false ) {		
		// Overwrites rather than extends any running inhibition, so a short call can cut a longer
		// one; passing 0 ends it.
		s_inputInhibitionTimer = duration;
		s_lookAndMovementAllowedWhileInhibited = allowLookAndMovement;
	}

	/// <summary>
	/// Gates jump, crouch, movement and look. A non-empty input eater stack blocks look and
	/// movement outright, even for the eater on top.
	/// </summary>
	public static bool IsLookAndMovementInhibited( ) {
		// Inhibit input while during load/save or while app is ungainly
		if ( !SaveLoadManager.s_hasTriggeredLoadCompletionEvent || GlobalManagers.s_isAppExecutionPaused ) {
			return true;
		}
		if ( s_inputStack.Count > 0 ) {
			// Always inhibit look and movement if something is hogging input
			return true;
		}		
		// With allowLookAndMovement set by InhibitInput, a running timer stops buttons but not
		// this gate.
		return ( !s_lookAndMovementAllowedWhileInhibited && s_inputInhibitionTimer > 0f );			
	}

	/// <summary>
	/// Gates most button queries. When input eaters are stacked, only a query that passes the top
	/// eater gets through; a null querier is blocked, and so is any other eater.
	/// </summary>
	public static bool IsButtonInputInhibited( TMCInputEaterInterface queryingInputEater = null ) {
		// Inhibit input while during load/save or while app is ungainly or while generically delayed
		if ( !SaveLoadManager.s_hasTriggeredLoadCompletionEvent || GlobalManagers.s_isAppExecutionPaused || s_inputInhibitionTimer > 0f ) {
			return true;
		}
		if ( s_inputStack.Count > 0 ) {
			if ( queryingInputEater == null ) {
				return true;
			}
			return ( queryingInputEater != s_inputStack.Peek( ) );
		}		
		return false;
	}

	public static bool IsUsingMouseAndKeyboard( ) {
		return s_usingMouseAndKeyboard;
	}

	public static bool IsAttemptingCycleAlly( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		// Edge query: true only on the frame the mapping went down, unlike the held checks used
		// for Frob, Throw and Zoom below.
		return s_inputMappingCycleAlly.WasPressedDownLastFrame( ref s_usingMouseAndKeyboard );
	}

	public static bool IsAttemptingFrob( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		return s_inputMappingFrob.IsCurrentlyPressedDown( ref s_usingMouseAndKeyboard );
	}

	public static bool IsAttemptingThrow( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		return s_inputMappingThrowPickup.IsCurrentlyPressedDown( ref s_usingMouseAndKeyboard );
	}

	public static bool IsAttemptingInspect( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		return s_inputMappingInspect.WasPressedDownLastFrame( ref s_usingMouseAndKeyboard );
	}

	public static bool IsAttemptingPickup( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		// Uses the same mapping and held check as IsAttemptingThrow, so both report true together.
		return s_inputMappingThrowPickup.IsCurrentlyPressedDown( ref s_usingMouseAndKeyboard );
	}
	
	public static bool IsAttemptingSkyBastardWalkToggle( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		// Reads the R key and right bumper directly rather than through a mapping, so remapping in
		// the options does not affect this action.
		return Input.GetKeyDown( KeyCode.R ) || InputManager.ActiveDevice.RightBumper.WasPressed;
	}
	
	public static bool IsAttemptingZoom( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		return s_inputMappingZoom.IsCurrentlyPressedDown( ref s_usingMouseAndKeyboard );
	}

	public static float GetFillIntensity( ) {
		if ( IsButtonInputInhibited( ) ) {
			return 0;
		}
		// Unlike the bool checks, this returns a graded intensity and does not pass the device
		// flag, so reading it never switches devices.
		return s_inputMappingFill.GetInputIntensity( );
	}

	public static bool IsAttemptingFill( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		return s_inputMappingFill.IsCurrentlyPressedDown( ref s_usingMouseAndKeyboard );
	}

	public static bool IsAttemptingDrain( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		return s_inputMappingDrain.IsCurrentlyPressedDown( ref s_usingMouseAndKeyboard );
	}

	public static bool IsAttemptingCharge( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		// True when the dedicated Charge mapping is held, or when Fill and Drain are both held at
		// once.
		return (s_inputMappingCharge.IsCurrentlyPressedDown( ref s_usingMouseAndKeyboard ) || (s_inputMappingFill.IsCurrentlyPressedDown(ref s_usingMouseAndKeyboard) && s_inputMappingDrain.IsCurrentlyPressedDown(ref s_usingMouseAndKeyboard)));
	}
	
	public static bool IsAttemptingOptions( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		// Any of Escape or the controller's Back, Select, Menu or Share buttons counts, checked as
		// just-pressed edges.
		return Input.GetKeyDown( KeyCode.Escape ) || 
			   InputManager.ActiveDevice.GetControl( InputControlType.Back ).WasPressed ||
			   InputManager.ActiveDevice.GetControl( InputControlType.Select ).WasPressed ||
			   InputManager.ActiveDevice.GetControl( InputControlType.Menu ).WasPressed ||
			   InputManager.ActiveDevice.GetControl( InputControlType.Share ).WasPressed
		;
	}

	public static bool IsAttemptingInventory( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		// Skipped while MindSpaceUIManager has inspected behaviors, so the inventory cannot open
		// over an inspection.
		if ( null != MindSpaceUIManager.m_InspectedBehaviors ) {
			// Ignore Inventory input while Mabel is Inspecting
			return false;
		}
		return s_inputMappingInventory.WasPressedDownLastFrame( ref s_usingMouseAndKeyboard );
	}
	
	public static bool IsAttemptingMap( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		return s_inputMappingMap.WasPressedDownLastFrame( ref s_usingMouseAndKeyboard );
	}
	
	public static bool IsAttemptingTileCycleLeft( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		// Positive scroll cycles left and negative scroll cycles right; the cycle-equipment
		// mapping only drives the right direction.
		return Input.GetAxisRaw( "Mouse ScrollWheel" ) > 0;
	}
	
	public static bool IsAttemptingTileCycleRight( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		return Input.GetAxisRaw( "Mouse ScrollWheel" ) < 0 || s_inputMappingCycleEquipment.WasPressedDownLastFrame( ref s_usingMouseAndKeyboard );
	}
	
	public static bool IsAttemptingTilePlacement( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		return Input.GetKeyDown( KeyCode.Mouse0 ) || InputManager.ActiveDevice.RightTrigger.WasPressed;
	}
	
	public static bool IsAttemptingTileRemoval( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		return Input.GetKeyDown( KeyCode.Mouse1 ) || InputManager.ActiveDevice.LeftTrigger.WasPressed;
	}

	// Sometimes the mouse X and Y can get locked to specific values when the UnityEngine.Cursor mode is locked.
	// This function can be queried to allow the mouse to move when we don't want to lock it back into place.
	public static bool IsAttemptingFreeMouse( ) {
		// Deliberately not gated by inhibition, so freeing the cursor works during dialogs and
		// loads.
		return ( Input.GetKey( KeyCode.LeftControl ) || Input.GetKey( KeyCode.RightControl ) );
	}

	/// <summary>
	/// bSustained true asks whether jump is held, for variable jump height; false asks for the
	/// press edge only, so one tap yields one jump.
	/// </summary>
	public static bool IsAttemptingJump( bool bSustained ) {
		if ( IsLookAndMovementInhibited( ) ) {
			return false;
		}
		return bSustained ? s_inputMappingJump.IsCurrentlyPressedDown( ref s_usingMouseAndKeyboard ) : 
							s_inputMappingJump.WasPressedDownLastFrame( ref s_usingMouseAndKeyboard );
	}

	public static bool IsAttemptingCrouch( ) {
		if ( IsLookAndMovementInhibited( ) ) {
			return false;
		}
		return Input.GetKey( KeyCode.C ) || InputManager.ActiveDevice.Action2.IsPressed;
	}

	public static bool IsAttemptingSelectTrap( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		return s_inputMappingEquipTrap.WasPressedDownLastFrame( ref s_usingMouseAndKeyboard );
	}

	public static bool IsAttemptingSelectWaypointTool( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		return s_inputMappingEquipWaypoint.WasPressedDownLastFrame( ref s_usingMouseAndKeyboard );
	}

	public static bool IsAttemptingEquipmentCycle( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		// Any nonzero scroll in either direction, or the cycle-equipment edge, counts as a cycle
		// request.
		return Input.GetAxisRaw( "Mouse ScrollWheel" ) != 0 || s_inputMappingCycleEquipment.WasPressedDownLastFrame( ref s_usingMouseAndKeyboard );
	}
	
	/// <summary>
	/// Callers must ignore inputDirection when this returns false. Digitizer directions win over
	/// arrow keys, and are scanned in enum order so the lowest index among those pressed is
	/// reported.
	/// </summary>
	public static bool IsAttemptingAnyMenuDirection( out TMCUINavigationDirection inputDirection, bool allowAnalogStickInput = false, TMCInputEaterInterface queryingInputEater = null ) {
		if ( IsButtonInputInhibited( queryingInputEater ) ) {
			inputDirection = TMCUINavigationDirection.Down;
			return false;
		}
		for ( int iDirection = s_analogStickInput.Length, directionIter = 0; directionIter < iDirection; ++directionIter ) {
			// D-pad pulses always count, but stick pulses only when allowAnalogStickInput is set.
			// Both include auto-repeat, while the arrow keys below only report the initial
			// key-down.
			if ( ( allowAnalogStickInput && s_analogStickInput[ directionIter ].m_wasPressedOrRepeatedLastFrame ) ||
				 s_analogDPadInput[ directionIter ].m_wasPressedOrRepeatedLastFrame ) {
				inputDirection = (TMCUINavigationDirection)directionIter;
				return true;
			}
		}
		if ( Input.GetKeyDown( KeyCode.UpArrow ) ) {
			inputDirection = TMCUINavigationDirection.Up;
			return true;
		} else if ( Input.GetKeyDown( KeyCode.DownArrow ) ) {
			inputDirection = TMCUINavigationDirection.Down;
			return true;
		} else if ( Input.GetKeyDown( KeyCode.LeftArrow ) ) {
			inputDirection = TMCUINavigationDirection.Left;
			return true;
		} else if ( Input.GetKeyDown( KeyCode.RightArrow ) ) {
			inputDirection = TMCUINavigationDirection.Right;
			return true;
		}
		inputDirection = TMCUINavigationDirection.Up;
		return false;
	}

	public static bool IsAttemptingMenuSelect( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		// Mouse0 counts as select here, so a left click both selects and switches the device flag
		// to mouse and keyboard.
		if ( Input.GetKeyDown( KeyCode.Return ) || Input.GetKeyDown( KeyCode.KeypadEnter ) || Input.GetKeyDown( KeyCode.Mouse0 ) ) {
			s_usingMouseAndKeyboard = true;
			return true;
		} else if ( InputManager.ActiveDevice.Action1.WasPressed ) {
			s_usingMouseAndKeyboard = false;
			return true;
		}
		return false;
	}

	public static bool IsAttemptingMenuExit( ) {
		if ( IsButtonInputInhibited( ) ) {
			return false;
		}
		// Be sure to check actual buttons first because it has the effect of
		// updating the assumption of whether we are using keyboard or not immediately
		if ( InputManager.ActiveDevice.Action2.WasPressed ||
			 InputManager.ActiveDevice.GetControl( InputControlType.Back ).WasPressed ||
			 InputManager.ActiveDevice.GetControl( InputControlType.Start ).WasPressed ||
			 InputManager.ActiveDevice.GetControl( InputControlType.Options ).WasPressed ||
			 InputManager.ActiveDevice.GetControl( InputControlType.Share ).WasPressed ) {
			s_usingMouseAndKeyboard = false;
			return true;
		} else if ( Input.GetKeyDown( KeyCode.Escape ) ) {
			s_usingMouseAndKeyboard = true;
			return true;
		}
		return false;
	}

	public static bool IsAttemptingSkipCinematic( ) {
		// Level check rather than edge, and not gated by inhibition, so a caller can time how long
		// the button is held.
		bool isAttempting = InputManager.ActiveDevice.Action2.IsPressed || 
							Input.GetKey( KeyCode.Escape );
		return isAttempting;
	}

	public static Vector3 GetMovementInput( ) {
		return s_movementInput;
	}

	/// <summary>
	/// Keyboard and controller are mutually exclusive here: the keyboard path is used only while
	/// the device flag says mouse and keyboard, and the left stick is read otherwise.
	/// </summary>
	private static Vector3 CalculateMovementInput( bool inputInhibited ) {
		if ( inputInhibited ) {
			return Vector3.zero;
		}
		
		float xMovement = 0;
		float zMovement = 0;
		if ( s_usingMouseAndKeyboard ) {
			if ( s_inputMappingMoveForward.IsCurrentlyPressedDown( ref s_usingMouseAndKeyboard ) ) {
				// Opposite keys cancel: W plus S leaves z at 0.
				++zMovement;
			}
			if ( s_inputMappingMoveBackwards.IsCurrentlyPressedDown( ref s_usingMouseAndKeyboard ) ) {
				--zMovement;
			}
			if ( s_inputMappingMoveRight.IsCurrentlyPressedDown( ref s_usingMouseAndKeyboard ) ) {
				++xMovement;
			}
			if ( s_inputMappingMoveLeft.IsCurrentlyPressedDown( ref s_usingMouseAndKeyboard ) ) {
				--xMovement;
			}
		} else {
			xMovement = InputManager.ActiveDevice.LeftStickX.RawValue;
			zMovement = InputManager.ActiveDevice.LeftStickY.RawValue;
			// Normalize to avoid silly values around dead zones
			float xMagnitude = Mathf.Abs( xMovement );
			if ( xMagnitude < DEAD_ZONE_THRESHOLD ) {
				xMovement = 0;
			} else if ( xMovement > 0 ) {
				xMovement = Mathf.InverseLerp( DEAD_ZONE_THRESHOLD, 1f, xMagnitude );
			} else {
				xMovement = -Mathf.InverseLerp( DEAD_ZONE_THRESHOLD, 1f, xMagnitude );
			}
			float zMagnitude = Mathf.Abs( zMovement );
			if ( zMagnitude < DEAD_ZONE_THRESHOLD ) {
				zMovement = 0;
			} else if ( zMovement > 0 ) {
				zMovement = Mathf.InverseLerp( DEAD_ZONE_THRESHOLD, 1f, zMagnitude );
			} else {
				zMovement = -Mathf.InverseLerp( DEAD_ZONE_THRESHOLD, 1f, zMagnitude );
			}
		}
		
		Vector3 movementInput = new Vector3( xMovement, 0, zMovement );
		// Diagonals are clamped to unit length: W plus D gives (1, 0, 1), whose squared length 2
		// is normalized to about (0.707, 0, 0.707). Smaller stick vectors are left as they are.
		if ( movementInput.sqrMagnitude > 1 ) {
			movementInput.Normalize( );
		}
		return movementInput;
	}

	public static Vector2 GetLookInput( ) {
		return s_lookInput;
	}

	// Because we sample look input in FixedUpdate, but it shouldn't rely
	// on calling it that frequently, we'll buffer up mouse movements.

	private static void AccumulateMouseMovement( ) {
		// Track accumulated values in a Vector2 so that we can check if they're
		// zeroed-out and extract them all at once in a method.
		// Unity's mouse axes don't respect timeBeingScale, so we can't just
		// premultiply these axes by deltaSeconds during a FixedUpdate.		
		s_accumulatedMouseMovement.x += Input.GetAxisRaw( "Mouse X" );
		// Raw axes are summed unscaled across Update calls until the next fixed step drains them.
		s_accumulatedMouseMovement.y += Input.GetAxisRaw( "Mouse Y" );
	}

	private static Vector2 ExtractAccumulatedLookInput( bool inputInhibited ) {
		float xLookControllerThisFrame = InputManager.ActiveDevice.RightStickX.RawValue;
		float magnitude = Mathf.Abs( xLookControllerThisFrame );
		if ( magnitude < DEAD_ZONE_THRESHOLD ) {
			xLookControllerThisFrame = 0f;
		} else if ( xLookControllerThisFrame > 0 ) {
			xLookControllerThisFrame = Mathf.InverseLerp( DEAD_ZONE_THRESHOLD, 1f, magnitude );
		} else {
			xLookControllerThisFrame = -Mathf.InverseLerp( DEAD_ZONE_THRESHOLD, 1f, magnitude );
		}
		float yLookControllerThisFrame = InputManager.ActiveDevice.RightStickY.RawValue;
		magnitude = Mathf.Abs( yLookControllerThisFrame );
		if ( magnitude < DEAD_ZONE_THRESHOLD ) {
			yLookControllerThisFrame = 0f;
		} else if ( yLookControllerThisFrame > 0 ) {
			// Stick Y is mapped with the opposite sign to stick X, so pushing up yields negative
			// look Y.
			yLookControllerThisFrame = -Mathf.InverseLerp( DEAD_ZONE_THRESHOLD, 1f, magnitude );
		} else {
			yLookControllerThisFrame = Mathf.InverseLerp( DEAD_ZONE_THRESHOLD, 1f, magnitude );
		}

		float xLookMouseThisFrame = s_accumulatedMouseMovement.x;
		float yLookMouseThisFrame = s_accumulatedMouseMovement.y;

		s_accumulatedMouseMovement.x = 0;
		s_accumulatedMouseMovement.y = 0;

		// The device flag follows whichever source moved more this step, measured as the sum of
		// absolute X and Y. Equal totals, including both at zero, leave the flag unchanged, so
		// stillness keeps the last device.
		float lookControllerOffset = Mathf.Abs( xLookControllerThisFrame ) + Mathf.Abs( yLookControllerThisFrame );
		float lookMouseOffset = Mathf.Abs( xLookMouseThisFrame ) + Mathf.Abs( yLookMouseThisFrame );
		if ( lookControllerOffset != lookMouseOffset ) {
			s_usingMouseAndKeyboard = lookControllerOffset < lookMouseOffset;
		}
		// Runs after the buffer is cleared and the device is chosen, so inhibited frames still
		// discard mouse motion and can still switch the device flag.
		if ( inputInhibited ) {
			return Vector2.zero;
		}

		Vector2 lookInput;
		if ( s_usingMouseAndKeyboard ) {
			// Mouse look is passed through unclamped, while controller look is limited to unit
			// length below.
			lookInput = new Vector2( xLookMouseThisFrame, yLookMouseThisFrame );
		} else {
			lookInput = new Vector2( xLookControllerThisFrame, yLookControllerThisFrame );
			if ( lookInput.sqrMagnitude > 1 ) {
				lookInput.Normalize( );
			}
		}
		return lookInput;
	}


	public static void FixedUpdateInputManager( float fDeltaSeconds ) {
		// Uses the look/movement flag from the last UpdateInputManager call, so the two updates
		// must both run for look input to follow inhibition.
		s_lookInput = ExtractAccumulatedLookInput( s_lookAndMovementInhibited );
	}

	public static void UpdateInputManager( float fDeltaSeconds ) {
		bool inputInhibited = IsButtonInputInhibited( );
		// When buttons are not inhibited, the flag is replaced below by the player and cutscene
		// check. Buttons being free already means no load wait, no pause, no running timer and no
		// eaters, so this first result would be false then anyway.
		s_lookAndMovementInhibited = IsLookAndMovementInhibited( );
		if ( inputInhibited ) {
			// The timer is counted down here only, and only on inhibited frames, so calling
			// InhibitInput sets how many seconds of frames pass before buttons return.
			s_inputInhibitionTimer -= fDeltaSeconds;
		} else {
			// Check for cut scene mode, refer to PC control state if not in cut scene
			s_lookAndMovementInhibited = !PlayerInput.InputEnabled || WorldManager.s_PlayerBody.m_InCutscene;
		}

		AccumulateMouseMovement( );
		s_movementInput = CalculateMovementInput( s_lookAndMovementInhibited );

		InputDevice activeDevice = InputManager.ActiveDevice;
		// Up takes DPadY and LeftStickY as they are and RightStickY negated, and Down takes the
		// reverse signs, so each direction's digitizer sees a positive value only when pushed its
		// own way.
		float leftRightDpadIntensity = activeDevice.DPadY.RawValue;
		float upDownDpadIntensity = activeDevice.DPadX.RawValue;
		float leftRightLeftStickIntensity = activeDevice.LeftStickY.RawValue;
		float upDownLeftStickIntensity = activeDevice.LeftStickX.RawValue;
		float leftRightRightStickIntensity = activeDevice.RightStickY.RawValue;
		float upDownRightStickIntensity = activeDevice.RightStickX.RawValue;

		CheckDirectionalInput( TMCUINavigationDirection.Up, leftRightDpadIntensity, leftRightLeftStickIntensity,
							   -leftRightRightStickIntensity, fDeltaSeconds );
		CheckDirectionalInput( TMCUINavigationDirection.Down, -leftRightDpadIntensity, -leftRightLeftStickIntensity,
							   leftRightRightStickIntensity, fDeltaSeconds );
		CheckDirectionalInput( TMCUINavigationDirection.Left, -upDownDpadIntensity, -upDownLeftStickIntensity,
							   -upDownRightStickIntensity, fDeltaSeconds );
		CheckDirectionalInput( TMCUINavigationDirection.Right, upDownDpadIntensity, upDownLeftStickIntensity,
							   upDownRightStickIntensity, fDeltaSeconds );
		// Runs last so the action it reports is judged against this frame's device and inhibition
		// state.
		FeedInputStack( );
	}

	private static void CheckDirectionalInput( TMCUINavigationDirection navDirection,
											   float dpadIntensity, float leftStickIntensity, float rightStickIntensity,
											   float deltaSeconds ) {
		// We don't check for input registered by the right stick here, but we do
		// combine its intensity with the left stick when considering whether the
		// user was intending to navigate and match it with the current input method

		int navDirectionIndex = (int)navDirection;

		float inputIntensity = dpadIntensity;
		s_analogDPadInput[ navDirectionIndex ].UpdateAnalogInputDigitizer(
			inputIntensity, deltaSeconds, ANALOG_MENU_NAV_PRESS_THRESHOLD );

		inputIntensity = leftStickIntensity;
		// The stick digitizer takes the larger of the two sticks in this direction, so either
		// stick can navigate.
		inputIntensity = Mathf.Max( inputIntensity, rightStickIntensity );
		s_analogStickInput[ navDirectionIndex ].UpdateAnalogInputDigitizer(
			inputIntensity, deltaSeconds, ANALOG_MENU_NAV_PRESS_THRESHOLD );
			
		// Directional input can only switch from mouse and keyboard to controller, never back; a
		// digitizer held past 0.8 flips it.
		if ( !s_usingMouseAndKeyboard ) {
			return;
		}
		if ( s_analogStickInput[ navDirectionIndex ].m_isCurrentlyPressed ||
			 s_analogDPadInput[ navDirectionIndex ].m_isCurrentlyPressed ) {
			s_usingMouseAndKeyboard = false;
		}
	}

	/// <summary>
	/// Checked in priority order, and only the first match is reported, so a frame with both select
	/// and exit pressed yields MenuSelect.
	/// </summary>
	private static TMCInputAction CheckForInputAction( ) {
		if ( InputManager.ActiveDevice.Action1.WasPressed || Input.GetKeyDown( KeyCode.Return ) || Input.GetKeyDown( KeyCode.KeypadEnter ) ) {
			return TMCInputAction.MenuSelect;
		} else if ( InputManager.ActiveDevice.Action2.WasPressed ||
					InputManager.ActiveDevice.GetControl( InputControlType.Start ).WasPressed ||
					InputManager.ActiveDevice.GetControl( InputControlType.Back ).WasPressed ||
					InputManager.ActiveDevice.GetControl( InputControlType.Options ).WasPressed ||
					InputManager.ActiveDevice.GetControl( InputControlType.Share ).WasPressed ||
					Input.GetKeyDown( KeyCode.Escape ) ) {
			return TMCInputAction.MenuExit;
		} else if ( s_inputMappingFill.WasPressedDownLastFrame( ref s_usingMouseAndKeyboard ) ) {
			return TMCInputAction.Fill;
		} else if ( s_inputMappingFrob.WasPressedDownLastFrame( ref s_usingMouseAndKeyboard ) ) {
			return TMCInputAction.Frob;
		} else if ( s_inputMappingThrowPickup.WasPressedDownLastFrame( ref s_usingMouseAndKeyboard ) ) {
			return TMCInputAction.ThrowPickup;
		}
		return TMCInputAction.None;
	}

	private static void FeedInputStack( ) {
		if ( s_inputStack.Count == 0 ) {
			return;
		}
		// While the timer runs, such as just after a push or pop, no action reaches the eater, so
		// the press that opened a dialog is not also fed to it.
		if ( s_inputInhibitionTimer > 0f ) {
			return;
		}
		// Give the current head input eater an input action to act upon when
		// there has been a change to input this frame
		TMCInputEaterInterface inputEater = s_inputStack.Peek( );
		TMCInputAction inputAction = CheckForInputAction( );
		if ( inputAction != TMCInputAction.None ) {
			// Only the top eater receives actions; eaters below it hear nothing until those above
			// are popped.
			inputEater.OnInputAction( inputAction );
		}
	}

	// PushInputEater usually implies PopInputEater eventually, so try not to use it
	// in situations where the number of matches is uncertain
	public static void PushInputEater( TMCInputEaterInterface inputEater ) {
		// Delay tihngs a little like when a User/AI interacts with a dialog box
		s_inputInhibitionTimer = Mathf.Max( kInputInhibitionForHoldDataSettle );
		// Pushing the same eater twice trips the assert, and blocks from here onward until popped.
		UtilityMethods.Assert( !s_inputStack.Contains( inputEater ), "PushInputEater got called redundantly for " +
							   inputEater.GetType( ).ToString( ) );
		s_inputStack.Push( inputEater );
	}

	public static void PopInputEater( TMCInputEaterInterface inputEater ) {
		// Popping an eater that is not on the stack is a silent no-op, so a second pop of the same
		// eater is harmless.
		if ( !s_inputStack.Contains( inputEater ) ) {
			return;
		}
		// Only the top eater may be popped; the assert fires if a lower one is passed, and the top
		// entry is popped either way.
		UtilityMethods.Assert( inputEater == s_inputStack.Peek( ), "PopInputEater got illegally called for " + inputEater.GetType( ).ToString( ) );
		s_inputStack.Pop( );
		// Applies a fresh inhibition with look and movement blocked, so the button that closed the
		// eater does not also act on what lies beneath.
		InhibitInput( kInputInhibitionForHoldDataSettle, false );
	}

	const float kInputInhibitionForHoldDataSettle = 0.25f;
	private static Stack< TMCInputEaterInterface > s_inputStack = new Stack< TMCInputEaterInterface >( );

	public static bool UpdateNavigationInputForUI( Selectable defaultNavigatedButton,
												   TMCInputEaterInterface queryingInputEater = null ) {
		// Check for most recent intention to jump up, down, left, right, and if so, look at how
		// the gameobject the EventSystem says is currently selected expresses its up, down,
		// left, and right jump intentions.  Actual navigation can be inhibited due to special
		// conditions like time, but only if the gameobject didn't remap its navigation in the
		// same direction we made the check for, and only if the abort check passes.
        
		TMCUINavigationDirection navDirection;
		// Stick input is not allowed here, so only d-pad pulses and arrow key presses navigate.
		if ( !IsAttemptingAnyMenuDirection( out navDirection, false, queryingInputEater ) ) {
			return false;
		}

		Selectable navBtn = null;
		GameObject gameObject = EventSystem.current.currentSelectedGameObject;
		if ( gameObject ) {
			navBtn = gameObject.GetComponent< Selectable >( );
		}
		// With nothing selected, or the selection hidden, the default button is selected and false
		// is returned even though a direction was pressed.
		if ( null == navBtn || !navBtn.gameObject.activeInHierarchy ) {
			defaultNavigatedButton.Select( );
			return false;
		}
		
		Selectable btnToSelect = null;
		switch ( navDirection ) {
		case TMCUINavigationDirection.Up:
			// Follows navigation links in the chosen direction past inactive selectables until an
			// active one is found or the chain ends in null.
			do {
				btnToSelect = navBtn.FindSelectableOnUp( );
				navBtn = btnToSelect;
			} while ( btnToSelect && !btnToSelect.gameObject.activeInHierarchy );
			break;
		case TMCUINavigationDirection.Down:
			do {
				btnToSelect = navBtn.FindSelectableOnDown( );
				navBtn = btnToSelect;
			} while ( btnToSelect && !btnToSelect.gameObject.activeInHierarchy );
			break;
		case TMCUINavigationDirection.Left:
			do {
				btnToSelect = navBtn.FindSelectableOnLeft( );
				navBtn = btnToSelect;
			} while ( btnToSelect && !btnToSelect.gameObject.activeInHierarchy );
			break;
		case TMCUINavigationDirection.Right:
			do {
				btnToSelect = navBtn.FindSelectableOnRight( );
				navBtn = btnToSelect;
			} while ( btnToSelect && !btnToSelect.gameObject.activeInHierarchy );
			break;
		}
		// True only when a new selectable was chosen; running off the end keeps the current
		// selection and returns false.
		if ( null != btnToSelect ) {
			btnToSelect.Select( );
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Each mapping is stored under its field name as a key; the same key strings must be used in
	/// LoadInputMappings for saved bindings to be found.
	/// </summary>
	public static void SaveInputMappings( ES2Writer activeWriter ) {
		s_inputMappingMoveForward.SaveInputMapping( activeWriter, "s_inputMappingMoveForward" );
		s_inputMappingMoveBackwards.SaveInputMapping( activeWriter, "s_inputMappingMoveBackwards" );
		s_inputMappingMoveLeft.SaveInputMapping( activeWriter, "s_inputMappingMoveLeft" );
		s_inputMappingMoveRight.SaveInputMapping( activeWriter, "s_inputMappingMoveRight" );
		s_inputMappingJump.SaveInputMapping( activeWriter, "s_inputMappingJump" );
		s_inputMappingFrob.SaveInputMapping( activeWriter, "s_inputMappingFrob" );
		s_inputMappingZoom.SaveInputMapping( activeWriter, "s_inputMappingZoom" );
		s_inputMappingThrowPickup.SaveInputMapping( activeWriter, "s_inputMappingThrowPickup" );
		s_inputMappingMap.SaveInputMapping( activeWriter, "s_inputMappingMap" );
		s_inputMappingFill.SaveInputMapping( activeWriter, "s_inputMappingFill" );
		s_inputMappingDrain.SaveInputMapping( activeWriter, "s_inputMappingDrain" );
		s_inputMappingCharge.SaveInputMapping( activeWriter, "s_inputMappingCharge" );
		s_inputMappingInspect.SaveInputMapping( activeWriter, "s_inputMappingInspect" );
		s_inputMappingCycleAlly.SaveInputMapping( activeWriter, "s_inputMappingCycleAlly" );
		s_inputMappingInventory.SaveInputMapping( activeWriter, "s_inputMappingInventory" );
		s_inputMappingCycleEquipment.SaveInputMapping( activeWriter, "s_inputMappingCycleEquipment" );
		s_inputMappingEquipTrap.SaveInputMapping( activeWriter, "s_inputMappingEquipTrap" );
		s_inputMappingEquipWaypoint.SaveInputMapping( activeWriter, "s_inputMappingEquipWaypoint" );
	}
	
	/// <summary>
	/// Reads each mapping back under the same key written by SaveInputMappings; the keys in the two
	/// methods must stay identical.
	/// </summary>
	public static void LoadInputMappings( ES2Reader activeReader ) {		
		s_inputMappingMoveForward.LoadInputMapping( activeReader, "s_inputMappingMoveForward" );
		s_inputMappingMoveBackwards.LoadInputMapping( activeReader, "s_inputMappingMoveBackwards" );
		s_inputMappingMoveLeft.LoadInputMapping( activeReader, "s_inputMappingMoveLeft" );
		s_inputMappingMoveRight.LoadInputMapping( activeReader, "s_inputMappingMoveRight" );
		s_inputMappingJump.LoadInputMapping( activeReader, "s_inputMappingJump" );
		s_inputMappingFrob.LoadInputMapping( activeReader, "s_inputMappingFrob" );
		s_inputMappingZoom.LoadInputMapping( activeReader, "s_inputMappingZoom" );
		s_inputMappingThrowPickup.LoadInputMapping( activeReader, "s_inputMappingThrowPickup" );
		s_inputMappingMap.LoadInputMapping( activeReader, "s_inputMappingMap" );
		s_inputMappingFill.LoadInputMapping( activeReader, "s_inputMappingFill" );
		s_inputMappingDrain.LoadInputMapping( activeReader, "s_inputMappingDrain" );
		s_inputMappingCharge.LoadInputMapping( activeReader, "s_inputMappingCharge" );
		s_inputMappingInspect.LoadInputMapping( activeReader, "s_inputMappingInspect" );
		s_inputMappingCycleAlly.LoadInputMapping( activeReader, "s_inputMappingCycleAlly" );
		s_inputMappingInventory.LoadInputMapping( activeReader, "s_inputMappingInventory" );
		s_inputMappingCycleEquipment.LoadInputMapping( activeReader, "s_inputMappingCycleEquipment" );
		s_inputMappingEquipTrap.LoadInputMapping( activeReader, "s_inputMappingEquipTrap" );
		s_inputMappingEquipWaypoint.LoadInputMapping( activeReader, "s_inputMappingEquipWaypoint" );
	}	
}
