/*
 * Holds a scatter jackpot feature's scene objects and writes each module's amount from the config.
 */
using System.Collections.Generic;
using Engine;
using UnityEngine;

public class MultiScatterJackpotFeatureView : MonoBehaviour
{
	public List<MultiScatterJackpotModule> JackpotModules;
	public GameObject WinGraphic;
	public GameObject JackpotModuleGlowVFX;
	public bool DisableWinTextBlinkOnWin;

	// Shows each jackpot module's amount at the current bet.
	public void UpdateJackpotTexts(MultiScatterJackpotConfig config)
	{
		// Module i shows jackpot i times the bet, without decimals: 50 at a bet of 2 shows 100.
		// The loop stops at the shorter of the two lists.
		for (int i = 0; JackpotModules != null && i < JackpotModules.Count && i < config.Jackpots.Count; i++)
		{
			if (JackpotModules[i] != null && JackpotModules[i].RewardText != null)
			{
				JackpotModules[i].RewardText.text = Util.CreditFormat(config.Jackpots[i] * UserManager.Instance.User.BetAmount, false, false, Util.DecimalFormat.NoDecimals);
				JackpotModules[i].RewardText.Commit();
			}
		}
	}
}
