// Stand-in for the Unity engine: immediate-mode GUI (buttons, labels, a slider) and its styles.
// Not Unity; only the members this game calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        // Host side: the label the host clicks, the value the host drags a slider to, and what OnGUI drew in the last frame.
        internal static string pendingClick;
        internal static float? pendingDrag;
        internal static List<string> drawn = new List<string>();
        static bool clicked;

        public static bool Button(Rect position, string text)
        {
            drawn.Add(text);
            if (!clicked && pendingClick != null && text == pendingClick)
            {
                clicked = true;
                return true;
            }
            return false;
        }

        public static void Label(Rect position, string text) => drawn.Add(text);
        public static void Label(Rect position, string text, GUIStyle style) => drawn.Add(text);

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => Mathf.Clamp(pendingDrag ?? value, leftValue, rightValue);

        internal static void BeginFrame()
        {
            drawn.Clear();
            clicked = false;
        }

        internal static void Reset()
        {
            pendingClick = null;
            BeginFrame();
        }
    }

    public sealed class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();
    }

    public sealed class GUIStyleState
    {
        internal GUIStyleState()
        {
        }

        public Color textColor { get; set; }
    }

    public enum TextAnchor
    {
        UpperLeft = 0
    }
}
