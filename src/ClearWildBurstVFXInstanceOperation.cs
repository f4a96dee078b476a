/*
 * Asks the view's WildBurstFeatureView, if it has one, to clear its effects; otherwise it does
 * nothing.
 */
using System.Collections;

public class ClearWildBurstVFXInstanceOperation : MachineViewOperation
{
	public ClearWildBurstVFXInstanceOperation(SimpleMachineView view)
		: base(view)
	{
	}

	protected override IEnumerator Process()
	{
		WildBurstFeatureView feature = View.GetComponent<WildBurstFeatureView>();
		if (feature != null)
		{
			feature.ClearVFX();
		}
		yield break;
	}
}
