// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUIContent, GUIStyle, GUIStyleState, GUISkin, GUILayoutOption): values are kept, nothing is drawn, no button is ever pressed.
namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
        public string tooltip;

        public GUIContent(string text) : this(text, "") { }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
        public int fontSize;
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle window = new GUIStyle();
    }

    public class GUILayoutOption
    {
        internal readonly float width;
        internal GUILayoutOption(float width) { this.width = width; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private static GUISkin defaultSkin;

        public static GUISkin skin
        {
            get => defaultSkin != null ? defaultSkin : (defaultSkin = ScriptableObject.CreateInstance<GUISkin>());
            set => defaultSkin = value;
        }

        public static Color contentColor { get; set; } = Color.white;
    }

    public static class GUILayout
    {
        /// <summary>
        /// The window function is never called, so code inside the window never runs; Unity calls
        /// it on each GUI pass to lay out the window's contents.
        /// </summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, GUIContent content, GUIStyle style, params GUILayoutOption[] options) => screenRect;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) => false;
        public static GUILayoutOption Width(float width) => new GUILayoutOption(width);
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
