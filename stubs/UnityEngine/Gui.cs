// Stand-in for the game engine's immediate-mode GUI (OnGUI: GUI, GUIUtility, GUIStyle). Nothing is
// rendered: each frame's drawing calls are recorded with their rect on the screen for the host to
// read, and GUI.Button answers the clicks the host queued. Written from what the scripts of src/
// call. Not the engine's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public static class GUI
	{
		/// <summary>One drawing call of the last GUI pass: its rect on the screen (origin top left), after GUI.matrix.</summary>
		public class Drawn
		{
			public Rect rect;
			public Texture texture;
			public string text;
			public Color color;
			/// <summary>"DrawTexture", "Label", "Box" or "Button".</summary>
			public string kind;
			public override string ToString() => kind + " " + rect + " " + (texture ? texture.name : "") + " '" + text + "'";
		}

		/// <summary>What the last GUI pass drew, in call order: the frontmost behaviour's calls first.</summary>
		internal static readonly List<Drawn> drawn = new List<Drawn>();
		static readonly Dictionary<MonoBehaviour, int> depths = new Dictionary<MonoBehaviour, int>();
		static readonly HashSet<int> usedClicks = new HashSet<int>();

		public static Color color = Color.white;
		/// <summary>Lower is in front; the value a behaviour leaves set orders it in the next frame.</summary>
		public static int depth;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		static GUI() { Engine.Reset += () => { drawn.Clear(); depths.Clear(); usedClicks.Clear(); }; }

		/// <summary>The frame's GUI pass: OnGUI of each behaviour, frontmost first by the depth it set last time.</summary>
		internal static void Frame(List<MonoBehaviour> behaviours)
		{
			drawn.Clear();
			usedClicks.Clear();
			foreach (MonoBehaviour gone in depths.Keys.Where(b => b.destroyed).ToList()) depths.Remove(gone);
			foreach (MonoBehaviour mb in behaviours.OrderBy(b => depths.TryGetValue(b, out int d) ? d : 0).ToList())
			{
				if (mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
				matrix = Matrix4x4.identity; color = Color.white; depth = 0;
				Engine.Call(mb, "OnGUI");
				depths[mb] = depth;
			}
			matrix = Matrix4x4.identity; color = Color.white; depth = 0;
		}

		public static void DrawTexture(Rect position, Texture image) => DrawTexture(position, image, ScaleMode.StretchToFill, true);
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
		{
			if (image == null) return;
			if (scaleMode == ScaleMode.ScaleToFit && image.width > 0 && image.height > 0)
			{
				float aspect = (float)image.width / image.height;
				if (position.width > position.height * aspect)
				{
					float w = position.height * aspect;
					position = new Rect(position.x + (position.width - w) / 2, position.y, w, position.height);
				}
				else
				{
					float h = position.width / aspect;
					position = new Rect(position.x, position.y + (position.height - h) / 2, position.width, h);
				}
			}
			Record("DrawTexture", position, image, null);
		}

		public static void Label(Rect position, string text) => Record("Label", position, null, text);
		public static void Label(Rect position, string text, GUIStyle style) => Record("Label", position, style?.normal.background, text);
		public static void Box(Rect position, string text) => Record("Box", position, null, text);

		public static bool Button(Rect position, string text) => Pressed(position, null, text);
		public static bool Button(Rect position, string text, GUIStyle style) => Pressed(position, style?.normal.background, text);
		public static bool Button(Rect position, Texture image, GUIStyle style) => Pressed(position, image ? image : style?.normal.background, null);

		/// <summary>Draws the button; true when a click of this frame, not used by an earlier button, lies inside it.</summary>
		static bool Pressed(Rect position, Texture image, string text)
		{
			Record("Button", position, image, text);
			Matrix4x4 inverse = matrix.inverse;
			for (int i = 0; i < Player.clicks.Count; i++)
				if (!usedClicks.Contains(i) && position.Contains(inverse.MultiplyPoint3x4(Player.clicks[i])))
				{
					usedClicks.Add(i);
					return true;
				}
			return false;
		}

		static void Record(string kind, Rect r, Texture texture, string text)
		{
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			foreach (Vector3 corner in new[] { new Vector3(r.xMin, r.yMin), new Vector3(r.xMax, r.yMin), new Vector3(r.xMin, r.yMax), new Vector3(r.xMax, r.yMax) })
			{
				Vector3 p = matrix.MultiplyPoint3x4(corner);
				x0 = Mathf.Min(x0, p.x); y0 = Mathf.Min(y0, p.y); x1 = Mathf.Max(x1, p.x); y1 = Mathf.Max(y1, p.y);
			}
			drawn.Add(new Drawn { rect = new Rect(x0, y0, x1 - x0, y1 - y0), texture = texture, text = text, color = color, kind = kind });
		}
	}

	public static class GUIUtility
	{
		/// <summary>Turns the following GUI by angle degrees about the pivot (screen points).</summary>
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) =>
			GUI.matrix = Matrix4x4.TRS(pivotPoint, Quaternion.Euler(0, 0, angle), Vector3.one)
				* Matrix4x4.TRS(-(Vector3)pivotPoint, Quaternion.identity, Vector3.one) * GUI.matrix;
	}

	[Serializable]
	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	[Serializable]
	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
		public Font font;
		/// <summary>A plain style with nothing drawn behind the content.</summary>
		public static GUIStyle none => new GUIStyle();
	}
}
