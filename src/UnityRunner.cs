/*
 * Runs actions on Unity's main thread. Any thread may queue an action, and the runner's Update
 * empties the queue each frame, logging an action's exception instead of passing it on. Instance
 * creates the persistent runner object on first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityRunner : MonoBehaviour
{
	private static UnityRunner s_instance;
	private static readonly Queue<Action> s_actions = new Queue<Action>();

	public static UnityRunner Instance
	{
		get
		{
			// Queued actions run only once an instance exists, and creating it makes a GameObject.
			if (s_instance == null)
			{
				GameObject go = new GameObject("UnityRunner");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<UnityRunner>();
			}
			return s_instance;
		}
	}

	public static void QueueActionStatic(Action action)
	{
		lock (s_actions)
		{
			s_actions.Enqueue(action);
		}
	}

	public void QueueAction(Action action)
	{
		QueueActionStatic(action);
	}

	private void Update()
	{
		while (true)
		{
			Action action;
			lock (s_actions)
			{
				if (s_actions.Count == 0)
				{
					return;
				}
				// Dequeued under the lock but run outside it, so an action may queue more actions,
				// which run in the same frame.
				action = s_actions.Dequeue();
			}
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
