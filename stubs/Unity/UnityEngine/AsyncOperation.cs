// Stand-in for UnityEngine: AsyncOperation, a background task that a coroutine can wait on.
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		bool m_IsDone;
		float m_Progress;

		public virtual bool isDone { get { return m_IsDone; } }
		public virtual float progress { get { return m_IsDone ? 1f : m_Progress; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }

		public event Action<AsyncOperation> completed;

		internal void SetProgress(float value) { m_Progress = value; }

		internal void SetDone()
		{
			if (m_IsDone) return;
			m_IsDone = true;
			m_Progress = 1f;
			if (completed != null) completed(this);
		}
	}
}
