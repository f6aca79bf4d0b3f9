// Stand-in for UnityEngine's immediate-mode GUI: GUI, GUILayout, GUILayoutOption, GUIStyle, GUISkin
// (Unity is not available here). Nothing is drawn; the labels of the frame are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle
    {
        public int fontSize;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; }
    }

    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle();
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public static Color color = Color.white;
        public static GUISkin skin { get; } = new GUISkin();
    }

    public static class GUILayout
    {
        static readonly List<(string text, Color color)> labels = new List<(string text, Color color)>();
        static int labelsFrame = -1;

        /// <summary>Host side: the labels drawn this frame, each with the GUI.color it had.</summary>
        public static IReadOnlyList<(string text, Color color)> Drawn =>
            labelsFrame == Time.frameCount ? labels : new List<(string text, Color color)>();

        public static void Label(string text, params GUILayoutOption[] options) { Record(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Record(text); }

        static void Record(string text)
        {
            if (labelsFrame != Time.frameCount) { labels.Clear(); labelsFrame = Time.frameCount; }
            labels.Add((text, GUI.color));
        }
        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption();
    }
}
