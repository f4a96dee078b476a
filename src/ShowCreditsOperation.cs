/*
 * Updates the shown credit total after a spin unless the spin won any active feature. Turbo spin
 * makes the update instant. A positive manual time uses the timed update, with the specific amount
 * if it is positive and the user's credits otherwise.
 */
using System.Collections;

public class ShowCreditsOperation : MachineViewOperation
{
	/// <summary>
	/// Public, so a caller can change the turbo default after construction.
	/// </summary>
	public bool Instant { get; set; }

	private float ManualTime { get; set; }

	private double SpecificAmount { get; set; }

	public ShowCreditsOperation(SimpleMachineView view, float manualTime = 0f, double specificAmount = 0.0)
		: base(view)
	{
		if (UserManager.Instance.User.TurboSpin)
		{
			Instant = true;
		}
		base.Skippable = true;
		ManualTime = manualTime;
		SpecificAmount = specificAmount;
	}

	protected override IEnumerator Process()
	{
		if (base.View.LastSpinResult.Spin.Result.ActiveFeaturesWon.Count > 0)
		{
			yield break;
		}
		if (ManualTime > 0f)
		{
			// For example, a manual time of 2 and an amount of 0 count up to the user's current
			// credits over the given time.
			base.View.Root.UI.CurrentSlotMachineUI.UpdateCreditsManual((!(SpecificAmount > 0.0)) ? UserManager.Instance.User.Credits : SpecificAmount, ManualTime, false);
		}
		else
		{
			base.View.Root.UI.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, Instant, false);
		}
	}
}
