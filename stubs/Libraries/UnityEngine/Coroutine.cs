// Stands in for the Unity engine (UnityEngine), headless: coroutines and what they can yield. A coroutine
// resumes in the coroutine phase of EngineHost.Step: the next frame after yield null (or any other plain value),
// once WaitForSeconds has passed in scaled time, once a nested Coroutine/IEnumerator has finished (or was
// stopped), once a WWW or AsyncOperation is done; after WaitForEndOfFrame it resumes at the end of the frame. It
// stops for good when its behaviour is destroyed or its object deactivated.
using System;
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal readonly MonoBehaviour m_Owner;
		readonly IEnumerator m_Routine;
		internal readonly string m_MethodName;
		internal bool m_Done;
		object m_Wait;
		int m_ResumeFrame;
		float m_ResumeTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner;
			m_Routine = routine;
			m_MethodName = methodName;
		}

		internal bool WaitsForEndOfFrame { get { return m_Wait is WaitForEndOfFrame; } }

		/// <summary>Whether the coroutine may go on now (for the end-of-frame phase when endOfFrame is true).</summary>
		internal bool IsReady(bool endOfFrame)
		{
			if (m_Done || WaitsForEndOfFrame != endOfFrame)
				return false;
			if (EngineHost.s_Frame < m_ResumeFrame)
				return false;
			if (m_Wait is WaitForSeconds)
				return Time.time >= m_ResumeTime;
			if (m_Wait is Coroutine)
				return ((Coroutine)m_Wait).m_Done;
			if (m_Wait is WWW)
				return ((WWW)m_Wait).isDone;
			if (m_Wait is AsyncOperation)
				return ((AsyncOperation)m_Wait).isDone;
			return true;
		}

		/// <summary>Runs the routine up to its next yield.</summary>
		internal void Step()
		{
			bool more;
			try
			{
				more = m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				EngineHost.LogException(e);
				more = false;
			}
			if (m_Done)
				return;
			if (!more)
			{
				m_Done = true;
				return;
			}
			object current = m_Routine.Current;
			if (current is IEnumerator)
				current = m_Owner.StartRoutine((IEnumerator)current, null);
			m_Wait = current;
			m_ResumeFrame = EngineHost.s_Frame + 1;
			if (current is WaitForSeconds)
				m_ResumeTime = Time.time + ((WaitForSeconds)current).m_Seconds;
			else if (current is WaitForEndOfFrame && EngineHost.s_InFrame && !EngineHost.s_EndOfFramePhase)
				m_ResumeFrame = EngineHost.s_Frame;
			else if (current is Coroutine || current is WWW || current is AsyncOperation)
				m_ResumeFrame = 0;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}

	/// <summary>The progress of an asynchronous scene load.</summary>
	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}
}
