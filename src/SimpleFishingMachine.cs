using System.Collections.Generic;
using Engine;

// The fishing bonus: each turn catches one fish (a memory wheel slice not caught yet this round).
public class SimpleFishingMachine : SimpleMachineFeature
{
	public List<int> AllChosenFish { get; private set; } = new List<int>();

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
		}
		AllChosenFish.AddRange(spin.Spin.Result.FinalPositions);
		// The catch is shown for a moment before the next cast.
		OperationQueue.Push(new WaitOperation(1f, true));
		if (UserManager.Instance.User.GetResource(Machine.GetBetResourceName()).Count <= 0)
		{
			// The round's last catch: back to the reels.
			OperationQueue.Push(new ShowTransitionOperation(Root.FindTransition("Exit" + Machine.GetBetResourceName(), false), this, true));
		}
		base.DoSpin(spin);
	}
}
