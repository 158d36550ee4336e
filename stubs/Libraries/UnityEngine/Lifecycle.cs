// Stands in for the Unity engine (UnityEngine), headless: the script lifecycle. Messages are found by name on
// the script's own class and its bases up to MonoBehaviour, public or not (the most derived one wins), and called
// by reflection; an exception in one is logged, as Unity does, and the caller goes on.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo> s_NoArgMethods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>The parameterless method of that name on the type or a base below MonoBehaviour, or null.</summary>
		internal static MethodInfo Message(Type type, string name)
		{
			MethodInfo found;
			lock (s_NoArgMethods)
			{
				if (!s_NoArgMethods.TryGetValue((type, name), out found))
				{
					found = FindMethod(type, name, null, false);
					s_NoArgMethods[(type, name)] = found;
				}
			}
			return found;
		}

		/// <summary>
		/// The method of that name with no parameter, or (if oneArgument) with one parameter that can take the value,
		/// searched from the most derived class down to MonoBehaviour.
		/// </summary>
		internal static MethodInfo FindMethod(Type type, string name, object value, bool oneArgument)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				MethodInfo withoutArgument = null, withArgument = null;
				foreach (MethodInfo m in t.GetMethods(DeclaredInstance))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					ParameterInfo[] parameters = m.GetParameters();
					if (parameters.Length == 0)
						withoutArgument = m;
					else if (parameters.Length == 1 && oneArgument && (value == null || parameters[0].ParameterType.IsInstanceOfType(value)))
						withArgument = m;
				}
				MethodInfo preferred = value != null ? withArgument ?? withoutArgument : withoutArgument ?? withArgument;
				if (preferred != null)
					return preferred;
			}
			return null;
		}

		/// <summary>Calls the method, logging (not throwing) what it throws.</summary>
		internal static object Call(object target, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				EngineHost.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				EngineHost.LogException(e);
			}
			return null;
		}

		/// <summary>Sends a lifecycle message (no arguments) to the script if it has that method.</summary>
		internal static object Send(MonoBehaviour script, string message)
		{
			MethodInfo method = Message(script.GetType(), message);
			return method == null ? null : Call(script, method, null);
		}

		/// <summary>Calls methodName on every script of the object; true if any had it.</summary>
		internal static bool Deliver(GameObject go, string methodName, object value)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour script = c as MonoBehaviour;
				if (script == null || script.m_Destroyed)
					continue;
				MethodInfo method = FindMethod(script.GetType(), methodName, value, true);
				if (method == null)
					continue;
				received = true;
				Call(script, method, method.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			return received;
		}

		/// <summary>
		/// Brings the scripts of the object (and its children if recursive) in line with its state: the first time the
		/// object runs, fills placeholders and calls Awake; OnEnable when running and enabled; OnDisable (and the end
		/// of its coroutines) when it stops running. Suspended while a scene is being built or a clone assembled.
		/// </summary>
		internal static void Sync(GameObject go, bool recursive)
		{
			if (EngineHost.s_Suspended > 0 || go.m_Destroyed)
				return;
			foreach (Component c in go.m_Components.ToArray())
				SyncComponent(c);
			if (recursive)
			{
				foreach (Transform child in go.transform.m_Children.ToArray())
					Sync(child.gameObject, true);
			}
		}

		internal static void SyncComponent(Component component)
		{
			MonoBehaviour script = component as MonoBehaviour;
			if (script == null || script.m_Destroyed || script.m_GameObject == null || EngineHost.s_Suspended > 0)
				return;
			GameObject go = script.m_GameObject;
			if (go.IsRunning)
			{
				if (!script.m_Awoken)
				{
					script.m_Awoken = true;
					Placeholders.Fill(script);
					Send(script, "Awake");
				}
				if (script.m_Enabled && !script.m_EnableCalled && go.IsRunning && !script.m_Destroyed)
				{
					script.m_EnableCalled = true;
					Send(script, "OnEnable");
				}
				else if (!script.m_Enabled && script.m_EnableCalled)
				{
					script.m_EnableCalled = false;
					Send(script, "OnDisable");
				}
			}
			else
			{
				if (script.m_EnableCalled)
				{
					script.m_EnableCalled = false;
					Send(script, "OnDisable");
				}
				script.StopAllCoroutines();
			}
		}

		/// <summary>Destroys the object now: OnDisable and OnDestroy on its scripts, then its children, then itself.</summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					if (!(c is Transform))
						DestroyComponent(c);
				}
				foreach (Transform child in go.transform.m_Children.ToArray())
					DestroyNow(child.gameObject);
				go.transform.SetParentKeepLocal(null);
				go.transform.m_Destroyed = true;
				go.m_Destroyed = true;
				EngineHost.s_Objects.Remove(go);
				return;
			}
			Component component = obj as Component;
			if (component is Transform)
			{
				Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
				return;
			}
			if (component != null)
			{
				DestroyComponent(component);
				return;
			}
			obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component component)
		{
			MonoBehaviour script = component as MonoBehaviour;
			if (script != null)
			{
				if (script.m_EnableCalled)
				{
					script.m_EnableCalled = false;
					Send(script, "OnDisable");
				}
				if (script.m_Awoken)
					Send(script, "OnDestroy");
				script.StopAllCoroutines();
				EngineHost.s_Invokes.RemoveAll(e => ReferenceEquals(e.Owner, script));
			}
			component.m_Destroyed = true;
			if (component.m_GameObject != null)
				component.m_GameObject.m_Components.Remove(component);
			EngineHost.Unregister(component);
		}
	}
}
