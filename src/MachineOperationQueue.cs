/*
 * Runs machine operations as a sequence of steps, and the operations within a step start together.
 * Run, started by Execute, takes the steps in order. It moves on once every operation of the
 * current step is done or runs in the background; operations still going are kept until
 * ClearBackgroundQueue stops them. Execute(true) or Skip turns on skip mode, in which skippable
 * operations are skipped as they start. Skip mode lasts until a step holding a SkipBlock operation
 * begins or the run ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MachineOperationQueue
{
	private readonly List<List<MachineOperation>> m_steps = new List<List<MachineOperation>>();
	private readonly List<MachineOperation> m_running = new List<MachineOperation>();
	private readonly List<MachineOperation> m_background = new List<MachineOperation>();
	private bool m_executing;
	private bool m_skipping;

	public Action OnQueueEmpty;

	public bool IsIdle
	{
		get { return !m_executing && m_steps.Count == 0; }
	}

	public void Push(MachineOperation operation)
	{
		m_steps.Add(new List<MachineOperation> { operation });
	}

	public void Append(MachineOperation operation)
	{
		// When no step is pending but a run is going, the operation joins the running step and
		// starts at once.
		if (m_steps.Count > 0)
		{
			m_steps[m_steps.Count - 1].Add(operation);
		}
		else if (m_executing)
		{
			m_running.Add(operation);
			Start(operation);
		}
		else
		{
			Push(operation);
		}
	}

	public void Execute(bool skip = false)
	{
		m_skipping |= skip;
		if (m_executing || m_steps.Count == 0)
		{
			return;
		}
		m_executing = true;
		UnityRunner.Instance.StartCoroutine(Run());
	}

	public void Skip()
	{
		bool blocked = false;
		foreach (MachineOperation operation in m_running.ToArray())
		{
			blocked |= operation.SkipBlock;
			operation.Skip();
		}
		// Skip mode carries over to later steps only if no running operation blocks skipping and
		// work remains.
		m_skipping = !blocked && (m_executing || m_steps.Count > 0);
	}

	public void ClearBackgroundQueue()
	{
		MachineOperation[] background = m_background.ToArray();
		m_background.Clear();
		// Cleared, a background operation ends, skippable or not (a payline cycle left running would go on showing an old spin).
		foreach (MachineOperation operation in background)
		{
			operation.Stop();
		}
	}

	private void Start(MachineOperation operation)
	{
		if (m_skipping && operation.Skippable && operation.Skip())
		{
			return;
		}
		UnityRunner.Instance.StartCoroutine(operation.Execute());
	}

	private IEnumerator Run()
	{
		while (m_steps.Count > 0)
		{
			List<MachineOperation> step = m_steps[0];
			m_steps.RemoveAt(0);
			if (step.Exists(o => o.SkipBlock))
			{
				m_skipping = false;
			}
			m_running.AddRange(step);
			foreach (MachineOperation operation in step)
			{
				Start(operation);
			}
			while (m_running.Exists(o => !o.IsDone && !o.RunInBackground))
			{
				yield return null;
			}
			m_background.AddRange(m_running.FindAll(o => !o.IsDone));
			m_running.Clear();
		}
		m_executing = false;
		m_skipping = false;
		if (OnQueueEmpty != null)
		{
			OnQueueEmpty();
		}
	}
}
