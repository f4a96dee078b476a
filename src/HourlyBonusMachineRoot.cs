/*
 * Runs a timed bonus machine: once a daily bonus is collectible, a spin tap plays an optional
 * start effect and opens a 30-second free-spin session. The spin button shows while a session
 * runs, its results are pending or a daily bonus can be collected. Each spin's winnings are summed
 * per symbol in Results, scaled by the user's level for that symbol. When the timer expires,
 * Update waits for the last spin animation, then shows the stats dialog, logs the totals and has
 * IncentiveManager create the next daily bonus incentive.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using tk2dRuntime;

public class HourlyBonusMachineRoot : SimpleMachineRoot {

	public AudioSource ActiveSessionAudio;
	public GameObject StartSessionVFX;
	public GameObject LockedCover;
	public CountdownTimer SessionTimer;
	public tk2dUIItem SymbolUpgradeButton;
	protected bool BonusSessionActive = false;
	protected bool PendingStatsDialog = false;
	protected bool StartSessionVFXActive = false;
	private HourlyMachineSpecificUI MachineUI;
	/// <summary>
	/// Session winnings keyed by symbol name; cleared when the pre-bonus animation starts.
	/// </summary>
	protected Dictionary<string, double> Results;

	public override void Start ()
	{
		base.Start ();
		if(UI.CurrentSlotMachineUI != null)
		{
			MachineUI = UI.CurrentSlotMachineUI as HourlyMachineSpecificUI;
			if(SymbolUpgradeButton != null)
				SymbolUpgradeButton.OnClick += () => { if(!BonusSessionActive && !StartSessionVFXActive) { ShowSymbolUpgradeDialog(); } };
			
			if(MachineUI.UnlockBonusSessionButton != null)
				MachineUI.UnlockBonusSessionButton.OnClick += ShowPurchaseSessionDialog;
			
			// Ending the timer now makes it read as expired until a session sets a new end.
			MachineUI.SessionTimer.SetEnd(DateTime.UtcNow);
		}		
		BonusSessionActive = false;
		StartSessionVFXActive = false;
		Results = new Dictionary<string, double>();
		
		// Spins are free and the bet is fixed at 100, which LogSpinStat multiplies into credit
		// wins.
		Logic.FreeSpin = true;
		User.BetAmount = 100;
	}
	
	private void Update()
	{
		ShowSpinButton( BonusSessionActive || PendingStatsDialog || UI.CanCollectDailyBonus());
	
		if(BonusSessionActive)
		{
			bool expired = MachineUI.SessionTimer.UpdateTimer();
			// Expiry ends the session but only flags the stats dialog, which is shown below once
			// the last spin animation finishes.
			if(expired)
			{
				BonusSessionActive = false;
				PendingStatsDialog = true;
				MachineUI.SessionTimer.Text.color = Color.white;
			}
			else
			{
				// Seconds is only the seconds part of the remainder, which within a 30-second
				// session is all of it.
				if(MachineUI.SessionTimer.GetTimeRemaining().Seconds < 10)
					MachineUI.SessionTimer.Text.color = Color.red;
			}
		}
		
		//log hourly bonus results once the last spin animation is finished
		if(PendingStatsDialog && !LastMachineIsAnimating())
		{
			PendingStatsDialog = false;
			ShowSpinStatsDialog();
			
			Dictionary<string, object> data = new Dictionary<string, object>();
			// Logs the session total, each symbol's current level and each symbol's win.
			data["win_total"] = Results.Sum(x=>x.Value);
			foreach(Symbol symbol in Logic.Config.Symbols)
			{
				data["level_"+symbol.Name] = UserManager.Instance.User.GetResource(Logic.Config.Name+symbol.Name).Count;
			}
			
			foreach(string rt in Results.Keys)
			{
				data["win_"+rt] = Results[rt];
			}
			
			StatsManager.Instance.LogEvent("hourlyBonusComplete", data);
			
			//set next daily bonus even if they left the machine
			IncentiveManager.Instance.FlushAndCreateDailyBonusIncentive();
		}
	}
	
	protected override void OnBetChanged(double previousBet, double newBet, bool canDecrease, bool canIncrease)
	{	
	}
	
	private void ShowSpinButton(bool show)
	{
		if(LockedCover != null)
			LockedCover.SetActive(!show);
		
		if(MachineUI.SpinButton != null)
			MachineUI.SpinButton.gameObject.SetActive(show);
		
		if(MachineUI.UnlockBonusSessionButton != null)
			MachineUI.UnlockBonusSessionButton.gameObject.SetActive(!show);
		
		// While hidden this runs every frame, refreshing the countdown to the next daily bonus:
		// the last collection time, taken to UTC, plus the bonus duration.
		if(!show)
		{
			MachineUI.SessionTimer.Text.text = string.Empty;
			User user = UserManager.Instance.User;
			var end = Util.ConvertToUTC(user.LastCollection) + TimeSpan.FromMinutes(user.DailyBonusMinuteDuration);
			SessionTimer.SetEnd(end);
			SessionTimer.UpdateTimer();
			MainMachineView.FlushBackgroundQueue();
		}
	}
	
	protected override void OnSpin(bool forceTransition = false)
	{	
		SimpleMachineFeature machineToSpin = GetMachineViewForMachine(Logic.CurrentMachine);
		
		//if the last spin animation has not finished yet, try to skip that spin animation first before starting the new one
		if(LastMachineIsAnimating())
		{
			GetMachineViewForMachine(LastSpinResult.PreviousMachine).TrySkip();
			return;
		}
		
		if(!machineToSpin.CanSpin())
		{ 
			machineToSpin.TrySkip();
			return;
		}
		
		if(PendingStatsDialog)
			return;
		
		UI.CurrentSlotMachineUI.SpinBetDoober(5);
		
		LastSpinResult = Logic.Spin();
		LogSpinStat();
		
		LastSpinResult.CurrentView = machineToSpin;
		machineToSpin.DoSpin(LastSpinResult);
	}

	private void LogSpinStat()
	{
		List<SimpleSymbol> reel = MainMachineView.Reels[0].GetSymbolViews();
		foreach(Winning w in LastSpinResult.Spin.Result.Winnings)
		{
			string symName = w.Payout.Symbol.Name;
			int count = (int)UserManager.Instance.User.GetResource(MachineName+symName).Count;
			var config = Logic.Config;
			double bonusMult = 1f;
			
			// The multiplier is the level table entry at the user's level, clamped to the last
			// entry; with levels [1, 1.5, 2], level 1 gives 1.5 and level 5 gives 2. Symbols
			// without a table keep 1.
			var symLevels = config.SymbolLevels;
			if(symLevels.ContainsKey(symName))
			{
				var levels = symLevels[symName];
				if(count < levels.Count)
					bonusMult = levels[count];
				else
					bonusMult = levels[levels.Count-1];
			}
			
			if(Results.ContainsKey(symName))
			{
				// Credit wins scale by bet and multiplier; other reward types scale by the
				// multiplier only and are also reported to heartbeat stats as inflow.
				if(w.Payout.RewardType == "Credits")
					Results[symName] += w.Payout.Amount * User.BetAmount * bonusMult;
				else
				{
					Results[symName] += w.Payout.Amount * bonusMult;
					StatsManager.Instance.AppendHeartbeatStatsData("Inflow_Resources"+w.Payout.RewardType, MachineName, w.Payout.Amount * bonusMult);
				}
			}
			else
			{
				if(w.Payout.RewardType == "Credits")
					Results[symName] = w.Payout.Amount * User.BetAmount * bonusMult;
				else
				{
					Results[symName] = w.Payout.Amount * bonusMult;
					StatsManager.Instance.AppendHeartbeatStatsData("Inflow_Resources"+w.Payout.RewardType, MachineName, w.Payout.Amount * bonusMult);
				}
			}
		}
	}
	
	protected override void UISpin_Down()	
	{
		if(BonusSessionActive || PendingStatsDialog)
			OnSpin();
		else if(UI.CanCollectDailyBonus() && !StartSessionVFXActive)
			StartCoroutine("StartPreBonusAnimation");
	}
	
	protected void ShowPurchaseSessionDialog()
	{
		if(PendingStatsDialog)
			return;
		
		// Declared before assignment so the closure can pass itself to Init as the last argument.
		Action showEnergySpendDialog = null;
		showEnergySpendDialog = () =>  {
			SpendEnergyDialog dialog = UI.DialogManager.CreateDialog<SpendEnergyDialog>("SpendEnergyDialog", "DialogPrefabs/");
			if(dialog != null)
			{
				dialog.Init(MissionUtil.CurrentEnergyCost,
					"purchaseBonusSessionDialog",
					"Spin Again?",
					"Get another 30 second session\n on the hourly bonus machine?",
					"Purchase {0} Energy to unlock\nan additional 30 second session?",
                    () =>  {
                        // Confirming grants one HourlyBonusSession, refreshes the shown resources
                        // and raises the next energy cost.
                        UserManager.Instance.User.SetResource("HourlyBonusSession", 1);
                        MachineUI.UpdateResources();
                        MissionUtil.IncrementCurrentEnergyCost();
                    },
                    showEnergySpendDialog);
				UI.DialogManager.Queue(dialog);
			}
		};

        showEnergySpendDialog();
	} 
	
	private IEnumerator StartPreBonusAnimation()
	{
		// Held for the whole animation so further spin taps and the symbol upgrade button are
		// ignored until it ends.
		StartSessionVFXActive = true;
		Results.Clear();
		MachineUI.Win = 0;
		
		MachineUI.SessionTimer.Text.text = "30:00";
		
		if(StartSessionVFX != null)
		{
			GameObject vfx = Instantiate(StartSessionVFX) as GameObject;
			if(ActiveSessionAudio != null)
				ActiveSessionAudio.Play();
			
			// The session and its timer start during the effect, half a second before the effect
			// is removed.
			yield return new WaitForSeconds(3.0f);
			
			StartBonusSession();
			
			yield return new WaitForSeconds(0.5f);
			
			Destroy(vfx);
		}
		else
		{
			yield return null;
			StartBonusSession();
		}
		
		StartSessionVFXActive = false;
	}
	
	protected void StartBonusSession()
	{
		UserManager.Instance.User.SetResource("HourlyBonusSession", 0);
		// The timer end is UTC while LastCollection is set from local time; ShowSpinButton
		// converts it back through Util.ConvertToUTC.
		MachineUI.SessionTimer.SetEnd(DateTime.UtcNow.AddSeconds(30));
		UserManager.Instance.User.LastCollection = DateTime.Now.AddSeconds(30);
		BonusSessionActive = true;

		Dictionary<string, object> data = new Dictionary<string, object>();
		foreach(Symbol symbol in Logic.Config.Symbols)
			data["level_"+symbol.Name] = UserManager.Instance.User.GetResource(Logic.Config.Name+symbol.Name).Count;
		StatsManager.Instance.LogEvent("hourlyBonusStart", data);
	}
	
	protected void ShowSymbolUpgradeDialog()
	{
		SymbolUpgradeDialog dialog = UI.DialogManager.CreateDialog<SymbolUpgradeDialog>("SymbolUpgradeDialog", "DialogPrefabs/");
		if(dialog != null)
		{
			List<SimpleSymbol> reel = MainMachineView.Reels[0].GetSymbolViews();
			// The sprite collection comes from the first symbol of the first reel, so the reel
			// must already be built.
			dialog.Init(Logic.Config, reel[0].Sprite.Collection);
			UI.DialogManager.Queue(dialog);
		}
	}
	
	protected void ShowSpinStatsDialog()
	{
		SpinStatsDialog dialog = UI.DialogManager.CreateDialog<SpinStatsDialog>("SpinStatsDialog", "DialogPrefabs/");
		if(dialog != null)
		{
			List<SimpleSymbol> reel = MainMachineView.Reels[0].GetSymbolViews();
			dialog.Init(Logic.Config, Results, reel[0].Sprite.Collection);
			UI.DialogManager.Queue(dialog);
		}
	}
}
