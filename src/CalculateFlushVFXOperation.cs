/*
 * Finds vertical runs of one symbol in a spin's visible window and records where flush effects
 * spawn. FlushConfigs lists the flush shapes a machine has art for, tallest first. Process scans
 * each reel for each shape and hands the runs it finds, with the caller's shared spawn list, to
 * FilterOverlappingHeightSpawnData.
 */
using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;

public class CalculateFlushVFXOperation : MachineViewOperation
{
	private readonly Spin m_spin;
	private readonly List<FlushSpawnDatum> m_spawnData;

	public CalculateFlushVFXOperation(SimpleMachineView view, Spin spin, List<FlushSpawnDatum> spawnData)
		: base(view)
	{
		m_spin = spin;
		m_spawnData = spawnData;
	}

	// A flush is a run of one symbol down a reel; a machine shows one where it ships the art "VFX_Flush_<Symbol>_<height>x1".
	public static List<FlushVFXConfig> FlushConfigs(SimpleMachineView view)
	{
		List<FlushVFXConfig> configs = new List<FlushVFXConfig>();
		SlotConfig config = view.Machine.Config;
		// Heights run from the visible reel height down to 2, so a single symbol is never a flush.
		for (int height = config.VisibleSymbolsPerReel; height > 1; height--)
		{
			foreach (Symbol symbol in config.Symbols)
			{
				if (view.LoadAsset<GameObject>(config.Name + "Animations/VFX_Flush_" + symbol.Name + "_" + height + "x1") != null)
				{
					configs.Add(new FlushVFXConfig { Symbol = symbol, Height = height, Width = 1 });
				}
			}
		}
		return configs;
	}

	protected override IEnumerator Process()
	{
		if (m_spin == null || m_spawnData == null)
		{
			yield break;
		}
		m_spawnData.Clear();
		MachineSymbols window = m_spin.Result.MachineSymbols;
		// Only the first payline's disabled mask is read; with no paylines, no cell counts as
		// disabled.
		MachineMask disabled = Config.Paylines.Count > 0 ? Config.Paylines[0].DisabledMask : null;
		FlushVFXComponent component = new FlushVFXComponent();
		foreach (FlushVFXConfig flush in FlushConfigs(View))
		{
			List<FlushSpawnDatum> found = new List<FlushSpawnDatum>();
			for (int x = 0; x < window.Count; x++)
			{
				if (flush.ExcludedReels.Contains(x))
				{
					continue;
				}
				int run = 0;
				for (int y = 0; y < window[x].Count; y++)
				{
					bool off = disabled != null && x < disabled.Count && y < disabled[x].Count && disabled[x][y];
					// A disabled cell, an empty cell or another symbol resets the count; e.g.
					// height 3 and A A A A on a reel give one flush starting at row 0 (2-3+1),
					// since the count resets after the third A.
					run = !off && window[x][y] != null && window[x][y].Name == flush.Symbol.Name ? run + 1 : 0;
					if (run == flush.Height)
					{
						found.Add(new FlushSpawnDatum(flush.Symbol, x, y - run + 1, flush.Height, flush.Width));
						run = 0;
					}
				}
			}
			component.FilterOverlappingHeightSpawnData(found, m_spawnData);
		}
	}
}
