// Stand-in for the game engine's immediate-mode GUI and GUI elements. Nothing is drawn: each pass
// records its controls in order as text lines, and the host can queue a click, a toggle flip or a
// slider value, which the matching control returns on the next pass.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public sealed class GUISkin : Object { }
	public sealed class GUIStyleState { public Texture2D background { get; set; } }
	public sealed class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal { get; } = new GUIStyleState();
		public GUIStyle() { }
		/// <summary>
		/// Unlike the engine, which looks the name up in the current skin, this makes a new style
		/// that carries only the name.
		/// </summary>
		public static implicit operator GUIStyle(string str) => new GUIStyle { name = str };
	}
	public class GUIContent
	{
		public string text = "";
		/// <summary>
		/// The engine keeps the texture as the content's image and leaves text empty; here the
		/// texture's name becomes the text, so a button built from it is recorded and clicked by
		/// that name.
		/// </summary>
		public GUIContent(Texture image) { text = image ? image.name : ""; }
	}
	public sealed class GUILayoutOption { }

	public class GUIElement : Behaviour { }
	public sealed class GUIText : GUIElement
	{
		public string text { get; set; } = "";
		public Material material { get; set; }
	}
	public sealed class GUITexture : GUIElement
	{
		public Rect pixelInset { get; set; }
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture { get; set; }
	}

	public class GUI
	{
		static List<string> pass = new List<string>(), last = new List<string>();
		static readonly List<string> clicks = new List<string>();
		static readonly Dictionary<int, float> sliders = new Dictionary<int, float>();
		static int sliderIndex;

		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static GUISkin skin { get; set; }

		/// <summary>Host: what the last pass drew, one control a line.</summary>
		public static IReadOnlyList<string> Screen => last;
		/// <summary>Host: clicks the button, toolbar entry or toggle with this text (or texture name) on
		/// the next pass; false, and nothing queued, when the last pass drew no such control.</summary>
		public static bool Click(string text)
		{
			if (!last.Any(l => Text(l) == text && (l.StartsWith("button") || l.StartsWith("toolbar") || l.StartsWith("toggle")))) return false;
			clicks.Add(text);
			return true;
		}
		/// <summary>Host: sets the n-th slider of the screen (from 1) on the next pass.</summary>
		public static bool Slide(int n, float value)
		{
			if (n < 1 || last.Count(l => l.StartsWith("slider")) < n) return false;
			sliders[n] = value;
			return true;
		}
		static string Text(string line) => line.Substring(line.IndexOf(": ") + 2);
		internal static string Name(Texture t) => !t ? "" : t.name != "" ? t.name : t.width + "x" + t.height + " texture";

		internal static void Reset() { pass.Clear(); last = new List<string>(); clicks.Clear(); sliders.Clear(); }
		internal static void BeginPass() { pass = new List<string>(); sliderIndex = 0; }
		internal static void EndPass(IEnumerable<Behaviour> live)
		{
			foreach (var b in live)
				if (b is GUIText t && t.text != "") pass.Add("text: " + t.text);
				else if (b is GUITexture g && g.texture) pass.Add("image: " + g.texture.name);
			last = pass;
			clicks.Clear();
			sliders.Clear();
		}
		internal static void Add(string kind, string text) => pass.Add(kind + ": " + text);
		internal static bool Clicked(string text)
		{
			if (!clicks.Remove(text)) return false;
			Engine.Log("clicked: " + text);
			return true;
		}
		internal static float Slider(float value, float left, float right)
		{
			if (sliders.TryGetValue(++sliderIndex, out float v)) value = Mathf.Clamp(v, Math.Min(left, right), Math.Max(left, right));
			Add("slider", sliderIndex + " = " + value.ToString("0.##", CultureInfo.InvariantCulture));
			return value;
		}

		public static void Label(Rect position, string text) => Add("label", text);
		public static void Label(Rect position, string text, GUIStyle style) => Add("label", text);
		public static void DrawTexture(Rect position, Texture image) => Add("image", Name(image));
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) => DrawTexture(position, image);
	}

	public class GUILayout
	{
		/// <summary>
		/// Width and the Begin/End layout calls do nothing here, while the engine sizes and places
		/// controls by them, so no size or position appears in the recorded lines.
		/// </summary>
		public static GUILayoutOption Width(float width) => new GUILayoutOption();
		public static void BeginArea(Rect screenRect, string text, GUIStyle style) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		/// <summary>
		/// The engine returns the position as moved by the user's scrolling; here it always comes
		/// back unchanged.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
		public static void EndScrollView() { }
		public static void FlexibleSpace() { }
		public static void Label(string text, params GUILayoutOption[] options) => GUI.Add("label", text);
		public static void Label(Texture image, params GUILayoutOption[] options) => GUI.Add("image", GUI.Name(image));
		public static void Box(string text, params GUILayoutOption[] options) => GUI.Add("box", text);
		public static bool Button(string text, params GUILayoutOption[] options)
		{
			GUI.Add("button", text);
			return GUI.Clicked(text);
		}
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => Button(content.text, options);
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			if (GUI.Clicked(text)) value = !value;
			GUI.Add("toggle", text);
			GUI.Add("  is", value ? "on" : "off");
			return value;
		}
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options)
		{
			for (int i = 0; i < texts.Length; i++) if (GUI.Clicked(texts[i])) selected = i;
			for (int i = 0; i < texts.Length; i++) GUI.Add("toolbar", texts[i]);
			GUI.Add("  selected", texts[selected]);
			return selected;
		}
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) =>
			GUI.Slider(value, leftValue, rightValue);
	}
}
