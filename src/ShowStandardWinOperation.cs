/*
 * The constructor works out the spin's non-jackpot credits, their ratio to the bet and a rollup
 * time, and decides whether anything shows. Process then highlights the wins, picks a sound by
 * that ratio, starts the credit rollup and waits for the rollup time.
 */
using System.Collections;
using Engine;
using UnityEngine;

public class ShowStandardWinOperation : MachineViewOperation
{
	private readonly double m_credits;
	private readonly double m_ratio;

	public ShowStandardWinOperation(SimpleMachineView view, Winning jackpotWin, bool lockedReels)
		: base(view)
	{
		Skippable = true;
		// Without a config or a spin, ShouldShow stays false and Process does nothing.
		if (View.Machine.Config == null || View.LastSpinResult == null || View.LastSpinResult.Spin == null)
		{
			return;
		}
		Spin spin = View.LastSpinResult.Spin;
		// A locked reels' spin too shows what it paid, its multiplier in.
		m_credits = spin.GetCreditsAwarded() - (jackpotWin != null ? jackpotWin.Payout.Amount : 0.0);
		// Example: 500 credits on a bet of 50 gives a ratio of 10. A zero bet gives 0.
		m_ratio = spin.BetAmount > 0.0 ? m_credits / spin.BetAmount : 0.0;
		ShouldShow = m_credits > 0.0;
		float rollup = BaseMachineSpecificUI.GetRollupSecondsForMultiplier(m_ratio, View.Machine.Config);
		// Falls back to the view's line cycle time when the multiplier gives no rollup time.
		DurationSeconds = rollup > 0f ? rollup : View.LineCycleSeconds;
	}

	public bool ShouldShow { get; private set; }

	public float DurationSeconds { get; private set; }

	protected override IEnumerator Process()
	{
		if (!ShouldShow)
		{
			yield break;
		}
		View.UpdateWinningHighlight();
		if (View.Root.Sound != null)
		{
			// The high-pay sound starts at half the big-win threshold. Example: a threshold of 20
			// plays it from a ratio of 10.
			View.Root.Sound.Play(m_ratio >= View.Machine.Config.BigWinThreshold / 2.0 ? Sound.SymbolHighPay : Sound.SymbolLowPay);
		}
		View.Root.UI.CurrentSlotMachineUI.StartUpdateCreditsAnimations(m_credits, View.IsSecondaryMachine());
		if (DurationSeconds > 0f)
		{
			yield return new WaitForSeconds(DurationSeconds);
		}
	}
}
