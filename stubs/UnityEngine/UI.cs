// Stand-in for the game engine's UI components (Text, Image, Button, Scrollbar, InputField,
// GraphicRaycaster, EventSystem) as plain data: nothing is laid out or drawn, the host reads the
// values and calls a button's onClick as a scene's click binding would. Written from what the
// scripts of src/ use. Not the engine's code.
using System;
using UnityEngine.Events;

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

	public class Button : MonoBehaviour
	{
		// Not public: a copy made by Instantiate starts with no listeners of its own.
		UnityEvent clicked = new UnityEvent();
		public UnityEvent onClick { get => clicked; set => clicked = value; }
	}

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
