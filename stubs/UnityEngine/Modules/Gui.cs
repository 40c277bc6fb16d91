// Stands in for the engine's immediate-mode GUI and gizmos: there is no screen to draw on, so controls report no
// click and hand back the values they were given; styles keep their settings and measure text by character count.
namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawMesh(Mesh mesh) { }
        public static void DrawWireMesh(Mesh mesh) { }
    }

    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        internal int horizontal => left + right;
        internal int vertical => top + bottom;
    }
    public class GUIStyleState { public Color textColor { get; set; } = Color.white; }
    public class GUIContent
    {
        public string text { get; set; }
        public GUIContent(string text) { this.text = text; }
    }
    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public RectOffset padding { get; set; } = new RectOffset(0, 0, 0, 0);
        public TextAnchor alignment { get; set; }
        public FontStyle fontStyle { get; set; }
        public int fontSize { get; set; }
        public bool wordWrap { get; set; }
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { textColor = other.normal.textColor }; hover = new GUIStyleState { textColor = other.hover.textColor };
            active = new GUIStyleState { textColor = other.active.textColor };
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
            alignment = other.alignment; fontStyle = other.fontStyle; fontSize = other.fontSize; wordWrap = other.wordWrap;
        }
        // A fixed-width font: half the font size per character, one line height per line, plus padding.
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content?.text ?? "").Split('\n');
            int longest = 0;
            foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
            float size = fontSize > 0 ? fontSize : 13f;
            return new Vector2(longest * size * 0.5f + padding.horizontal, lines.Length * size * 1.2f + padding.vertical);
        }
    }
    public class GUISkin : ScriptableObject
    {
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle label { get; set; } = new GUIStyle();
    }
    public class GUILayoutOption { }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        static GUISkin s_skin;
        /// <summary>
        /// The skin made on first use holds plain default styles (white text, no padding), unlike
        /// Unity's built-in skin with its styled buttons and labels.
        /// </summary>
        public static GUISkin skin { get => s_skin ?? (s_skin = ScriptableObject.CreateInstance<GUISkin>()); set => s_skin = value; }
        public static bool enabled { get; set; } = true;
        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) => false;
        /// <summary>
        /// The window function is never called, so nothing inside the window runs and the rect
        /// comes back unchanged, unlike Unity, which calls it to draw the window's contents.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content) => clientRect;
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => false;
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => value;
        public static string TextField(string text, params GUILayoutOption[] options) => text;
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) => selected;
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
    }

    // A transform that UI layout would size; laid out by nothing here.
    public class RectTransform : Transform { }

    public static class GUIUtility
    {
        // The clipboard, kept in memory.
        public static string systemCopyBuffer { get; set; } = "";
    }
}

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender, MaxUpdateValue }
    public abstract class MaskableGraphic : MonoBehaviour
    {
        protected virtual void OnEnable() { }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static EventSystem s_current;
        // The scene's event system, made on first use when the scene has none.
        public static EventSystem current
        {
            // Unity returns null when the scene has no event system, whereas this getter makes a
            // new GameObject with one and keeps it.
            get => s_current != null ? s_current : (s_current = new GameObject("EventSystem").AddComponent<EventSystem>());
            set => s_current = value;
        }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}
