using System;

// The device plug-ins: the ad SDKs are readied (preloaded) so the first hooks have something to show.
public class InitPlugins : IInitStep
{
	public string Name
	{
		get { return "InitPlugins"; }
	}

	public void Execute(Action onComplete, Action<Exception> onFailed)
	{
		AdManager.Instance.PreloadAds();
		onComplete();
	}
}
