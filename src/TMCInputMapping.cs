/*
 * Binds one action to a keyboard or mouse key and to a gamepad control, each with a fixed default,
 * and answers held, pressed and released queries against both. Each query checks the key first and
 * reports, through a ref flag, which device matched, so callers can track the active input method.
 * That flag then picks which binding GetInputName describes and which one ResetToDefault restores.
 */
using UnityEngine;
using InControl;

public class TMCInputMapping
{
	private KeyCode m_keyCode;
	/// <summary>
	/// The defaults are readonly and set only by the constructors, so ResetToDefault can restore
	/// them after any rebinding.
	/// </summary>
	private readonly KeyCode m_defaultKeyCode;
	
	private InputControlType m_buttonCode;
	private readonly InputControlType m_defaultButtonCode;
	
	public TMCInputMapping(KeyCode keyCode, InputControlType gamepadButtonType)
	{
		m_keyCode = keyCode;
		m_defaultKeyCode = keyCode;
		
		m_buttonCode = gamepadButtonType;
		m_defaultButtonCode = gamepadButtonType;
	}

	/// <summary>
	/// Copies the current bindings and the defaults, so the copy resets to the same originals.
	/// </summary>
	public TMCInputMapping(TMCInputMapping rhs)
	{
		m_keyCode = rhs.m_keyCode;
		m_defaultKeyCode = rhs.m_defaultKeyCode;

		m_buttonCode = rhs.m_buttonCode;
		m_defaultButtonCode = rhs.m_defaultButtonCode;
	}

	/// <summary>
	/// Only the given device's binding is reset; the other keeps any custom value.
	/// </summary>
	public void ResetToDefault(bool usingMouseAndKeyboard)
	{
		if(usingMouseAndKeyboard)
		{
			m_keyCode = m_defaultKeyCode;
		}
		else
		{
			m_buttonCode = m_defaultButtonCode;
		}
	}

	public void SetKeyCode(KeyCode keyCode)
	{
		m_keyCode = keyCode;
	}

	public void SetButton(InputControlType buttonType)
	{
		m_buttonCode = buttonType;
	}

	public KeyCode GetCurrentKeyCode()
	{
		return m_keyCode;
	}

	public InputControlType GetCurrentButton()
	{
		return m_buttonCode;
	}
	
	public bool IsCurrentlyPressedDown(ref bool usingMouseAndKeyboard)
	{
		// None means unbound and is skipped. The key is checked first, so when both inputs are
		// held the flag reports keyboard.
		if(m_keyCode != KeyCode.None && Input.GetKey(m_keyCode))
		{
			usingMouseAndKeyboard = true;
			return true;
		}
		// The control is read from InControl's active device, so only the gamepad currently active
		// counts.
		if(m_buttonCode != InputControlType.None && InControl.InputManager.ActiveDevice.GetControl(m_buttonCode).IsPressed)
		{
			usingMouseAndKeyboard = false;
			return true;
		}
		// When nothing matches, usingMouseAndKeyboard is left unchanged, so the caller's last
		// known device persists.
		return false;
	}
	
	/// <summary>
	/// Uses the same key-then-button order as IsCurrentlyPressedDown, but is true only on the frame
	/// the press begins.
	/// </summary>
	public bool WasPressedDownLastFrame(ref bool usingMouseAndKeyboard)
	{
		if(m_keyCode != KeyCode.None && Input.GetKeyDown(m_keyCode))
		{
			usingMouseAndKeyboard = true;
			return true;
		}
		if(m_buttonCode != InputControlType.None && InControl.InputManager.ActiveDevice.GetControl(m_buttonCode).WasPressed)
		{
			usingMouseAndKeyboard = false;
			return true;
		}
		return false;
	}
	
