// Stands in for the Unity engine (UnityEngine), headless: the player loop. Not Unity API: the host (host/, tests)
// registers scene builders and steps frames through this class; it also keeps the engine's registries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Drives the headless engine. One Step is one frame: time advances; Start runs for scripts that have not
	/// started; FixedUpdate, trigger contacts, Update, coroutines, Invoke timers, LateUpdate, end-of-frame
	/// coroutines; then OnApplicationQuit if Quit was asked, the deferred Destroys, and a pending LoadLevel.
	/// </summary>
	public static class EngineHost
	{
		internal sealed class InvokeEntry
		{
			internal readonly MonoBehaviour Owner;
			internal readonly string MethodName;
			internal readonly float Due;
			internal readonly int Frame;

			internal InvokeEntry(MonoBehaviour owner, string methodName, float due, int frame)
			{
				Owner = owner;
				MethodName = methodName;
				Due = due;
				Frame = frame;
			}
		}

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Scripts = new List<MonoBehaviour>();
		internal static readonly List<Camera> s_Cameras = new List<Camera>();
		internal static readonly List<Collider> s_Colliders = new List<Collider>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<string, AsyncOperation>> s_AdditiveLoads = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly List<string> s_Errors = new List<string>();
		static string s_PendingLevel;
		static bool s_QuitSent;

		/// <summary>The number of the current (or last) frame.</summary>
		internal static int s_Frame;
		internal static bool s_InFrame;
		internal static bool s_EndOfFramePhase;
		/// <summary>Above zero while a scene is built or a clone assembled: Awake/OnEnable wait until it is complete.</summary>
		internal static int s_Suspended;

		/// <summary>The last URL given to Application.OpenURL.</summary>
		public static string LastOpenedUrl { get; internal set; }

		/// <summary>Application.Quit was called; the host should stop stepping.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>The name of the last scene loaded with Application.LoadLevel.</summary>
		public static string LoadedLevelName { get; private set; }

		/// <summary>Every Debug.LogError message and every exception a script threw into the engine, since the last Reset.</summary>
		public static IList<string> Errors
		{
			get
			{
				lock (s_Errors)
					return s_Errors.ToArray();
			}
		}

		/// <summary>
		/// Registers the builder of a scene: it creates the scene's GameObjects and components and wires their
		/// references. While it runs no Awake/OnEnable is called; afterwards they run for every active object in
		/// creation order, as when Unity loads a scene.
		/// </summary>
		public static void RegisterScene(string name, Action build)
		{
			s_Scenes[name] = build;
		}

		internal static bool IsSceneRegistered(string name)
		{
			return name != null && s_Scenes.ContainsKey(name);
		}

		/// <summary>
		/// Makes a root GameObject a prefab the host keeps: it and its children stay out of the running scene (no
		/// Awake, OnEnable or Update, not found by lookups, raycasts or Camera.main) while keeping their own active
		/// state, so an Instantiate of it gives an active clone whose scripts run at once. To be called before
		/// adding components.
		/// </summary>
		public static void MakePrefab(GameObject prefab)
		{
			prefab.m_IsPrefab = true;
		}

		/// <summary>All components of type T on active scene objects, in creation order.</summary>
		public static T[] FindObjectsOfType<T>() where T : Component
		{
			List<T> result = new List<T>();
			foreach (GameObject go in s_Objects)
			{
				if (!go.IsRunning)
					continue;
				foreach (Component c in go.m_Components)
				{
					if (c is T && !c.m_Destroyed)
						result.Add((T)c);
				}
			}
			return result.ToArray();
		}

		/// <summary>Runs one frame of deltaTime seconds (unscaled; Time.timeScale scales Time.deltaTime).</summary>
		public static void Step(float deltaTime)
		{
			s_Frame++;
			s_InFrame = true;
			s_EndOfFramePhase = false;
			try
			{
				Time.Advance(deltaTime);

				foreach (MonoBehaviour script in s_Scripts.ToArray())
				{
					if (!script.m_Started && CanUpdate(script))
					{
						script.m_Started = true;
						object result = Lifecycle.Send(script, "Start");
						if (result is System.Collections.IEnumerator)
							script.StartCoroutine((System.Collections.IEnumerator)result);
					}
				}
				RunMessage("FixedUpdate");
				Physics.SimulateTriggers();
				RunMessage("Update");
				RunCoroutines(false);
				RunInvokes();
				RunMessage("LateUpdate");
				s_EndOfFramePhase = true;
				RunCoroutines(true);

				if (QuitRequested && !s_QuitSent)
				{
					s_QuitSent = true;
					foreach (MonoBehaviour script in s_Scripts.ToArray())
					{
						if (!script.m_Destroyed && script.m_GameObject.IsRunning)
							Lifecycle.Send(script, "OnApplicationQuit");
					}
				}
				RunDestroys();
				if (s_PendingLevel != null)
				{
					string level = s_PendingLevel;
					s_PendingLevel = null;
					LoadLevelNow(level);
				}
				while (s_AdditiveLoads.Count > 0)
				{
					KeyValuePair<string, AsyncOperation> load = s_AdditiveLoads[0];
					s_AdditiveLoads.RemoveAt(0);
					Build(load.Key);
					load.Value.isDone = true;
				}
			}
			finally
			{
				Input.EndFrame();
				s_InFrame = false;
			}
		}

		/// <summary>
		/// Back to a blank engine, for tests in one process: destroys every object (also DontDestroyOnLoad ones),
		/// forgets the registered scenes, and resets time, PlayerPrefs, Input, Random and the flags above.
		/// </summary>
		public static void Reset()
		{
			s_Suspended = 0;
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.transform.m_Parent == null)
					Lifecycle.DestroyNow(go);
			}
			s_Objects.Clear();
			s_Scripts.Clear();
			s_Cameras.Clear();
			s_Colliders.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			s_Scenes.Clear();
			s_AdditiveLoads.Clear();
			s_PendingLevel = null;
			s_QuitSent = false;
			s_Frame = 0;
			s_InFrame = false;
			s_EndOfFramePhase = false;
			LastOpenedUrl = null;
			QuitRequested = false;
			LoadedLevelName = null;
			Time.Reset();
			Input.Reset();
			Random.Reset();
			PlayerPrefs.DeleteAll();
			Physics.Reset();
			Application.targetFrameRate = -1;
			Screen.fullScreen = false;
			lock (s_Errors)
				s_Errors.Clear();
		}

		static bool CanUpdate(MonoBehaviour script)
		{
			return !script.m_Destroyed && script.m_Awoken && script.m_Enabled && script.m_GameObject.IsRunning;
		}

		static void RunMessage(string message)
		{
			foreach (MonoBehaviour script in s_Scripts.ToArray())
			{
				if (script.m_Started && CanUpdate(script))
					Lifecycle.Send(script, message);
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine coroutine in s_Coroutines.ToArray())
			{
				if (coroutine.m_Done)
					continue;
				MonoBehaviour owner = coroutine.m_Owner;
				if (owner.m_Destroyed || !owner.m_GameObject.IsRunning)
					coroutine.m_Done = true;
				else if (coroutine.IsReady(endOfFrame))
					coroutine.Step();
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry entry in s_Invokes.ToArray())
			{
				if (entry.Frame >= s_Frame || Time.time < entry.Due || !s_Invokes.Remove(entry))
					continue;
				if (entry.Owner.m_Destroyed)
					continue;
				System.Reflection.MethodInfo method = Lifecycle.Message(entry.Owner.GetType(), entry.MethodName);
				if (method == null)
					Debug.LogError("Trying to Invoke method: " + entry.Owner.GetType().Name + "." + entry.MethodName + " couldn't be called.");
				else
					Lifecycle.Call(entry.Owner, method, null);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
		}

		static void RunDestroys()
		{
			// Destroys asked for by OnDestroy handlers while this runs are done in the same pass.
			for (int guard = 0; guard < 100; guard++)
			{
				List<Object> due = new List<Object>();
				foreach (KeyValuePair<Object, float> entry in s_Destroys)
				{
					if (Time.time >= entry.Value)
						due.Add(entry.Key);
				}
				if (due.Count == 0)
					return;
				s_Destroys.RemoveAll(entry => Time.time >= entry.Value);
				foreach (Object obj in due)
					Lifecycle.DestroyNow(obj);
			}
		}

		internal static void RequestLoadLevel(string name)
		{
			if (!IsSceneRegistered(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			s_PendingLevel = name;
		}

		internal static AsyncOperation RequestLoadAdditive(string name)
		{
			AsyncOperation operation = new AsyncOperation();
			s_AdditiveLoads.Add(new KeyValuePair<string, AsyncOperation>(name, operation));
			return operation;
		}

		static void LoadLevelNow(string name)
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.transform.m_Parent == null && !go.m_DontDestroyOnLoad)
					Lifecycle.DestroyNow(go);
			}
			LoadedLevelName = name;
			Time.LevelLoaded();
			Build(name);
		}

		/// <summary>Runs a registered scene builder with the lifecycle held back, then wakes what it made.</summary>
		static void Build(string name)
		{
			Action build;
			if (!s_Scenes.TryGetValue(name, out build))
				return;
			s_Suspended++;
			try
			{
				build();
			}
			catch (Exception e)
			{
				LogException(e);
			}
			finally
			{
				s_Suspended--;
			}
			foreach (GameObject go in s_Objects.ToArray())
				Lifecycle.Sync(go, false);
		}

		internal static void Register(Component component)
		{
			if (component is MonoBehaviour)
				s_Scripts.Add((MonoBehaviour)component);
			else if (component is Camera)
				s_Cameras.Add((Camera)component);
			else if (component is Collider)
				s_Colliders.Add((Collider)component);
		}

		internal static void Unregister(Component component)
		{
			if (component is MonoBehaviour)
				s_Scripts.Remove((MonoBehaviour)component);
			else if (component is Camera)
				s_Cameras.Remove((Camera)component);
			else if (component is Collider)
				s_Colliders.Remove((Collider)component);
		}

		internal static void LogException(Exception e)
		{
			Console.WriteLine("[Exception] " + e);
			AddError(e.GetType().Name + ": " + e.Message);
		}

		internal static void AddError(string message)
		{
			lock (s_Errors)
				s_Errors.Add(message);
		}
	}
}
