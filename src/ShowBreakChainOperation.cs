/*
 * Plays the chain-breaking effect for the chain cells a spin's chains display mechanic lists, then
 * completes. It reads each cell's value from the breaking-chains feature's grid, asks the view's
 * chains component to break it, and waits until every break callback has fired. Any missing
 * mechanic, feature state or view component ends Process early without calling Complete.
 */
using System.Collections;
using System.Linq;
using Engine;
using UnityEngine;

public class ShowBreakChainOperation : MachineViewOperation
{
	public ShowBreakChainOperation(SimpleMachineView view)
		: base(view)
	{
		base.Skippable = false;
	}

	protected override IEnumerator Process()
	{
		ChainsDisplayMechanic chainMechanic = base.View.LastSpinResult.Spin.Result.DisplayMechanics.FirstOrDefault((DisplayMechanic m) => m is ChainsDisplayMechanic) as ChainsDisplayMechanic;
		if (chainMechanic == null || chainMechanic.ChainsToBreak == null)
		{
			yield break;
		}
		BreakingChainsSlotFeature chainFeature = base.View.Machine.GetFeature<BreakingChainsSlotFeature>();
		if (chainFeature == null || chainFeature.ChainState == null)
		{
			yield break;
		}
		ChainLayout chainState = chainFeature.ChainState;
		ChainsMachineFeatureView chainsFeature = base.View.GetComponent<ChainsMachineFeatureView>();
		if (chainsFeature == null)
		{
			Debug.LogError("Machine supports ChainsMachineFeature but machine doesnt have script attached to the view");
			yield break;
		}
		// Counts down as each BreakChain callback fires. The loop below waits until all of them
		// have reported.
		int chainsToBreak = chainMechanic.ChainsToBreak.Count;
		if (chainsToBreak > 0)
		{
			chainsFeature.PlayBreakChainAudio();
		}
		foreach (Point2 chainToBreakPos in chainMechanic.ChainsToBreak)
		{
			// The coordinates are cast to int, so any fractional part is dropped before indexing
			// Grid[x][y].
			int x = (int)chainToBreakPos.x;
			int y = (int)chainToBreakPos.y;
			int chainValue = chainState.Grid[x][y];
			chainsFeature.BreakChain(x, y, chainValue, delegate
			{
				chainsToBreak--;
			});
		}
		while (chainsToBreak > 0)
		{
			yield return null;
		}
		Complete();
	}
}
