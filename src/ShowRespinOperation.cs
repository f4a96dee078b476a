using System.Collections;
using Engine;

public class ShowRespinOperation : MachineViewOperation
{
	public ShowRespinOperation(SimpleMachineView view)
		: base(view)
	{
	}

	// While reels are locked, the spin button counts the respins left, as it counts free spins.
	protected override IEnumerator Process()
	{
		int respins = 0;
		foreach (LockedReelBuff buff in UserManager.Instance.User.BuffManager.GetLockedReels(Config.Name, Config.MachineType))
		{
			respins = System.Math.Max(respins, buff.TurnsRemaining);
		}
		if (respins > 0)
		{
			View.Root.UI.CurrentSlotMachineUI.SetSpinButtonState("freespin", respins.ToString());
		}
		yield break;
	}
}
