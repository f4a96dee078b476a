using System;

// One step of the loading pipeline: it calls onComplete once done, or onFailed if it can't be done.
public interface IInitStep
{
	string Name { get; }
	void Execute(Action onComplete, Action<Exception> onFailed);
}
