// Stands in for the Unity engine (UnityEngine), headless: Object, the base of everything the engine owns.
// A destroyed Object compares equal to null and converts to false, as in Unity.
using System;

namespace UnityEngine
{
	public class Object
	{
		string m_Name = "";
		internal bool m_Destroyed;

		public Object()
		{
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return m_Name;
		}

		internal virtual void SetName(string value)
		{
			m_Name = value;
		}

		/// <summary>True for null and for destroyed objects.</summary>
		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		/// <summary>
		/// Clones a GameObject with its hierarchy, a Component's whole GameObject (returning the clone's
		/// matching component), or an asset such as a Material. See Cloner.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, position, rotation);
		}

		/// <summary>Destroys the object at the end of the current frame (the next frame if called between frames).</summary>
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		/// <summary>Destroys the object at the end of the first frame when t seconds (scaled time) have passed.</summary>
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			EngineHost.ScheduleDestroy(obj, t);
		}

		/// <summary>The object's root GameObject and everything under it survive Application.LoadLevel.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).gameObject;
			if (go == null)
				return;
			go.transform.Root.gameObject.m_DontDestroyOnLoad = true;
		}

		/// <summary>The first component of type T on an active scene object, or null.</summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in EngineHost.s_Objects.ToArray())
			{
				if (!go.IsRunning)
					continue;
				foreach (Component c in go.m_Components)
				{
					if (c is T && !c.m_Destroyed)
						return (T)(object)c;
				}
			}
			return null;
		}
	}
}
