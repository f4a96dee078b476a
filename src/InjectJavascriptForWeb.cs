using System;

// The page scripts of the web build; a desktop player has no page to inject them into, so the step is done at once.
public class InjectJavascriptForWeb : IInitStep
{
	public string Name
	{
		get { return "InjectJavascriptForWeb"; }
	}

	public void Execute(Action onComplete, Action<Exception> onFailed)
	{
		onComplete();
	}
}
