using System;

// The post-purchase seed config: from the web, or after the timeout the saved or shipped copy.
public class LoadRemoteSeedConfig : IInitStep
{
	private readonly float m_timeout;

	public LoadRemoteSeedConfig(float timeout)
	{
		m_timeout = timeout;
	}

	public string Name
	{
		get { return "LoadRemoteSeedConfig"; }
	}

	public void Execute(Action onComplete, Action<Exception> onFailed)
	{
		new RemoteSeedConfig.Request(config =>
		{
			UserManager.Instance.SeedConfig = config;
			onComplete();
		}).Start(m_timeout);
	}
}
