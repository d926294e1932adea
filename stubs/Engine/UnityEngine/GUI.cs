// Stand-in for UnityEngine.GUI, GUILayout, GUIStyle, GUILayoutOption, GUIContent (Unity 4 immediate-mode GUI): nothing is drawn;
// a button returns true when EngineHost.PressButton(label) is pending for its label.
namespace UnityEngine
{
	public class GUIStyle
	{
		public GUIStyle() { }
		/// <summary>
		/// Copies only name, fontSize and wordWrap, while Unity copies every setting of the style.
		/// </summary>
		public GUIStyle(GUIStyle other) { if (other != null) { name = other.name; fontSize = other.fontSize; wordWrap = other.wordWrap; } }

		public string name { get; set; } = "";
		public int fontSize { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; }
		public Font font { get; set; }
		public TextAnchor alignment { get; set; }
		public FontStyle fontStyle { get; set; }
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }

		public static GUIStyle none { get { return new GUIStyle(); } }

		/// <summary>
		/// Makes a blank style with that name, while Unity looks the name up in the current skin.
		/// </summary>
		public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public class GUIContent
	{
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public string text { get; set; } = "";
		public Texture image { get; set; }
		public string tooltip { get; set; } = "";
	}

	public class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }
		public static bool changed { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static bool Button(Rect position, string text) { return EngineHost.ConsumeButton(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return EngineHost.ConsumeButton(text); }
		public static bool Button(Rect position, GUIContent content) { return EngineHost.ConsumeButton(content?.text); }
		/// <summary>
		/// Always false here, because presses are matched only by label text.
		/// </summary>
		public static bool Button(Rect position, Texture image) { return false; }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static void DrawTexture(Rect position, Texture image) { }
		/// <summary>
		/// Returns the text unchanged, since no typing reaches fields in this stub.
		/// </summary>
		public static string TextField(Rect position, string text) { return text; }
		public static string TextField(Rect position, string text, int maxLength) { return text; }
		public static string TextField(Rect position, string text, GUIStyle style) { return text; }
		public static string TextArea(Rect position, string text) { return text; }
		public static bool Toggle(Rect position, bool value, string text) { return EngineHost.ConsumeButton(text) ? !value : value; }
	}

	public class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return EngineHost.ConsumeButton(text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return EngineHost.ConsumeButton(text); }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return EngineHost.ConsumeButton(text) ? !value : value; }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
	}
}
