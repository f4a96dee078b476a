using System;

// The iOS store's transaction observer; a desktop player buys through its own payment platform, so the step is done at once.
public class InitStoreKitManager : IInitStep
{
	public string Name
	{
		get { return "InitStoreKitManager"; }
	}

	public void Execute(Action onComplete, Action<Exception> onFailed)
	{
		onComplete();
	}
}
