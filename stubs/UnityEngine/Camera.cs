// Stand-in for the game engine's camera: the main camera, its projection (orthographic or
// perspective) and the mapping from screen pixels to the world. Nothing is drawn. Written from what
// the scripts of src/ call. Not the engine's code.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5, fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, depth;

		/// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.Objects)
					if (!go.destroyed && go.activeInHierarchy && go.tag == "MainCamera")
						foreach (Component c in go.Live)
							if (c is Camera cam && cam.enabled) return cam;
				return null;
			}
		}

		public float aspect => Screen.width / (float)Screen.height;

		/// <summary>A screen point (pixels, origin bottom left) to the world; z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			float h = orthographic ? orthographicSize : screen.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Transform t = transform;
			return t.position + t.forward * screen.z
				+ t.right * ((screen.x / Screen.width - 0.5f) * 2 * h * aspect)
				+ t.up * ((screen.y / Screen.height - 0.5f) * 2 * h);
		}

		/// <summary>The ray from the near plane through the screen point.</summary>
		public Ray ScreenPointToRay(Vector3 screen)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(screen.x, screen.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
		}
	}
}
