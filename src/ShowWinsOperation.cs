using System.Collections;
using System.Linq;
using Engine;
using UnityEngine;

public class ShowWinsOperation : MachineViewOperation
{
	public ShowWinsOperation(SimpleMachineView view, float manualTime = 0f, double specificAmount = 0.0, bool replaceWin = true, bool waitForRollup = false, bool isBigWin = false)
		: base(view)
	{
		Skippable = true;
		ManualTime = manualTime;
		SpecificAmount = specificAmount;
		ReplaceWin = replaceWin;
		WaitForRollup = waitForRollup;
		IsBigWin = isBigWin;
	}

	public float ManualTime { get; private set; }
	public double SpecificAmount { get; private set; }
	// True: the win meter shows this amount; false: the amount is added to what it shows (a feature's wins add up).
	public bool ReplaceWin { get; private set; }
	public bool WaitForRollup { get; private set; }
	public bool IsBigWin { get; private set; }

	protected override IEnumerator Process()
	{
		double amount = SpecificAmount > 0.0 ? SpecificAmount : View.LastSpinResult.Spin.GetCreditsAwarded();
		BaseMachineSpecificUI ui = View.Root.UI.CurrentSlotMachineUI;
		// A random wild multiplier's spin shows its whole win, the multiplier in: it adds to no other.
		bool add = !ReplaceWin && !View.LastSpinResult.Spin.Result.DisplayMechanics.OfType<RandomWildMultiplierDisplayMechanic>().Any(d => d.IsActiveInSpin);
		ui.UpdateWin(amount, add, UserManager.Instance.User.TurboSpin && ManualTime <= 0f, ManualTime);
		if (amount > 0.0 && !IsBigWin && View.Root.Sound != null)
		{
			View.Root.Sound.Play(Sound.CreditsRollup);
		}
		if (WaitForRollup && ManualTime > 0f)
		{
			yield return new WaitForSeconds(ManualTime);
		}
	}

	protected override void OnSkipped()
	{
		View.Root.UI.CurrentSlotMachineUI.CompleteUpdateWin();
	}
}
