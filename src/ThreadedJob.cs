public class ThreadedJob
{
	protected virtual void ThreadFunction()
	{
	}

	protected virtual void OnFinished()
	{
	}
}
