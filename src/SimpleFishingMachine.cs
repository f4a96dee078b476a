using System.Collections.Generic;
using Engine;

// The fishing bonus: each turn catches one fish (a memory wheel slice not caught yet this round).
public class SimpleFishingMachine : SimpleMachineFeature
{
	// The fish caught by the turn (its number and value) and the round's win so far.
	public tk2dTextMesh CatchText;
	public tk2dTextMesh WinText;

	public List<int> AllChosenFish { get; private set; } = new List<int>();

	private double m_roundWin;

	protected override void OnQueueEmpty()
	{
		if (OnIdle != null)
		{
			OnIdle();
		}
	}

	public override void DoSpin(FeatureActionResult spin)
	{
		SimpleMemoryWheelBonusMachine wheel = Machine as SimpleMemoryWheelBonusMachine;
		if (wheel != null && wheel.LastResult != null && wheel.LastResult.PreviouslyEliminated.Count == 0)
		{
			AllChosenFish.Clear();
			m_roundWin = 0;
		}
		AllChosenFish.AddRange(spin.Spin.Result.FinalPositions);
		m_roundWin += spin.Spin.GetCreditsAwarded();
		double roundWin = m_roundWin;
		// The catch is shown for a moment before the next cast.
		CatchText.text = "Fish " + (spin.Spin.Result.FinalPositions[0] + 1) + ": " + Util.CreditFormat(spin.Spin.GetCreditsAwarded(), false, false, Util.DecimalFormat.NoDecimals);
		WinText.text = Util.CreditFormat(roundWin, false, false, Util.DecimalFormat.NoDecimals);
		OperationQueue.Push(new WaitOperation(1f, true));
		if (UserManager.Instance.User.GetResource(Machine.GetBetResourceName()).Count <= 0)
		{
			// The round's last catch: the credits and the win show what it paid, and back to the reels.
			OperationQueue.Push(new LambdaOperation(() =>
			{
				Root.UI.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, false, true);
				Root.UI.CurrentSlotMachineUI.UpdateWin(roundWin, false, false);
			}));
			OperationQueue.Push(new ShowTransitionOperation(Root.FindTransition("Exit" + Machine.GetBetResourceName(), false), this, true));
		}
		base.DoSpin(spin);
	}
}
