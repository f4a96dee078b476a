using System;

// A step made of a plain action: done once the action returns.
public class InitLambda : IInitStep
{
	private readonly Action m_action;

	private InitLambda(string name, Action action)
	{
		Name = name;
		m_action = action;
	}

	public string Name { get; private set; }

	public static IInitStep Action(string name, Action action)
	{
		return new InitLambda(name, action);
	}

	public void Execute(Action onComplete, Action<Exception> onFailed)
	{
		m_action();
		onComplete();
	}
}
