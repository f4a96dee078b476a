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

	// Each reel whose centre shows a mystery symbol spins a mystery reel over it, then lands the symbol the spin really drew.
	protected override IEnumerator Process()
	{
		MysteryReveal reveal = m_spin != null ? m_spin.Result.MysteryReveal : null;
		if (reveal == null || reveal.ActualResults == null)
		{
			yield break;
		}
		int center = Config.VisibleSymbolsPerReel / 2;
		yield return new WaitForSeconds(0.5f);
		for (int i = 0; i < View.Reels.Count && i < reveal.ActualResults.Count; i++)
		{
			Symbol actual = reveal.ActualResults[i];
			SimpleSymbol shown = View.Reels[i].GetSymbolAtIndex(center);
			if (actual == null || shown == null || shown.Symbol == null || shown.Symbol.Name == actual.Name)
			{
				continue;
			}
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
			View.Reels[i].SetSymbolAtIndex(center, actual);
			GameObject vfx = View.LoadAsset<GameObject>(Config.Name + "_VFX_Win");
			if (vfx != null)
			{
				View.SymbolVFXInstances.Add(Util.InstantiateOnParent(vfx, View.Reels[i].transform));
			}
		}
	}
}
