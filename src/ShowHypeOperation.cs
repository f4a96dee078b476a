/*
 * Builds a hype effect for the last spin's result when constructed, and Process then runs that
 * effect's coroutine.
 */
using System.Collections;

public class ShowHypeOperation : MachineViewOperation
{
	public bool Show { get; private set; }

	private SimpleHypeEffect Hype { get; set; }

	public ShowHypeOperation(SimpleMachineView view)
		: base(view)
	{
		HypeManager hypeManager = new HypeManager();
		Hype = hypeManager.CreateHypeForSpinResults(base.View.LastSpinResult.Spin.Result, base.View);
		if (Hype != null)
		{
			Show = true;
		}
	}

	protected override IEnumerator Process()
	{
		if (!Show)
		{
			Complete();
			yield break;
		}
		IEnumerator processEnumerator = Hype.Process();
		// Steps the effect by hand and forwards each yielded value, so its waits still apply.
		// Stepping stops as soon as this operation is done.
		while (!base.IsDone && processEnumerator.MoveNext())
		{
			yield return processEnumerator.Current;
		}
	}
}