	public bool WasReleasedLastFrame(ref bool usingMouseAndKeyboard)
	{
		if(m_keyCode != KeyCode.None && Input.GetKeyUp(m_keyCode))
		{
			usingMouseAndKeyboard = true;
			return true;
		}
		if(m_buttonCode != InputControlType.None && InControl.InputManager.ActiveDevice.GetControl(m_buttonCode).WasReleased)
		{
			usingMouseAndKeyboard = false;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Named special keys come from TMCStrings, digits and symbols become their character, keypad
	/// keys get the NUMPAD prefix, and anything else falls back to the enum name.
	/// </summary>
	public static string GetKeyName(KeyCode k)
	{
		switch(k)
		{
			// Symbol keys
		case KeyCode.Space:
			return TMCStrings.SPACE;
			// Mouse keys
		case KeyCode.Mouse0:
			return TMCStrings.LEFT_MOUSE_BUTTON;
		case KeyCode.Mouse1:
			return TMCStrings.RIGHT_MOUSE_BUTTON;
		case KeyCode.Mouse2:
			return TMCStrings.MIDDLE_MOUSE_BUTTON;
		case KeyCode.LeftShift:
			return TMCStrings.L_SHIFT;
		case KeyCode.RightShift:
			return TMCStrings.R_SHIFT;
		case KeyCode.LeftAlt:
			return TMCStrings.L_ALT;
		case KeyCode.RightAlt:
			return TMCStrings.R_ALT;
		case KeyCode.LeftControl:
			return TMCStrings.L_CTRL;
		case KeyCode.RightControl:
			return TMCStrings.R_CTRL;
		case KeyCode.Tab:
			return TMCStrings.TAB;
			// Symbol number keys
		case KeyCode.Alpha0:
		case KeyCode.Alpha1:
		case KeyCode.Alpha2:
		case KeyCode.Alpha3:
		case KeyCode.Alpha4:
		case KeyCode.Alpha5:
		case KeyCode.Alpha6:
		case KeyCode.Alpha7:
		case KeyCode.Alpha8:
		case KeyCode.Alpha9:
			// The Alpha codes are contiguous in KeyCode, so Alpha7 minus Alpha0 gives 7, returned
			// as "7".
			return ((int)k - (int)KeyCode.Alpha0).ToString();
		case KeyCode.Exclaim:
			return "!";
		case KeyCode.DoubleQuote:
			return "\"";
		case KeyCode.Hash:
			return "#";
		case KeyCode.Dollar:
			return "$";
		case KeyCode.Ampersand:
			return "&";
		case KeyCode.Plus:
			return "+";
		case KeyCode.Comma:
			return ",";
		case KeyCode.Minus:
			return "-";
		case KeyCode.Period:
			return ".";
		case KeyCode.Slash:
			return "/";
		case KeyCode.Colon:
			return ":";
		case KeyCode.Semicolon:
			return ";";
		case KeyCode.Less:
			return "<";
		case KeyCode.Equals:
			return "=";
		case KeyCode.Greater:
			return ">";
		case KeyCode.Question:
			return "?";
		case KeyCode.At:
			return "@";
		case KeyCode.LeftBracket:
			return "[";
		case KeyCode.Backslash:
			return "\\";
		case KeyCode.RightBracket:
			return "]";
		case KeyCode.Caret:
			return "^";
		case KeyCode.Underscore:
			return "_";
		case KeyCode.BackQuote:
			return "`";
			
			// Keypad numbers
		case KeyCode.Keypad0:
		case KeyCode.Keypad1:
		case KeyCode.Keypad2:
		case KeyCode.Keypad3:
		case KeyCode.Keypad4:
		case KeyCode.Keypad5:
		case KeyCode.Keypad6:
		case KeyCode.Keypad7:
		case KeyCode.Keypad8:
		case KeyCode.Keypad9:
			// Keypad digits use the same offset, so Keypad3 gives TMCStrings.NUMPAD followed by
			// "3".
			return TMCStrings.NUMPAD + ((int)k - (int)KeyCode.Keypad0).ToString();
		case KeyCode.KeypadPeriod:
			return TMCStrings.NUMPAD + ".";
		case KeyCode.KeypadDivide:
			return TMCStrings.NUMPAD + "/";
		case KeyCode.KeypadMultiply:
			return TMCStrings.NUMPAD + "*";
		case KeyCode.KeypadMinus:
			return TMCStrings.NUMPAD + "-";
		case KeyCode.KeypadPlus:
			return TMCStrings.NUMPAD + "+";
		case KeyCode.KeypadEquals:
			return TMCStrings.NUMPAD + "=";
			// Default
		default:
			// Letters, function keys and other unlisted codes use the enum name; KeyCode.F1 gives
			// "F1".
			return k.ToString();
		}
	}

	/// <summary>
	/// With useSymbol set, returns a one-character code per button group instead of a readable
	/// name. Several InControl aliases share one code, and any other control yields ";".
	/// </summary>
	public static string GetButtonName(InputControlType b, bool useSymbol)
	{
		if(useSymbol)
		{
			if(b == InputControlType.LeftBumper) return "5";
			if(b == InputControlType.RightBumper) return "4";
			if(b == InputControlType.LeftTrigger) return "8";
			if(b == InputControlType.RightTrigger) return "7";

			if(b == InputControlType.Action1) return "0";
			if(b == InputControlType.Action2) return "1";
			if(b == InputControlType.Action3) return "2";
			if(b == InputControlType.Action4) return "3";

			if(b == InputControlType.Back || b == InputControlType.Select || b == InputControlType.Menu || b == InputControlType.Share) return "9";
			if(b == InputControlType.Start || b == InputControlType.Options || b == InputControlType.Pause) return "6";
			return ";";
		}

		// Face buttons get letters and the named buttons get TMCStrings text; unlisted controls
		// fall back to the enum name.
		switch(b)
		{
			case InputControlType.LeftBumper:
				return TMCStrings.LEFT_BUMPER;
			case InputControlType.RightBumper:
				return TMCStrings.RIGHT_BUMPER;
			case InputControlType.LeftTrigger:
				return TMCStrings.LEFT_TRIGGER;
			case InputControlType.RightTrigger:
				return TMCStrings.RIGHT_TRIGGER;
			case InputControlType.LeftStickButton:
				return TMCStrings.LEFT_STICK_CLICK;
			case InputControlType.RightStickButton:
				return TMCStrings.RIGHT_STICK_CLICK;
			case InputControlType.DPadUp:
				return TMCStrings.DPAD_UP;
			case InputControlType.DPadDown:
				return TMCStrings.DPAD_DOWN;
			case InputControlType.DPadLeft:
				return TMCStrings.DPAD_LEFT;
			case InputControlType.DPadRight:
				return TMCStrings.DPAD_RIGHT;
			case InputControlType.Action1:
				return "A";
			case InputControlType.Action2:
				return "B";
			case InputControlType.Action3:
				return "X";
			case InputControlType.Action4:
				return "Y";
			case InputControlType.Back:
			case InputControlType.Select:
			case InputControlType.Menu:
			case InputControlType.Share:
				return TMCStrings.BACK;
			case InputControlType.Start:
			case InputControlType.Options:
			case InputControlType.Pause:
				return TMCStrings.START;			
		}
		return b.ToString();
	}
	
	/// <summary>
	/// useButtonSymbol affects only the gamepad path.
	/// </summary>
	public string GetInputName(bool usingMouseAndKeyboard, bool useButtonSymbol = false)
	{
		if(usingMouseAndKeyboard)
		{
			return GetKeyName(m_keyCode);
		}
		return GetButtonName(m_buttonCode, useButtonSymbol);
	}
	
	/// <summary>
	/// A held key counts as full intensity. Otherwise, a bound gamepad control supplies its analog
	/// Value, so a partly pulled trigger gives a fraction. No device flag is reported here.
	/// </summary>
	public float GetInputIntensity()
	{
		if(Input.GetKey(m_keyCode))
		{
			return 1f;
		}
		if(m_buttonCode != InputControlType.None)
		{
			return InControl.InputManager.ActiveDevice.GetControl(m_buttonCode).Value;
		}
		return 0f;
	}
	
	/// <summary>
	/// Only the current bindings are written, under tag + ".m_keyCode" and tag + ".m_buttonCode".
	/// The defaults are not written.
	/// </summary>
	public void SaveInputMapping(ES2Writer activeWriter, string tag)
	{
		activeWriter.Write(m_keyCode, tag + ".m_keyCode");
		activeWriter.Write(m_buttonCode, tag + ".m_buttonCode");
	}
	
	public void LoadInputMapping(ES2Reader activeReader, string tag)
	{
		// The button code is read only when SafeRead returns true; otherwise m_buttonCode keeps
		// its current value.
		bool isNamed = UtilityMethods.SafeRead<KeyCode>(ref m_keyCode, activeReader, tag + ".m_keyCode");
		if(isNamed)
		{
			m_buttonCode = activeReader.Read<InputControlType>(tag + ".m_buttonCode");
		}
	}
}
