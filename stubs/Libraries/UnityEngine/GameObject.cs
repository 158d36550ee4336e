// Stands in for the Unity engine (UnityEngine), headless: GameObject, a named, tagged holder of components
// with a Transform, active or not.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		/// <summary>Set by EngineHost.MakePrefab: the hierarchy is kept out of the running scene.</summary>
		internal bool m_IsPrefab;
		readonly Transform m_Transform;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			EngineHost.s_Objects.Add(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type type in components)
				AddComponent(type);
		}

		public Transform transform { get { return m_Transform; } }

		public GameObject gameObject { get { return this; } }

		public int layer { get; set; }

		public string tag
		{
			get { return m_Tag; }
			set { m_Tag = value ?? "Untagged"; }
		}

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf)
					return false;
				Transform parent = m_Transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		/// <summary>Active in the hierarchy and part of the running scene (not under a prefab kept by the host).</summary>
		internal bool IsRunning
		{
			get { return activeInHierarchy && !m_Transform.Root.gameObject.m_IsPrefab; }
		}

		public Collider collider { get { return GetComponent<Collider>(); } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		/// <summary>Runs OnEnable (and Awake the first time) or OnDisable on this object and its children at once.</summary>
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
				return;
			m_ActiveSelf = value;
			Lifecycle.Sync(this, true);
		}

		public bool CompareTag(string tag)
		{
			return m_Tag == tag;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in m_Components)
			{
				if (c is T && !c.m_Destroyed)
					return (T)c;
			}
			return null;
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					return c;
			}
			return null;
		}

		/// <summary>Depth first over this object and its children; only active objects count.</summary>
		public T GetComponentInChildren<T>() where T : Component
		{
			if (!activeInHierarchy)
				return null;
			T found = GetComponent<T>();
			if (found != null)
				return found;
			foreach (Transform child in m_Transform.m_Children)
			{
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> result = new List<T>();
			CollectInChildren(result);
			return result.ToArray();
		}

		void CollectInChildren<T>(List<T> result) where T : Component
		{
			if (!activeInHierarchy)
				return;
			foreach (Component c in m_Components)
			{
				if (c is T && !c.m_Destroyed)
					result.Add((T)c);
			}
			foreach (Transform child in m_Transform.m_Children)
				child.gameObject.CollectInChildren(result);
		}

		/// <summary>Adds the component (after those its [RequireComponent] names); Awake and OnEnable run at once on an active object.</summary>
		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			if (m_Destroyed)
				throw new InvalidOperationException("AddComponent on a destroyed GameObject");
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in require.m_Types)
				{
					if (required != null && GetComponent(required) == null)
						AddComponent(required);
				}
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			Attach(component);
			Lifecycle.SyncComponent(component);
			return component;
		}

		/// <summary>Puts a component on this object without running any of its lifecycle.</summary>
		internal void Attach(Component component)
		{
			component.m_GameObject = this;
			m_Components.Add(component);
			EngineHost.Register(component);
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		/// <summary>Calls methodName (no or one argument, any visibility) on every script of this object, if active.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = activeInHierarchy && Lifecycle.Deliver(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>SendMessage to this object and every active child below it.</summary>
		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			bool received = Broadcast(methodName);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		bool Broadcast(string methodName)
		{
			if (!activeInHierarchy)
				return false;
			bool received = Lifecycle.Deliver(this, methodName, null);
			foreach (Transform child in m_Transform.m_Children.ToArray())
				received |= child.gameObject.Broadcast(methodName);
			return received;
		}

		/// <summary>The active scene objects with this tag.</summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject go in EngineHost.s_Objects)
			{
				if (go.m_Tag == tag && go.IsRunning)
					result.Add(go);
			}
			return result.ToArray();
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
