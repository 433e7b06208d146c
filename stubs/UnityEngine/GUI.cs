// Stand-in for the Unity engine (UnityEngine): the immediate-mode debug GUI (GUI, GUILayout, GUISkin, GUIStyle). Plain; nothing is drawn, a button reports pressed (a toggle flips) only when the host presses it by its label, and a label's text is kept for the host.
namespace UnityEngine
{
	public class GUIStyle { }

	public sealed class GUILayoutOption { }

	public sealed class GUISkin : Object
	{
		public GUIStyle box { get; set; } = new GUIStyle();
	}

	public static class GUI
	{
		static GUISkin _skin;

		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static GUISkin skin
		{
			get { return Object.IsNull(_skin) ? (_skin = new GUISkin { _name = "GameSkin" }) : _skin; }
			set { _skin = value; }
		}

		internal static bool Pressed(string label)
		{
			if (label == null || Host.pressedButton != label) return false;
			Host.pressedButton = null;
			return true;
		}

		public static bool Button(Rect position, string text) { return Pressed(text); }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }

		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Pressed(text) ? !value : value; }
		public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
		public static void Label(string text, params GUILayoutOption[] options) { Host.drawnLabels.Add(text); }
		public static void Box(Texture image, params GUILayoutOption[] options) { }
		public static void Space(float pixels) { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
	}
}
