// Stands in for Unity: UnityEngine.Input, answering from the keys UnityPlayer.PressKey pressed; the mouse stands where UnityPlayer.MousePosition puts it.
using System;

namespace UnityEngine
{
    public static class Input
    {
        public static bool GetKey(KeyCode key) => UnityPlayer.s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => UnityPlayer.s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => UnityPlayer.s_Up.Contains(key);
        public static bool GetKey(string name) => GetKey(ToKeyCode(name));
        public static bool GetKeyDown(string name) => GetKeyDown(ToKeyCode(name));
        public static bool GetKeyUp(string name) => GetKeyUp(ToKeyCode(name));

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static bool anyKey => UnityPlayer.s_Held.Count > 0;
        public static bool anyKeyDown => UnityPlayer.s_Down.Count > 0;
        /// <summary>
        /// Always empty here, unlike Unity, which returns the characters typed this frame.
        /// </summary>
        public static string inputString => "";
        public static Vector3 mousePosition => UnityPlayer.MousePosition;
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static bool mousePresent => true;
        public static int touchCount => 0;
        public static bool multiTouchEnabled { get; set; }
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static string compositionString => "";

        /// <summary>
        /// Every axis reads 0 and every button reads false for any name, unlike Unity, which reads
        /// the input settings and throws for a name they don't define.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;
        public static float GetAxisRaw(string axisName) => 0f;
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;

        /// <summary>Unity's key names: "a", "1", "left shift", "[1]", "f1", "space", "escape", ...</summary>
        private static KeyCode ToKeyCode(string name)
        {
            if (string.IsNullOrEmpty(name)) return KeyCode.None;
            string n = name.Trim().ToLowerInvariant();
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return (KeyCode)n[0];
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            if (n.StartsWith("left ") || n.StartsWith("right "))
            {
                string side = n.StartsWith("left ") ? "Left" : "Right";
                string rest = n.Substring(side.Length + 1);
                string what = rest == "ctrl" ? "Control" : rest == "cmd" ? "Command" : char.ToUpperInvariant(rest[0]) + rest.Substring(1);
                n = side + what;
            }
            else if (n == "up" || n == "down" || n == "left" || n == "right") n += "arrow";
            else if (n == "enter") n = "KeypadEnter";
            n = n.Replace(" ", "");
            // An unknown key name quietly becomes KeyCode.None here, unlike Unity, which throws
            // for it.
            return Enum.TryParse(n, true, out KeyCode k) ? k : KeyCode.None;
        }
    }

    public enum IMECompositionMode
    {
        Auto = 0,
        On = 1,
        Off = 2,
    }
}
