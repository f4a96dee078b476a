using System;
using System.Collections;
using UnityEngine;

// The remote config from the web; when it hasn't come within the timeout (or can't be read), the copy saved from an
// earlier download or the one shipped with the game.
public class LoadRemoteConfig : IInitStep
{
	private readonly RemoteConfig m_config;
	private readonly UnityRunner m_runner;
	private readonly float m_timeout;

	public LoadRemoteConfig(RemoteConfig config, UnityRunner runner, float timeout)
	{
		m_config = config;
		m_runner = runner;
		m_timeout = timeout;
	}

	public string Name
	{
		get { return "LoadRemoteConfig"; }
	}

	public void Execute(Action onComplete, Action<Exception> onFailed)
	{
		m_runner.StartCoroutine(Load(onComplete));
	}

	private IEnumerator Load(Action onComplete)
	{
		bool done = false;
		m_runner.StartCoroutine(Watch(m_config.LoadFromWeb(), () => done = true));
		float deadline = Time.time + m_timeout;
		while (!done && Time.time < deadline)
		{
			yield return null;
		}
		if (!m_config.Loaded)
		{
			m_config.CancelWebLoad = true;
			m_config.LoadFromDisk();
		}
		onComplete();
	}

	private IEnumerator Watch(IEnumerator routine, Action onDone)
	{
		yield return m_runner.StartCoroutine(routine);
		onDone();
	}
}
