/*
 * Runs ThreadFunction on a background thread, then OnFinished on the main thread. Start registers
 * the job in a shared list and launches the thread. A hidden, persistent JobRunner polls every
 * registered job each frame. A job's Update returns true once its thread has finished, and the job
 * is then dropped from the list. Subclasses override ThreadFunction for the work and OnFinished
 * for the results.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class ThreadedJob
{
	private static readonly List<ThreadedJob> running = new List<ThreadedJob>();
	/// <summary>
	/// Created on the first Start and reused by every later job.
	/// </summary>
	private static JobRunner runner;
	private readonly object handle = new object();
	private bool isDone;
	private bool threadFinished;

	public bool IsDone
	{
		get { lock (handle) { return isDone; } }
		set { lock (handle) { isDone = value; } }
	}

	public virtual void Start()
	{
		lock (handle)
		{
			// Reset so that a restarted job is not reported as finished from its previous run.
			threadFinished = false;
		}
		if (runner == null)
		{
			GameObject go = new GameObject("ThreadedJobs");
			go.hideFlags = HideFlags.HideAndDontSave;
			Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<JobRunner>();
		}
		lock (running)
		{
			running.Add(this);
		}
		new Thread(Run) { IsBackground = true }.Start();
	}

	public virtual bool Update()
	{
		lock (handle)
		{
			if (!threadFinished)
			{
				return false;
			}
			// Cleared before OnFinished, so OnFinished runs once per run.
			threadFinished = false;
		}
		// Runs outside the lock, on the thread that calls Update, which is the JobRunner's main
		// thread.
		OnFinished();
		return true;
	}

	protected virtual void ThreadFunction()
	{
	}

	protected virtual void OnFinished()
	{
	}

	private void Run()
	{
		ThreadFunction();
		lock (handle)
		{
			threadFinished = true;
		}
	}

	private class JobRunner : MonoBehaviour
	{
		void Update()
		{
			ThreadedJob[] jobs;
			lock (running)
			{
				// The list is copied so jobs can be added or removed during the loop, and so
				// OnFinished runs without holding the list lock.
				jobs = running.ToArray();
			}
			foreach (ThreadedJob job in jobs)
			{
				if (job.Update())
				{
					lock (running)
					{
						running.Remove(job);
					}
				}
			}
		}
	}
}
