// Stands in for the Unity engine (UnityEngine), headless: Application (scene loading through the builders the host
// registered with EngineHost; OpenURL, ExternalCall and Quit are logged and noted on EngineHost), PlayerPrefs (in
// memory) and Social (a local user).
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isEditor { get { return false; } }

		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static int targetFrameRate { get; set; } = -1;

		/// <summary>At the end of this frame, destroys the scene (not DontDestroyOnLoad objects) and builds the named one.</summary>
		public static void LoadLevel(string name)
		{
			EngineHost.RequestLoadLevel(name);
		}

		/// <summary>At the end of this frame, builds the named scene (if registered) beside the current one.</summary>
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return EngineHost.RequestLoadAdditive(levelName);
		}

		/// <summary>True if the host registered a builder for the scene.</summary>
		public static bool CanStreamedLevelBeLoaded(string levelName)
		{
			return EngineHost.IsSceneRegistered(levelName);
		}

		public static void ExternalCall(string functionName, params object[] args)
		{
			Debug.Log("Application.ExternalCall: " + functionName + "(" + string.Join(", ", args ?? new object[0]) + ")");
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
			EngineHost.LastOpenedUrl = url;
		}

		/// <summary>Sets EngineHost.QuitRequested; OnApplicationQuit goes to the scripts at the end of the frame.</summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineHost.QuitRequested = true;
		}
	}

	public enum RuntimePlatform
	{
		Android = 11,
		LinuxPlayer = 13
	}

	/// <summary>Settings kept in memory for the run (EngineHost.Reset clears them).</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

		public static bool HasKey(string key)
		{
			return s_Values.ContainsKey(key);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object value;
			return s_Values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			object value;
			return s_Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			s_Values[key] = value;
		}

		public static void SetString(string key, string value)
		{
			s_Values[key] = value;
		}

		public static void DeleteKey(string key)
		{
			s_Values.Remove(key);
		}

		public static void DeleteAll()
		{
			s_Values.Clear();
		}

		public static void Save()
		{
		}
	}

	public static class Social
	{
		static readonly ILocalUser s_LocalUser = new LocalUser();

		public static ILocalUser localUser { get { return s_LocalUser; } }

		sealed class LocalUser : ILocalUser
		{
			public string userName { get { return "Player"; } }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string userName { get; }
	}
}
