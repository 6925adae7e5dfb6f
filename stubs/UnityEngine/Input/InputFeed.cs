// Stand-in for the Unity engine (host-facing, not Unity's): feeds keys, mouse, axes, GUI events and gamepad controls.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class InputFeed
    {
        static readonly Dictionary<string, float> s_gamepadFed = new Dictionary<string, float>();
        static Dictionary<string, float> s_gamepadFrame = new Dictionary<string, float>();
        static Dictionary<string, float> s_gamepadLastFrame = new Dictionary<string, float>();

        // Held from now on: GetKeyDown is true during the next frame only, GetKey until KeyUp; queues a KeyDown Event.
        public static void KeyDown(KeyCode key)
        {
            Input.s_held.Add(key);
            Input.s_pressedSinceFrame.Add(key);
            Event.Queue(new Event { type = EventType.KeyDown, keyCode = key, character = CharacterOf(key), mousePosition = ToGuiPosition(Input.s_fedMousePosition) });
        }

        public static void KeyUp(KeyCode key)
        {
            Input.s_held.Remove(key);
            Event.Queue(new Event { type = EventType.KeyUp, keyCode = key, mousePosition = ToGuiPosition(Input.s_fedMousePosition) });
        }

        // Overrides the named axis until set again (Input.GetAxis/GetAxisRaw return it).
        public static void SetAxis(string axisName, float value)
        {
            Input.s_fedAxes[axisName] = value;
        }

        // Screen pixels, origin bottom-left as Input.mousePosition; taken at the next frame start.
        public static void SetMousePosition(Vector3 position)
        {
            Input.s_fedMousePosition = position;
        }

        // Button 0 left, 1 right, 2 middle: acts as key Mouse0 + button and queues a MouseDown/MouseUp Event.
        public static void MouseButton(int button, bool down)
        {
            KeyCode key = KeyCode.Mouse0 + button;
            if (down)
            {
                Input.s_held.Add(key);
                Input.s_pressedSinceFrame.Add(key);
            }
            else
            {
                Input.s_held.Remove(key);
            }
            Event.Queue(new Event { type = down ? EventType.MouseDown : EventType.MouseUp, button = button, mousePosition = ToGuiPosition(Input.s_fedMousePosition) });
        }

        // Gamepad controls by InControl InputControlType name ("Action1", "LeftStickX"...); taken at the next frame start.
        public static void SetGamepadControl(string controlName, float value)
        {
            s_gamepadFed[controlName] = value;
        }

        public static float GetGamepadControl(string controlName)
        {
            float value;
            return s_gamepadFrame.TryGetValue(controlName, out value) ? value : 0f;
        }

        public static float GetGamepadControlLastFrame(string controlName)
        {
            float value;
            return s_gamepadLastFrame.TryGetValue(controlName, out value) ? value : 0f;
        }

        // Releases everything and restores the defaults of Input, Event, Screen and GUI (for a fresh test).
        public static void Reset()
        {
            Input.Reset();
            Event.Reset();
            Screen.Reset();
            GUI.Reset();
            s_gamepadFed.Clear();
            s_gamepadFrame.Clear();
            s_gamepadLastFrame.Clear();
        }

        internal static void NewGamepadFrame()
        {
            Dictionary<string, float> swap = s_gamepadLastFrame;
            s_gamepadLastFrame = s_gamepadFrame;
            s_gamepadFrame = swap;
            s_gamepadFrame.Clear();
            foreach (KeyValuePair<string, float> pair in s_gamepadFed)
            {
                s_gamepadFrame[pair.Key] = pair.Value;
            }
        }

        internal static Vector2 ToGuiPosition(Vector3 screenPosition)
        {
            return new Vector2(screenPosition.x, Screen.height - screenPosition.y);
        }

        // KeyCode values 32-126 are their ASCII characters; letters are upper case while a shift key is held.
        static char CharacterOf(KeyCode key)
        {
            int k = (int)key;
            if (key >= KeyCode.Keypad0 && key <= KeyCode.Keypad9)
            {
                return (char)('0' + key - KeyCode.Keypad0);
            }
            if (k < 32 || k > 126)
            {
                return '\0';
            }
            bool shift = Input.s_held.Contains(KeyCode.LeftShift) || Input.s_held.Contains(KeyCode.RightShift);
            return shift && k >= 'a' && k <= 'z' ? char.ToUpperInvariant((char)k) : (char)k;
        }
    }
}
