// Stands in for the Unity engine (UnityEngine), headless: the inspector references a scene or prefab would hold.
// Before a script's Awake, each of its public fields that is still null and whose type is an engine or tk2d object
// type (an Object type of this Libraries assembly) gets a blank placeholder: a GameObject or a component on a new
// child object named after the field, or a plain new asset (Material, Texture2D, ...). Arrays and the game's own
// types are left alone; the host wires those as the scene would.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		/// <summary>The types being made right now, so a type holding a field of its own type does not recurse forever.</summary>
		static readonly HashSet<Type> s_Making = new HashSet<Type>();

		internal static void Fill(MonoBehaviour script)
		{
			foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type type = field.FieldType;
				if (field.IsInitOnly || type.IsAbstract || !typeof(Object).IsAssignableFrom(type) || type.Assembly != typeof(Object).Assembly)
					continue;
				if (field.GetValue(script) != null || s_Making.Contains(type))
					continue;
				// Unity has no bare Collider component: a scene holds a box or sphere there, or
				// leaves the field unassigned.
				if (type == typeof(Collider))
					continue;
				s_Making.Add(type);
				try
				{
					field.SetValue(script, Make(type, script, field.Name));
				}
				catch (Exception e)
				{
					EngineHost.LogException(e);
				}
				finally
				{
					s_Making.Remove(type);
				}
			}
		}

		static Object Make(Type type, MonoBehaviour owner, string name)
		{
			if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(name);
				go.transform.SetParentKeepLocal(owner.transform);
				if (type == typeof(GameObject))
					return go;
				if (type == typeof(Transform))
					return go.transform;
				return go.AddComponent(type);
			}
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
	}
}
