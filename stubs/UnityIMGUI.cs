// Stand-in for the Unity engine (UnityEngine), which is not on this machine: the immediate-mode GUI the cheat menu draws.
namespace UnityEngine
{
	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
	}

	public class GUISkin
	{
		public GUIStyle textArea = new GUIStyle();
		public GUIStyle button = new GUIStyle();
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public bool wordWrap;
		public RectOffset padding = new RectOffset(0, 0, 0, 0);
		public bool stretchHeight, stretchWidth;
		public int fontSize;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			// The copy shares the same RectOffset object as the original, so changing padding.left
			// on one style changes the other as well; in Unity each copied style has its own
			// padding.
			padding = other.padding;
			stretchHeight = other.stretchHeight;
			stretchWidth = other.stretchWidth;
			fontSize = other.fontSize;
		}
	}

	public class RectOffset
	{
		public int left, right, top, bottom;

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}
	}

	public class GUILayoutOption { }

	/// <summary>Draws nothing: a button records its label in EngineHost.guiLabels and is pressed through EngineHost.PressGUI.</summary>
	public static class GUILayout
	{
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void Space(float pixels) { }

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			EngineHost.guiLabels.Add(text);
			return EngineHost.TakeGUIPress(text);
		}

		public static bool Button(string text, params GUILayoutOption[] options) { return Button(text, GUI.skin.button, options); }

		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
	}
}
