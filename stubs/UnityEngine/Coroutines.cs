// Stand-in for Unity 4's coroutine types: YieldInstruction, WaitForSeconds, WaitForEndOfFrame, AsyncOperation, Coroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	// Counts scaled time (Time.time).
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_fSeconds;

		public WaitForSeconds(float seconds)
		{
			m_fSeconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// A level load that Application queued; isDone once FrameLoop has loaded it.
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_cOwner;
		internal string m_strMethodName;
		internal bool m_bDone;
		Stack<IEnumerator> m_stkRoutines = new Stack<IEnumerator>();
		object m_cWaitFor;
		float m_fResumeTime;
		int m_nLastFrame = -1;

		internal Coroutine(MonoBehaviour cOwner, IEnumerator routine, string strMethodName)
		{
			m_cOwner = cOwner;
			m_strMethodName = strMethodName;
			m_stkRoutines.Push(routine);
		}

		// Whether it resumes in this phase: end-of-frame waits resume at the end of the frame, the others after Update,
		// at most once a frame.
		internal bool IsReady(bool bEndOfFrame)
		{
			if (m_bDone)
			{
				return false;
			}
			if (m_cWaitFor is WaitForEndOfFrame)
			{
				return bEndOfFrame;
			}
			if (bEndOfFrame || m_nLastFrame == Time.frameCount)
			{
				return false;
			}
			if (m_cWaitFor is WaitForSeconds)
			{
				return Time.time >= m_fResumeTime;
			}
			if (m_cWaitFor is AsyncOperation)
			{
				return ((AsyncOperation)m_cWaitFor).isDone;
			}
			if (m_cWaitFor is Coroutine)
			{
				return ((Coroutine)m_cWaitFor).m_bDone;
			}
			return true;
		}

		// Runs to the next yield; a yielded IEnumerator runs nested.
		internal void Resume()
		{
			m_nLastFrame = Time.frameCount;
			m_cWaitFor = null;
			while (!m_bDone)
			{
				IEnumerator routine = m_stkRoutines.Peek();
				bool bMore;
				try
				{
					bMore = routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					m_bDone = true;
					return;
				}
				if (!bMore)
				{
					m_stkRoutines.Pop();
					m_bDone = m_stkRoutines.Count == 0;
					continue;
				}
				if (routine.Current is IEnumerator)
				{
					m_stkRoutines.Push((IEnumerator)routine.Current);
					continue;
				}
				m_cWaitFor = routine.Current;
				if (m_cWaitFor is WaitForSeconds)
				{
					m_fResumeTime = Time.time + ((WaitForSeconds)m_cWaitFor).m_fSeconds;
				}
				return;
			}
		}
	}
}
