// Stands in for the Unity engine (UnityEngine), headless: Time. It advances only by the steps the host gives
// EngineHost.Step; realtimeSinceStartup is the sum of the unscaled steps, so a run is reproducible.
namespace UnityEngine
{
	public static class Time
	{
		static float s_TimeScale = 1f;

		/// <summary>Scaled seconds since the start, at the beginning of this frame.</summary>
		public static float time { get; private set; }

		/// <summary>The scaled duration of this frame.</summary>
		public static float deltaTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		/// <summary>deltaTime smoothed over the last frames.</summary>
		public static float smoothDeltaTime { get; private set; }

		public static float realtimeSinceStartup { get; private set; }

		public static float timeSinceLevelLoad { get; private set; }

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float step)
		{
			unscaledDeltaTime = step;
			deltaTime = step * s_TimeScale;
			smoothDeltaTime = EngineHost.s_Frame <= 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
			realtimeSinceStartup += step;
		}

		internal static void LevelLoaded()
		{
			timeSinceLevelLoad = 0f;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = smoothDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
			fixedDeltaTime = 0.02f;
			s_TimeScale = 1f;
		}
	}
}
