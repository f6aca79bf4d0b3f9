// Stand-in for UnityEngine's immediate-mode GUI: GUI, GUILayout, GUILayoutOption, GUIStyle, GUISkin
// (Unity is not available here). Nothing is drawn.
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
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption();
    }
}
