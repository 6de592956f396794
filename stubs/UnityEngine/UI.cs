// Stand-in for the game engine's UI components (Text, Image, Button, Scrollbar, InputField,
// GraphicRaycaster, EventSystem) as plain data: nothing is laid out or drawn, the host reads the
// values and calls the scripts' click handlers as a scene's click binding would. Written from what the
// scripts of src/ use. Not the engine's code.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public float fillAmount = 1;
	}

	public class Button : MonoBehaviour { }

	public class Scrollbar : MonoBehaviour
	{
		public float value;
	}

	public class InputField : MonoBehaviour
	{
		public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
		public LineType lineType;
		public string text = "";
	}

	public class GraphicRaycaster : MonoBehaviour { }
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour { }
}
