using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The loading steps as a graph: Run starts every step whose dependencies are done, and each step that completes
// starts the steps waiting on it. A step that fails is logged and the steps that depend on it never start, so the
// pipeline never reports all its steps done.
public class InitPipeline
{
	public class Item
	{
		public Item(IInitStep step)
		{
			Step = step;
			Dependencies = new List<IInitStep>();
		}

		public IInitStep Step { get; private set; }
		public List<IInitStep> Dependencies { get; private set; }

		public Item DependsOn(params IInitStep[] steps)
		{
			Dependencies.AddRange(steps);
			return this;
		}
	}

	private readonly List<Item> m_items = new List<Item>();
	private readonly HashSet<IInitStep> m_started = new HashSet<IInitStep>();
	private readonly HashSet<IInitStep> m_completed = new HashSet<IInitStep>();

	public event EventHandler<PipelineStatusArgs> OnStepCompleted;

	public static InitPipeline Create(Action<InitPipeline> build)
	{
		InitPipeline pipeline = new InitPipeline();
		build(pipeline);
		return pipeline;
	}

	public Item AddItem(IInitStep step)
	{
		Item item = new Item(step);
		m_items.Add(item);
		return item;
	}

	public void Run()
	{
		foreach (Item item in m_items.ToList())
		{
			if (m_started.Contains(item.Step) || !item.Dependencies.All(m_completed.Contains))
			{
				continue;
			}
			IInitStep step = item.Step;
			m_started.Add(step);
			try
			{
				step.Execute(() => Complete(step), e => Fail(step, e));
			}
			catch (Exception e)
			{
				Fail(step, e);
			}
		}
	}

	private void Complete(IInitStep step)
	{
		if (!m_completed.Add(step))
		{
			return;
		}
		if (OnStepCompleted != null)
		{
			OnStepCompleted(this, new PipelineStatusArgs(step.Name, m_completed.Count, m_items.Count));
		}
		Run();
	}

	private void Fail(IInitStep step, Exception e)
	{
		Debug.LogError("Init step " + step.Name + " failed: " + e);
	}
}
