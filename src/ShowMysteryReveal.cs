/*
 * After half a second, walks the reels in order and compares each visible symbol with the symbol
 * the spin paid. For each reel with differences, it spins the machine's mystery reel overlay for
 * 1.5 s, swaps in the paid symbols and adds a win effect to the view's tracked VFX instances.
 * Reels are handled one after another, so the total time grows with the number of reels that need
 * a reveal.
 */
using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;

public class ShowMysteryReveal : MachineViewOperation
{
	private const float SpinSeconds = 1.5f;
	private readonly Spin m_spin;

	public ShowMysteryReveal(SimpleMachineView view, Spin spin)
		: base(view)
	{
		m_spin = spin;
		SkipBlock = true;
	}

	// Each reel showing mystery symbols spins a mystery reel over it, then lands on each of its cells the symbol the spin paid.
	protected override IEnumerator Process()
	{
		// With no spin, no reveal or no actual results, the operation ends at once.
		MysteryReveal reveal = m_spin != null ? m_spin.Result.MysteryReveal : null;
		if (reveal == null || reveal.ActualResults == null)
		{
			yield break;
		}
		yield return new WaitForSeconds(0.5f);
		// Bounded by both counts, so a result with more columns than the view has reels can't
		// index past the end.
		for (int i = 0; i < View.Reels.Count && i < m_spin.Result.MachineSymbols.Count; i++)
		{
			List<Symbol> paid = m_spin.Result.MachineSymbols[i];
			List<int> rows = new List<int>();
			for (int row = 0; row < paid.Count; row++)
			{
				SimpleSymbol shown = View.Reels[i].GetSymbolAtIndex(row);
				// Only cells whose shown symbol differs are swapped; matching cells are left
				// untouched.
				if (shown != null && shown.Symbol != null && shown.Symbol.Name != paid[row].Name)
				{
					rows.Add(row);
				}
			}
			if (rows.Count == 0)
			{
				continue;
			}
			// If the overlay asset is missing, the symbols still swap, but with no spin and no
			// wait.
			GameObject mysteryReel = View.LoadAsset<GameObject>(Config.Name + "_MysteryReel");
			if (mysteryReel != null)
			{
				GameObject spinning = Util.InstantiateOnParent(mysteryReel, View.Reels[i].transform);
				PlayAudioOnEvent audio = spinning.GetComponent<PlayAudioOnEvent>();
				if (audio != null)
				{
					audio.OnEvent("Spinning");
				}
				yield return new WaitForSeconds(SpinSeconds);
				if (audio != null)
				{
					audio.OnEvent("End");
				}
				Object.Destroy(spinning);
			}
			foreach (int row in rows)
			{
				View.Reels[i].SetSymbolAtIndex(row, paid[row]);
			}
			GameObject vfx = View.LoadAsset<GameObject>(Config.Name + "_VFX_Win");
			if (vfx != null)
			{
				// The effect is added to SymbolVFXInstances, so the view keeps a reference to it.
				View.SymbolVFXInstances.Add(Util.InstantiateOnParent(vfx, View.Reels[i].transform));
			}
		}
	}
}
