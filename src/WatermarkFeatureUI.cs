/*
 * Draws one WatermarkContainer row per Data entry: reward text is Multiplier times the user's bet,
 * shown as credits without decimals, and the match sprite is "number_" plus Matches. Init redraws
 * after the base setup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class WatermarkFeatureUI : BasicFeatureUI {

	public List<WatermarkContainer> WatermarkContainers;

	public override void Init(List<object> data)
	{
		base.Init (data);
		UpdateUI ();
    }

    public override void UpdateUI()
    {
		int count = 0;
		// Entries fill containers by position, so Data needs no more entries than
		// WatermarkContainers.
		foreach (Dictionary<string, object> subdata in this.Data) {
			int multiplier = Convert.ToInt32 (subdata ["Multiplier"]);
			int matches = Convert.ToInt32 (subdata ["Matches"]);
			WatermarkContainers [count].RewardText.text = Util.CreditFormat (multiplier * UserManager.Instance.User.BetAmount, false, false, Util.DecimalFormat.NoDecimals);
			WatermarkContainers [count].MatchCount.SetSprite ("number_" + matches);
			count++;
		}

    }

    public override void FillNext ()
	{
		
	}

	public override void Reset()
	{
		
	}
}
