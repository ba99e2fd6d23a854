// Stand-in for the Unity engine (UnityEngine): Input, Event and the immediate-mode GUI. Input and Event hold
// plain state that whoever plays the engine's part may set; left alone they read as nothing pressed. The GUI
// draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The engine's key numbering.</summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270,
        KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304,
        RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, RightApple = 309, LeftApple = 310,
        LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
        JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
        JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14,
        JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
        Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4,
        Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9,
        Joystick1Button10, Joystick1Button11, Joystick1Button12, Joystick1Button13, Joystick1Button14,
        Joystick1Button15, Joystick1Button16, Joystick1Button17, Joystick1Button18, Joystick1Button19,
        Joystick2Button0 = 370, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button4,
        Joystick2Button5, Joystick2Button6, Joystick2Button7, Joystick2Button8, Joystick2Button9,
        Joystick2Button10, Joystick2Button11, Joystick2Button12, Joystick2Button13, Joystick2Button14,
        Joystick2Button15, Joystick2Button16, Joystick2Button17, Joystick2Button18, Joystick2Button19,
        Joystick3Button0 = 390, Joystick3Button1, Joystick3Button2, Joystick3Button3, Joystick3Button4,
        Joystick3Button5, Joystick3Button6, Joystick3Button7, Joystick3Button8, Joystick3Button9,
        Joystick3Button10, Joystick3Button11, Joystick3Button12, Joystick3Button13, Joystick3Button14,
        Joystick3Button15, Joystick3Button16, Joystick3Button17, Joystick3Button18, Joystick3Button19,
        Joystick4Button0 = 410, Joystick4Button1, Joystick4Button2, Joystick4Button3, Joystick4Button4,
        Joystick4Button5, Joystick4Button6, Joystick4Button7, Joystick4Button8, Joystick4Button9,
        Joystick4Button10, Joystick4Button11, Joystick4Button12, Joystick4Button13, Joystick4Button14,
        Joystick4Button15, Joystick4Button16, Joystick4Button17, Joystick4Button18, Joystick4Button19
    }

    /// <summary>
    /// Keys and mouse buttons held now (HeldKeys), pressed this frame (PressedKeys) and released this frame
    /// (ReleasedKeys); mouse button n is KeyCode.Mouse0 + n. Axes hold named axis values.
    /// </summary>
    public sealed class Input
    {
        public static readonly HashSet<KeyCode> HeldKeys = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> PressedKeys = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> ReleasedKeys = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        /// <summary>Pixels from the bottom left of the screen.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) { return HeldKeys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return PressedKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return ReleasedKeys.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        public static float GetAxis(string axisName)
        {
            float value;
            return Axes.TryGetValue(axisName, out value) ? value : 0f;
        }
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseMove = 2,
        MouseDrag = 3,
        KeyDown = 4,
        KeyUp = 5,
        ScrollWheel = 6,
        Repaint = 7,
        Layout = 8,
        Ignore = 11,
        Used = 12,
        [Obsolete("Use MouseDown instead (UnityUpgradable).")]
        mouseDown = 0
    }

    /// <summary>
    /// The GUI event being handled. Whoever plays the engine's part sets Event.current before each OnGUI
    /// call (a Layout event, then a Repaint event, and input events); by default it is an ignorable event.
    /// </summary>
    public sealed class Event
    {
        private EventType eventType = EventType.Ignore;
        private EventType rawEventType = EventType.Ignore;

        public static Event current { get; set; } = new Event();

        /// <summary>Setting the type sets the raw type as well; Use then changes only type.</summary>
        public EventType type
        {
            get { return eventType; }
            set { eventType = value; rawEventType = value; }
        }

        public EventType rawType { get { return rawEventType; } }
        public Vector2 mousePosition { get; set; }
        public int button { get; set; }

        public bool isMouse
        {
            get { return eventType == EventType.MouseDown || eventType == EventType.MouseUp || eventType == EventType.MouseMove || eventType == EventType.MouseDrag; }
        }

        public void Use()
        {
            eventType = EventType.Used;
        }
    }

    public sealed class GUIStyle
    {
    }

    public sealed class GUISkin : Object
    {
    }



    /// <summary>The text editing state behind the focused text field; it holds no text here.</summary>
    public class TextEditor
    {
        public void MoveTextEnd()
        {
        }
    }

    public sealed class GUIUtility
    {
        private static readonly Dictionary<int, object> stateObjects = new Dictionary<int, object>();

        public static int keyboardControl { get; set; }

        /// <summary>The state object kept for that control, made on first request.</summary>
        public static object GetStateObject(Type t, int controlID)
        {
            object state;
            if (!stateObjects.TryGetValue(controlID, out state) || state.GetType() != t)
            {
                state = Activator.CreateInstance(t);
                stateObjects[controlID] = state;
            }
            return state;
        }
    }

    /// <summary>Draws nothing; text fields hand back their text unchanged and focus goes by control name.</summary>
    public sealed class GUI
    {
        private static string focusedControlName = "";

        public static int depth { get; set; }
        public static GUISkin skin { get; set; }

        public static void SetNextControlName(string name)
        {
        }

        public static string GetNameOfFocusedControl()
        {
            return focusedControlName;
        }

        public static void FocusControl(string name)
        {
            focusedControlName = name ?? "";
        }

        public static string TextField(Rect position, string text)
        {
            return text;
        }

        public static string PasswordField(Rect position, string password, char maskChar)
        {
            return password;
        }
    }
}
