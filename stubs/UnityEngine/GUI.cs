// Stand-in for the Unity engine: immediate-mode GUI (GUI, GUILayout); a button returns true once the host pressed its label.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
        public string tooltip;
        public Texture image;

        public static GUIContent none { get { return new GUIContent(""); } }

        public GUIContent() { text = ""; }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(Texture image) { this.image = image; text = ""; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
    }

    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public string name = "";
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public bool richText = true;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public float fixedWidth, fixedHeight;

        public GUIStyle() { }
        /// <summary>
        /// Only these fields are copied; hover, active, the normal background and the fixed sizes
        /// start fresh, unlike Unity, which copies the whole style.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            richText = other.richText;
            normal.textColor = other.normal.textColor;
        }

        public static GUIStyle none { get { return new GUIStyle(); } }
        /// <summary>
        /// A string becomes a new style with just that name, unlike Unity, which looks the name up
        /// in the current skin.
        /// </summary>
        public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle label = new GUIStyle { name = "label" };
        public GUIStyle button = new GUIStyle { name = "button" };
        public GUIStyle box = new GUIStyle { name = "box" };
        public GUIStyle textField = new GUIStyle { name = "textfield" };
    }

    public sealed class GUILayoutOption
    {
        internal readonly string m_Kind;
        internal readonly float m_Value;
        internal GUILayoutOption(string kind, float value) { m_Kind = kind; m_Value = value; }
    }

    public static class GUI
    {
        static readonly List<string> s_Presses = new List<string>();
        static readonly List<string> s_Drawn = new List<string>();
        static GUISkin s_Skin;

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }
        public static GUISkin skin
        {
            get { return s_Skin ?? (s_Skin = ScriptableObject.CreateInstance<GUISkin>()); }
            set { s_Skin = value; }
        }

        /// <summary>Host: the next Button with this label (GUI or GUILayout) returns true, once.</summary>
        public static void Press(string label)
        {
            lock (s_Presses) s_Presses.Add(label);
        }

        /// <summary>Host: the labels and buttons drawn by the last OnGUI pass, in order.</summary>
        public static List<string> Drawn()
        {
            lock (s_Presses) return new List<string>(s_Drawn);
        }

        internal static void BeginFrame()
        {
            lock (s_Presses) s_Drawn.Clear();
        }

        internal static void ResetState()
        {
            lock (s_Presses)
            {
                s_Presses.Clear();
                s_Drawn.Clear();
            }
            color = backgroundColor = contentColor = Color.white;
            enabled = true;
        }

        internal static void Draw(string text)
        {
            lock (s_Presses) s_Drawn.Add(text ?? "");
        }

        internal static bool Consume(string label)
        {
            label = label ?? "";
            lock (s_Presses)
            {
                s_Drawn.Add(label);
                if (!enabled) return false;
                int i = s_Presses.IndexOf(label);
                if (i < 0) return false;
                s_Presses.RemoveAt(i);
            }
            changed = true;
            return true;
        }

        /// <summary>
        /// Rects and styles are ignored: controls only record their text, in draw order, for
        /// GUI.Drawn, with no layout or rendering as in Unity.
        /// </summary>
        public static void Label(Rect position, string text) { Draw(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Draw(text); }
        public static void Label(Rect position, GUIContent content) { Draw(content == null ? "" : content.text); }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { Draw(content == null ? "" : content.text); }
        public static void Label(Rect position, Texture image) { }
        public static void Box(Rect position, string text) { Draw(text); }
        public static void Box(Rect position, string text, GUIStyle style) { Draw(text); }
        public static void Box(Rect position, GUIContent content) { Draw(content == null ? "" : content.text); }
        public static bool Button(Rect position, string text) { return Consume(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Consume(text); }
        public static bool Button(Rect position, GUIContent content) { return Consume(content == null ? "" : content.text); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Consume(content == null ? "" : content.text); }
        public static bool Toggle(Rect position, bool value, string text) { return Consume(text) ? !value : value; }
        /// <summary>
        /// The text comes back unchanged because no keyboard input reaches the field, while Unity
        /// returns the edited string.
        /// </summary>
        public static string TextField(Rect position, string text) { Draw(text); return text; }
        public static string TextField(Rect position, string text, int maxLength) { Draw(text); return text; }
        /// <summary>
        /// The scroll position is returned as given, so here it never moves.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }

    }

    public static class GUILayout
    {
        /// <summary>
        /// These options are stored, but nothing here reads them, since no layout is done.
        /// </summary>
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption("MinWidth", minWidth); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption("MaxWidth", maxWidth); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption("MinHeight", minHeight); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption("MaxHeight", maxHeight); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("ExpandWidth", expand ? 1 : 0); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption("ExpandHeight", expand ? 1 : 0); }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Draw(text); }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Draw(content == null ? "" : content.text); }
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.Draw(text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Consume(text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Consume(text); }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.Consume(content == null ? "" : content.text); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Consume(text) ? !value : value; }
        public static string TextField(string text, params GUILayoutOption[] options) { GUI.Draw(text); return text; }
        public static void Space(float pixels) { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, string text) { GUI.Draw(text); }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
    }
}
