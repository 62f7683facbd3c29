// Stand-in for the Unity engine: Input (keys, named buttons, axes, mouse buttons) and KeyCode.
// Not Unity; only the members this game calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static readonly HashSet<string> buttonsHeld = new HashSet<string>();
        static readonly HashSet<string> buttonsDown = new HashSet<string>();
        static readonly HashSet<int> mouseHeld = new HashSet<int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        /// <summary>
        /// An unknown button name gives false here, and an unknown axis gives 0 below; Unity throws
        /// an ArgumentException for either when it is not set up in its input settings.
        /// </summary>
        public static bool GetButton(string buttonName) => buttonsHeld.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
        public static bool GetMouseButton(int button) => mouseHeld.Contains(button);
        /// <summary>
        /// Returns the raw value, unlike Unity's GetAxis, which smooths keyboard axes over several
        /// frames.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;

        // Host side: a press or release made between frames shows in the next frame.
        internal static void Press(KeyCode key)
        {
            if (keysHeld.Add(key))
            {
                keysDown.Add(key);
            }
        }

        internal static void Release(KeyCode key)
        {
            if (keysHeld.Remove(key))
            {
                keysUp.Add(key);
            }
        }

        internal static void PressButton(string name)
        {
            if (buttonsHeld.Add(name))
            {
                buttonsDown.Add(name);
            }
        }

        internal static void ReleaseButton(string name) => buttonsHeld.Remove(name);
        internal static void SetAxis(string name, float value) => axes[name] = value;
        internal static void PressMouse(int button) => mouseHeld.Add(button);
        internal static void ReleaseMouse(int button) => mouseHeld.Remove(button);

        internal static void EndFrame()
        {
            keysDown.Clear();
            keysUp.Clear();
            buttonsDown.Clear();
        }

        internal static void Reset()
        {
            keysHeld.Clear();
            buttonsHeld.Clear();
            mouseHeld.Clear();
            axes.Clear();
            EndFrame();
        }
    }

    // Unity's key numbers, for the keys the game reads.
    public enum KeyCode
    {
        Tab = 9,
        Escape = 27,
        Minus = 45,
        Alpha0 = 48,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        Equals = 61,
        A = 97,
        D = 100,
        E = 101,
        K = 107,
        O = 111,
        P = 112,
        Q = 113,
        S = 115,
        W = 119,
        Y = 121,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F10 = 291,
        F11 = 292,
        F12 = 293
    }
}
