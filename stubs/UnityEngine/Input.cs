// Stand-in for the Unity engine: Input (keys and touches that the host sets), KeyCode, Touch.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263,
        Keypad8 = 264, Keypad9 = 265, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333,
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float pressure { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PendingUp = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static Touch[] s_Touches = new Touch[0];
        static readonly object _lock = new object();

        /// <summary>Host: press (down = true) or release a key; GetKeyDown / GetKeyUp see it in the next frame.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            lock (_lock)
            {
                if (down)
                {
                    if (s_Held.Add(key)) s_PendingDown.Add(key);
                }
                else if (s_Held.Remove(key)) s_PendingUp.Add(key);
            }
        }

        /// <summary>Host: the touches the game sees from the next frame on (empty array: no touch).</summary>
        public static void SetTouches(params Touch[] touches)
        {
            lock (_lock) s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }

        internal static void BeginFrame()
        {
            lock (_lock)
            {
                s_Down = new HashSet<KeyCode>(s_PendingDown);
                s_Up = new HashSet<KeyCode>(s_PendingUp);
                s_PendingDown.Clear();
                s_PendingUp.Clear();
            }
        }

        internal static void ResetState()
        {
            lock (_lock)
            {
                s_Held.Clear();
                s_PendingDown.Clear();
                s_PendingUp.Clear();
                s_Down = new HashSet<KeyCode>();
                s_Up = new HashSet<KeyCode>();
                s_Touches = new Touch[0];
                mousePosition = Vector3.zero;
            }
        }

        public static bool GetKey(KeyCode key) { lock (_lock) return s_Held.Contains(key) || s_Down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { lock (_lock) return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { lock (_lock) return s_Up.Contains(key); }
        /// <summary>
        /// An unknown name maps to KeyCode.None and reads false, where Unity throws an
        /// ArgumentException. Names are matched against the KeyCode enum, so a Unity key name such
        /// as "left shift" finds no key here.
        /// </summary>
        public static bool GetKey(string name) { return GetKey(Parse(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }

        static KeyCode Parse(string name)
        {
            switch ((name ?? "").ToLowerInvariant())
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "space": return KeyCode.Space;
                case "escape": return KeyCode.Escape;
                case "return": case "enter": return KeyCode.Return;
            }
            KeyCode k;
            return Enum.TryParse(name, true, out k) ? k : KeyCode.None;
        }

        public static float GetAxisRaw(string axisName)
        {
            // Axes are fixed key bindings with no Input Manager settings. Any other name, mouse
            // axes included, gives 0, where Unity throws for an axis that is not set up.
            switch (axisName)
            {
                case "Horizontal":
                    return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical":
                    return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                case "Fire1": return GetKey(KeyCode.LeftControl) || GetKey(KeyCode.Mouse0) ? 1f : 0f;
                case "Jump": return GetKey(KeyCode.Space) ? 1f : 0f;
            }
            return 0f;
        }

        /// <summary>
        /// Only ResetState assigns this, and it sets zero, so the value never follows a pointer as
        /// Unity's pixel position does.
        /// </summary>
        public static Vector3 mousePosition { get; private set; }

        public static int touchCount { get { lock (_lock) return s_Touches.Length; } }
        public static Touch[] touches { get { lock (_lock) return (Touch[])s_Touches.Clone(); } }

        public static Touch GetTouch(int index)
        {
            lock (_lock)
            {
                if (index < 0 || index >= s_Touches.Length) throw new ArgumentException("Index out of bounds.");
                return s_Touches[index];
            }
        }
    }
}
