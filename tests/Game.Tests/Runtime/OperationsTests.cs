/*
 * Two operation helpers are checked here. WeightedTableOperationLimiter draws an operation limit
 * from a weighted table. WaitForSelectionOperation ends inside a MachineOperationQueue once the
 * given number of different items has been clicked, and the next operation then runs.
 */
using System.Collections.Generic;
using Collapsing;
using UnityEngine;
using Xunit;

namespace Game.Tests.Runtime
{
	[Collection("Engine")]
	public class OperationsTests
	{
		[Fact]
		public void WeightedTableLimiterDrawsEachRowInProportionToItsWeight()
		{
			WeightedTableOperationLimiterConfig config = new WeightedTableOperationLimiterConfig();
			// A row of weight 0 is never drawn.
			config.Table.Add(new WeightedTableOperationLimiterConfig.Row { Operations = 2, Weight = 0 });
			config.Table.Add(new WeightedTableOperationLimiterConfig.Row { Operations = 5, Weight = 3 });
			config.Table.Add(new WeightedTableOperationLimiterConfig.Row { Operations = 7, Weight = 1 });
			WeightedTableOperationLimiter limiter = new WeightedTableOperationLimiter(config);
			System.Random random = new System.Random(7);
			Dictionary<int, int> counts = new Dictionary<int, int> { { 2, 0 }, { 5, 0 }, { 7, 0 } };
			for (int i = 0; i < 4000; i++)
			{
				counts[limiter.GetOperationLimit(random)]++;
			}
			Assert.Equal(0, counts[2]);
			// Weight 3 out of a total of 4 gives 0.75. The band 0.72–0.78 allows for the fixed
			// seed's spread over 4000 draws.
			Assert.InRange(counts[5] / 4000.0, 0.72, 0.78);
			// Every draw is either 5 or 7, which confirms the zero-weight row never came up.
			Assert.Equal(4000, counts[5] + counts[7]);
		}

		[Fact]
		public void WaitForSelectionEndsAfterThatManyDifferentItemsArePicked()
		{
			EngineLoop.Reset();
			List<tk2dUIItem> items = new List<tk2dUIItem>();
			for (int i = 0; i < 3; i++)
			{
				items.Add(new GameObject("Pick" + i).AddComponent<tk2dUIItem>());
			}
			List<string> log = new List<string>();
			// The operation needs 2 different items before it ends.
			WaitForSelectionOperation select = new WaitForSelectionOperation(items, 2);
			select.OnItemSelected += item => log.Add(item.name);
			MachineOperationQueue queue = new MachineOperationQueue();
			queue.Push(select);
			queue.Push(new LambdaOperation(() => log.Add("next")));
			queue.Execute();
			EngineLoop.RunFor(1f);
			items[1].SimulateClick();
			// A repeated click on the same item is not counted or reported again.
			items[1].SimulateClick();
			EngineLoop.RunFor(1f);
			Assert.Equal(new[] { "Pick1" }, log);
			items[2].SimulateClick();
			EngineLoop.RunFor(0.2f);
			items[0].SimulateClick();
			// The second different pick ends the selection and "next" runs. The later click on
			// Pick0 is not reported.
			Assert.Equal(new[] { "Pick1", "Pick2", "next" }, log);
		}
	}
}
