using System.Collections;

public class MachineOperation
{
	public MachineOperation()
	{
		AutoComplete = true;
	}

	public bool Skippable { get; set; }
	public bool SkipBlock { get; set; }
	public bool AutoComplete { get; set; }
	public bool RunInBackground { get; set; }
	public bool IsDone { get; private set; }

	public IEnumerator Execute()
	{
		IEnumerator process = Process();
		while (!IsDone && process.MoveNext())
		{
			yield return process.Current;
		}
		if (AutoComplete)
		{
			Complete();
		}
		while (!IsDone)
		{
			yield return null;
		}
	}

	protected virtual IEnumerator Process()
	{
		yield break;
	}

	public virtual bool Skip()
	{
		if (!Skippable || IsDone)
		{
			return false;
		}
		OnSkipped();
		Complete();
		return true;
	}

	protected virtual void OnSkipped()
	{
	}

	protected virtual void OnSkippedOrCompleted()
	{
	}

	public void Complete()
	{
		if (IsDone)
		{
			return;
		}
		IsDone = true;
		OnSkippedOrCompleted();
	}
}
