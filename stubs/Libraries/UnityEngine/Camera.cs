// Stands in for the Unity engine (UnityEngine), headless: Camera and Screen. Nothing is rendered. A camera maps
// the screen orthographically, one world unit per pixel: screen point (x, y) lies on the plane through the camera
// position square to its forward axis, at position + right * (x - Screen.width / 2) + up * (y - Screen.height / 2);
// rays from it run along forward, and a screen z is the distance along forward. Viewport (0..1) coordinates are
// screen coordinates divided by the screen size.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>The first enabled camera on an active object tagged "MainCamera", else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera camera in EngineHost.s_Cameras)
				{
					if (!camera.m_Enabled || camera.m_Destroyed || !camera.gameObject.IsRunning)
						continue;
					if (camera.gameObject.CompareTag("MainCamera"))
						return camera;
					if (first == null)
						first = camera;
				}
				return first;
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Transform t = transform;
			return t.position + t.right * (position.x - Screen.width * 0.5f) + t.up * (position.y - Screen.height * 0.5f) + t.forward * position.z;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 offset = position - t.position;
			return new Vector3(Vector3.Dot(offset, t.right) + Screen.width * 0.5f, Vector3.Dot(offset, t.up) + Screen.height * 0.5f, Vector3.Dot(offset, t.forward));
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
		}
	}

	public static class Screen
	{
		public static int width { get { return 1024; } }

		public static int height { get { return 768; } }

		public static bool fullScreen { get; set; }
	}
}
