/*
 * Refreshes the racing progress view after a spin. It does so only when the view component is
 * active, the machine has a racing feature, and the last spin carried a racing display mechanic.
 */
using System.Collections;
using System.Linq;
using Engine;

public class ShowRacingOperation : MachineViewOperation
{
	public ShowRacingOperation(SimpleMachineView view)
		: base(view)
	{
	}

	protected override IEnumerator Process()
	{
		RacingFeatureView racing = View.GetComponent<RacingFeatureView>();
		if (racing != null && racing.isActiveAndEnabled && View.Machine.GetFeature<RacingFeature>() != null && View.LastSpinResult.Spin.Result.DisplayMechanics.Any(m => m is RacingDisplayMechanic))
		{
			racing.UpdateProgressView();
		}
		yield break;
	}
}
