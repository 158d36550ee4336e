// Stands in for the Unity engine (UnityEngine), headless: Debug prints to the console (errors are also kept in
// EngineHost.Errors); the drawing calls of Debug, GUI and Gizmos draw nothing; QualitySettings holds its value.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine("[Log] " + Text(message));
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("[Warning] " + Text(message));
		}

		public static void LogWarning(object message, Object context)
		{
			LogWarning(message);
		}

		public static void LogError(object message)
		{
			string text = Text(message);
			Console.WriteLine("[Error] " + text);
			EngineHost.AddError(text);
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Break()
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
		{
		}
	}

	/// <summary>Immediate-mode GUI: nothing is drawn and no button is ever pressed.</summary>
	public static class GUI
	{
		public static void DrawTexture(Rect position, Texture image)
		{
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
		}

		public static bool Button(Rect position, string text)
		{
			return false;
		}
	}

	public class GUIStyle
	{
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}
