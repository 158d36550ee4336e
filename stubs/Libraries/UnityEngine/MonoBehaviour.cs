// Stands in for the Unity engine (UnityEngine), headless: MonoBehaviour, the base of scripts. Its messages
// (Awake, OnEnable, Start, Update, ...) are found by name and run by Lifecycle and EngineHost; it hosts
// coroutines and Invoke timers. A plain MonoBehaviour can be added too (as a coroutine host).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		/// <summary>OnEnable has run and OnDisable has not run since.</summary>
		internal bool m_EnableCalled;

		/// <summary>Calls the method (no arguments, any visibility) after time seconds of scaled time.</summary>
		public void Invoke(string methodName, float time)
		{
			EngineHost.s_Invokes.Add(new EngineHost.InvokeEntry(this, methodName, Time.time + time, EngineHost.s_Frame));
		}

		public void CancelInvoke(string methodName)
		{
			EngineHost.s_Invokes.RemoveAll(e => e.Owner == this && e.MethodName == methodName);
		}

		/// <summary>Runs the routine at once up to its first yield, then once per frame or as its yield asks.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartRoutine(routine, null);
		}

		/// <summary>Starts the coroutine method of that name (any visibility) with the value as its argument.</summary>
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Lifecycle.FindMethod(GetType(), methodName, value, true);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
			IEnumerator routine = (IEnumerator)Lifecycle.Call(this, method, args);
			return routine == null ? null : StartRoutine(routine, methodName);
		}

		internal Coroutine StartRoutine(IEnumerator routine, string methodName)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			Coroutine coroutine = new Coroutine(this, routine, methodName);
			if (m_GameObject == null || !m_GameObject.IsRunning || m_Destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				coroutine.m_Done = true;
				return coroutine;
			}
			// Registered after its first step, so a StopAllCoroutines in that step does not stop it.
			coroutine.Step();
			if (!coroutine.m_Done)
				EngineHost.s_Coroutines.Add(coroutine);
			return coroutine;
		}

		/// <summary>Stops the coroutines started on this behaviour by that method name.</summary>
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in EngineHost.s_Coroutines)
			{
				if (c.m_Owner == this && c.m_MethodName == methodName)
					c.m_Done = true;
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineHost.s_Coroutines)
			{
				if (c.m_Owner == this)
					c.m_Done = true;
			}
		}
	}
}
