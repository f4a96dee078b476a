/*
 * Rebuilds the spawn data list shared with the caller from every flush configuration, using the
 * first payline. It then spawns flush symbols reel by reel into the caller's instance list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShowReelStartFlushOperation : MachineViewOperation
{
	private readonly List<GameObject> m_instances;
	private readonly List<FlushSpawnDatum> m_spawnData;

	public ShowReelStartFlushOperation(SimpleMachineView view, List<GameObject> instances, List<FlushSpawnDatum> spawnData)
		: base(view)
	{
		m_instances = instances;
		m_spawnData = spawnData;
	}

	protected override IEnumerator Process()
	{
		// Paylines[0] is needed below, so no reels or no paylines means nothing is spawned.
		if (View.Reels.Count == 0 || Config.Paylines.Count == 0)
		{
			yield break;
		}
		FlushVFXComponent component = new FlushVFXComponent();
		// The list belongs to the caller and is cleared first, so data from an earlier spin isn't
		// spawned again.
		m_spawnData.Clear();
		foreach (FlushVFXConfig flush in CalculateFlushVFXOperation.FlushConfigs(View))
		{
			component.FilterOverlappingHeightSpawnData(component.FillVerticalGrid(flush, View.Reels, Config.VisibleSymbolsPerReel, Config.Paylines[0]), m_spawnData);
		}
		foreach (SimpleReelView reel in View.Reels)
		{
			component.TrySpawnFlushSymbols(View, reel, m_spawnData, m_instances);
		}
	}
}
