using System.Collections.Generic;
using Engine;

// The fishing bonus: each turn catches one fish (a memory wheel slice not caught yet this round).
public class SimpleFishingMachine : SimpleMachineFeature
{
	public List<int> AllChosenFish { get; private set; } = new List<int>();

	public override void DoSpin(FeatureActionResult spin)
	{
		SimpleMemoryWheelBonusMachine wheel = Machine as SimpleMemoryWheelBonusMachine;
		if (wheel != null && wheel.LastResult != null && wheel.LastResult.PreviouslyEliminated.Count == 0)
		{
			AllChosenFish.Clear();
		}
		AllChosenFish.AddRange(spin.Spin.Result.FinalPositions);
		base.DoSpin(spin);
	}
}
