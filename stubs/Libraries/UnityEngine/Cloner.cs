// Stands in for the Unity engine (UnityEngine), headless: Object.Instantiate. The whole hierarchy of the original
// GameObject is cloned; each component is constructed anew (its field initialisers run) and gets the original's
// field values, the way Unity's serialisation carries them: values, strings and Object references are copied
// (references into the original hierarchy point at their clones), arrays and List<T> are copied with their Object
// elements remapped the same way, [Serializable] objects are shared, and delegates, [NonSerialized] fields and
// other runtime objects (dictionaries and the like) keep the clone's own initial value. The original's scripts that
// have not woken get their placeholders first, as a prefab holds its inspector references from the start. Awake/
// OnEnable then run on an active clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (source == null)
				return CloneAsset(original);

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject clone;
			FillPlaceholders(source);
			EngineHost.s_Suspended++;
			try
			{
				clone = CloneTree(source, null, map, sources);
				clone.name = source.name + "(Clone)";
				Transform t = clone.transform;
				t.localPosition = position ?? source.transform.position;
				t.localRotation = rotation ?? source.transform.rotation;
				foreach (Component component in sources)
					CopyFields(component, (Component)map[component], map);
			}
			finally
			{
				EngineHost.s_Suspended--;
			}
			Lifecycle.Sync(clone, true);
			return map[original];
		}

		/// <summary>
		/// Gives the scripts of the original that have not woken yet the inspector references a prefab holds from the
		/// start, so that the copies carry them, even a copy that does not wake yet.
		/// </summary>
		static void FillPlaceholders(GameObject source)
		{
			foreach (Component component in source.m_Components.ToArray())
			{
				MonoBehaviour script = component as MonoBehaviour;
				if (script != null && !script.m_Awoken)
					Placeholders.Fill(script);
			}
			foreach (Transform child in source.transform.m_Children.ToArray())
				FillPlaceholders(child.gameObject);
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject clone = new GameObject(source.name);
			clone.m_ActiveSelf = source.m_ActiveSelf;
			clone.tag = source.tag;
			clone.layer = source.layer;
			map[source] = clone;
			map[source.transform] = clone.transform;
			clone.transform.SetParentKeepLocal(parent);
			clone.transform.localPosition = source.transform.localPosition;
			clone.transform.localRotation = source.transform.localRotation;
			clone.transform.localScale = source.transform.localScale;
			foreach (Component component in source.m_Components)
			{
				if (component is Transform || component.m_Destroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
				clone.Attach(copy);
				map[component] = copy;
				sources.Add(component);
			}
			foreach (Transform child in source.transform.m_Children)
				CloneTree(child.gameObject, clone.transform, map, sources);
			return clone;
		}

		static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
			copy.name = original.name + "(Clone)";
			return copy;
		}

		/// <summary>Copies the fields declared below the engine's own base classes; Behaviour.enabled is carried over too.</summary>
		static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
		{
			if (source is Behaviour)
				((Behaviour)target).m_Enabled = ((Behaviour)source).m_Enabled;
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value;
					if (field.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					if (CloneValue(field.GetValue(source), map, out value))
						field.SetValue(target, value);
				}
			}
		}

		/// <summary>The value the clone's field gets; false to keep the clone's own initial value.</summary>
		static bool CloneValue(object value, Dictionary<Object, Object> map, out object result)
		{
			result = value;
			if (value == null || value is string || value.GetType().IsValueType)
				return true;
			if (value is Object)
			{
				result = Remap((Object)value, map);
				return true;
			}
			if (value is Delegate)
				return false;
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array copy = (Array)((Array)value).Clone();
				for (int i = 0; i < copy.Length; i++)
				{
					Object element = copy.GetValue(i) as Object;
					if (!ReferenceEquals(element, null))
						copy.SetValue(Remap(element, map), i);
				}
				result = copy;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object element in (IList)value)
					copy.Add(element is Object ? Remap((Object)element, map) : element);
				result = copy;
				return true;
			}
			return type.IsDefined(typeof(SerializableAttribute), false) && (type.Namespace == null || !type.Namespace.StartsWith("System", StringComparison.Ordinal));
		}

		static Object Remap(Object value, Dictionary<Object, Object> map)
		{
			Object mapped;
			return map.TryGetValue(value, out mapped) ? mapped : value;
		}
	}
}
