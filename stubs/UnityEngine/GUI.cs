// Stand-in for Unity 4's immediate GUI and text types (GUI, GUIStyle, GUIStyleState, GUIText, Event, TextMesh, Font, CharacterInfo): they keep what is set and draw nothing.
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerRight = 8,
	}

	public enum ScaleMode
	{
		StretchToFill = 0,
		ScaleToFit = 2,
	}

	public enum EventType
	{
		Repaint = 7,
	}

	public sealed class Event
	{
		private static Event s_cCurrent = new Event();

		// There is no GUI event processing here: every OnGUI call is a repaint.
		public static Event current { get { return s_cCurrent; } }

		public EventType type { get; set; } = EventType.Repaint;
	}

	public class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, Texture image, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
	}

	public sealed class GUIStyleState
	{
		public Texture2D background { get; set; }
	}

	public sealed class GUIStyle
	{
		public GUIStyle()
		{
			normal = new GUIStyleState();
		}

		public GUIStyleState normal { get; set; }
		public Font font { get; set; }
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
	}

	// Text is measured with a plain fixed metric: each character is half the font size wide, each
	// line the font size high (size 0 means the default, 16).
	public struct CharacterInfo
	{
		public float width;
	}

	public sealed class Font : Object
	{
		internal static float CharWidth(int size)
		{
			return (size > 0 ? size : 16) * 0.5f;
		}

		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
		{
			info = new CharacterInfo();
			info.width = CharWidth(size);
			return true;
		}
	}

	public sealed class GUIText : Behaviour
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; }
		public Color color { get; set; } = Color.white;
		public TextAnchor anchor { get; set; }
		public Vector2 pixelOffset { get; set; }

		// Placed by the transform's viewport position plus pixelOffset; sized by the text metric.
		public Rect GetScreenRect()
		{
			string[] astrLines = (text ?? "").Split('\n');
			int nLongest = 0;
			for (int i = 0; i < astrLines.Length; i++)
			{
				nLongest = Mathf.Max(nLongest, astrLines[i].Length);
			}
			float fWidth = nLongest * Font.CharWidth(fontSize);
			float fHeight = astrLines.Length * Font.CharWidth(fontSize) * 2f;
			Vector3 vecPos = transform.position;
			return new Rect(vecPos.x * Screen.width + pixelOffset.x, vecPos.y * Screen.height + pixelOffset.y, fWidth, fHeight);
		}
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
	}
}
