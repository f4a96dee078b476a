// Stand-in for UnityEngine: Coroutine, a running IEnumerator that EngineLoop resumes when what it waits on is done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Coroutine is only a handle that the engine runs; here it owns the IEnumerator and
	/// steps it through Advance, so the wait rules below decide every routine's timing in this
	/// player.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { None, NextFrame, Seconds, Custom, Async, Fixed, EndOfFrame, Child }

		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Done;
		internal Wait m_Wait;
		internal object m_WaitObject;
		internal int m_WaitFrame;
		internal double m_ResumeTime;
		List<Coroutine> m_Waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner;
			m_Routine = routine;
			m_MethodName = methodName;
		}

		internal void Stop() { m_Done = true; }

		internal bool IsReady(Wait phase)
		{
			if (m_Done) return false;
			switch (m_Wait)
			{
				case Wait.NextFrame: return phase == Wait.NextFrame && Time.s_FrameCount > m_WaitFrame;
				case Wait.Seconds: return phase == Wait.NextFrame && Time.s_FrameCount > m_WaitFrame && EngineLoop.s_Time + 1E-05 >= m_ResumeTime;
				case Wait.Async: return phase == Wait.NextFrame && Time.s_FrameCount > m_WaitFrame && ((AsyncOperation)m_WaitObject).isDone;
				case Wait.Custom:
					if (phase != Wait.NextFrame || Time.s_FrameCount <= m_WaitFrame) return false;
					try
					{
						return !((CustomYieldInstruction)m_WaitObject).keepWaiting;
					}
					catch (Exception e)
					{
						Debug.LogException(e);
						Finish();
						return false;
					}
				case Wait.Fixed: return phase == Wait.Fixed && Time.s_FrameCount > m_WaitFrame;
				case Wait.EndOfFrame: return phase == Wait.EndOfFrame;
				default: return false;
			}
		}

		internal void Advance()
		{
			while (!m_Done)
			{
				m_Wait = Wait.None;
				m_WaitObject = null;
				bool more;
				try
				{
					more = m_Routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish();
					return;
				}
				if (!more)
				{
					Finish();
					return;
				}
				if (m_Done) return;
				object y = m_Routine.Current;
				m_WaitFrame = Time.s_FrameCount;
				m_WaitObject = y;
				if (y is CustomYieldInstruction)
				{
					m_Wait = Wait.Custom;
				}
				else if (y is IEnumerator)
				{
					Coroutine child = m_Owner.StartCoroutine((IEnumerator)y);
					if (child == null || child.m_Done) continue;
					child.AddWaiter(this);
				}
				else if (y is Coroutine)
				{
					Coroutine child = (Coroutine)y;
					if (child.m_Done) continue;
					child.AddWaiter(this);
				}
				else if (y is WaitForSeconds)
				{
					m_Wait = Wait.Seconds;
					m_ResumeTime = EngineLoop.s_Time + ((WaitForSeconds)y).m_Seconds;
				}
				else if (y is AsyncOperation)
				{
					m_Wait = Wait.Async;
				}
				else if (y is WaitForFixedUpdate)
				{
					m_Wait = Wait.Fixed;
				}
				else if (y is WaitForEndOfFrame)
				{
					m_Wait = Wait.EndOfFrame;
				}
				else
				{
					m_Wait = Wait.NextFrame;
				}
				return;
			}
		}

		void AddWaiter(Coroutine waiter)
		{
			waiter.m_Wait = Wait.Child;
			if (m_Waiters == null) m_Waiters = new List<Coroutine>();
			m_Waiters.Add(waiter);
		}

		void Finish()
		{
			m_Done = true;
			if (m_Waiters == null) return;
			List<Coroutine> waiters = m_Waiters;
			m_Waiters = null;
			foreach (Coroutine w in waiters)
			{
				if (!w.m_Done && w.m_Wait == Wait.Child) w.Advance();
			}
		}
	}
}
