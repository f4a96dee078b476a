using System;
using System.Collections;

// The user from the first persistence (or a new one), through UserManager.Initialize run as a coroutine.
public class LoadUser : IInitStep
{
	private readonly UnityRunner m_runner;

	public LoadUser(UnityRunner runner)
	{
		m_runner = runner;
	}

	public string Name
	{
		get { return "LoadUser"; }
	}

	public void Execute(Action onComplete, Action<Exception> onFailed)
	{
		m_runner.StartCoroutine(Load(UserManager.Instance.Initialize(), onComplete, onFailed));
	}

	private IEnumerator Load(IEnumerator initialize, Action onComplete, Action<Exception> onFailed)
	{
		while (true)
		{
			try
			{
				if (!initialize.MoveNext())
				{
					break;
				}
			}
			catch (Exception e)
			{
				UserManager.Instance.LoadFailed = true;
				onFailed(e);
				yield break;
			}
			yield return initialize.Current;
		}
		onComplete();
	}
}
