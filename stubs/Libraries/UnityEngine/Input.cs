// Stands in for the Unity engine (UnityEngine), headless: Input. Nothing is read from a device; whoever drives the
// run sets the state between frames (mousePosition, PressButton/ReleaseButton). A press or release shows as
// GetButtonDown/GetButtonUp during the next frame only; a held button stays held. No touch and no key comes.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<string> s_Held = new HashSet<string>();
		static readonly HashSet<string> s_Down = new HashSet<string>();
		static readonly HashSet<string> s_Up = new HashSet<string>();
		static readonly Touch[] s_Touches = new Touch[0];

		/// <summary>The pointer in screen pixels, (0,0) at the bottom left; set by the driver.</summary>
		public static Vector3 mousePosition { get; set; }

		public static int touchCount { get { return s_Touches.Length; } }

		public static Touch GetTouch(int index)
		{
			return s_Touches[index];
		}

		public static bool GetButton(string buttonName)
		{
			return s_Held.Contains(buttonName);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return s_Down.Contains(buttonName);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return s_Up.Contains(buttonName);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return false;
		}

		/// <summary>Presses the virtual button (e.g. "Left Click"): down for the next frame, held until released.</summary>
		public static void PressButton(string buttonName)
		{
			if (s_Held.Add(buttonName))
				s_Down.Add(buttonName);
		}

		/// <summary>Releases the virtual button: up for the next frame.</summary>
		public static void ReleaseButton(string buttonName)
		{
			if (s_Held.Remove(buttonName))
				s_Up.Add(buttonName);
		}

		internal static void EndFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			s_Held.Clear();
			mousePosition = Vector3.zero;
		}
	}

	public struct Touch
	{
		public Vector2 position { get; }

		public TouchPhase phase { get; }
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum KeyCode
	{
		F1 = 282
	}
}
