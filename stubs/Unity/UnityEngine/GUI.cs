// Stand-in for UnityEngine: the immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle); it draws nothing but keeps what the last frame drew (Drawn, for the host's screen), a button answers true only when the host clicked it, a text field keeps its text.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		static readonly List<string> clicks = new List<string>();
		static readonly List<string> drawn = new List<string>();

		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static GUISkin skin = new GUISkin();

		public static void Click(string buttonText)
		{
			clicks.Add(buttonText);
		}

		internal static bool TakeClick(string buttonText)
		{
			return clicks.Remove(buttonText);
		}

		// What the last frame's OnGUI drew, a line each: its kind and text ("Button: Back").
		public static IList<string> Drawn
		{
			get { return drawn.AsReadOnly(); }
		}

		internal static void BeginFrame()
		{
			drawn.Clear();
		}

		internal static void Draw(string kind, string text)
		{
			drawn.Add(kind + ": " + text);
		}

		public static void Box(Rect position, string text)
		{
			Draw("Box", text);
		}

		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}

	public sealed class GUILayoutOption
	{
		internal readonly string kind;
		internal readonly float value;

		internal GUILayoutOption(string kind, float value)
		{
			this.kind = kind;
			this.value = value;
		}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption("Width", width);
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption("Height", height);
		}

		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		/// <summary>
		/// Returns the position unchanged; Unity's returns it as the user scrolled.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}

		public static void Space(float pixels)
		{
		}

		/// <summary>
		/// True only if the host queued this exact text through GUI.Click; each queued click
		/// answers one button.
		/// </summary>
		public static bool Button(string text, params GUILayoutOption[] options)
		{
			GUI.Draw("Button", text);
			return GUI.TakeClick(text);
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
			GUI.Draw("Label", text);
		}

		/// <summary>
		/// Returns the text unchanged; Unity's returns it as the user edited it.
		/// </summary>
		public static string TextField(string text, params GUILayoutOption[] options)
		{
			GUI.Draw("TextField", text);
			return text;
		}

		public static string TextArea(string text, params GUILayoutOption[] options)
		{
			GUI.Draw("TextArea", text);
			return text;
		}
	}

	public class GUIStyle
	{
		public bool wordWrap;
		public float fixedWidth;
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle();
		public GUIStyle label = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle verticalScrollbar = new GUIStyle();
		public GUIStyle verticalScrollbarThumb = new GUIStyle();
	}
}
