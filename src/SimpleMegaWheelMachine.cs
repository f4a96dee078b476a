/*
 * Runs a multi-spin wheel bonus. Each DoSpin call asks the bonus machine for one result, credits
 * credit wins to the user and queues a wait for the spin button. The first call of a round also
 * builds one result slot and one wedge per allowed spin and slides the wheel into view. A button
 * click starts the wheel toward the stored stop index. Update polls until the wheel stops, writes
 * that payout's bet multiplier into this spin's slot, and calls GameOver once SpinsLeft reaches
 * zero. GameOver plays a HOTween sequence that shows the win dialog and then raises OnComplete,
 * while OnEnable resets all round state.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;

public class SimpleMegaWheelMachine : SimpleMachineFeature
{
	public SpinningWheel WheelObj;
	public GameObject View;
	public GameObject SpinVFX;
	public GameObject StartSpinVFX;
	public tk2dSprite WheelTicker;
	public tk2dSprite Dimmer;
	public tk2dUIItem SpinButton;
	public tk2dTextMesh ButtonText;
	public tk2dSprite ButtonColor;
	public AudioSource SpinSound;
	public GameObject WinAnimation;
	public AudioSource DialogSound;
	public tk2dSprite GrandJackpotSlice;
	public GameObject WinDialog;
	public float WinDialogDelay;
	public GameObject RegularWinLayer;
	public GameObject JackpotWinLayer;
	public tk2dTextMesh WheelMultiplierText;
	public tk2dTextMesh BetMultiplierText;
	public tk2dTextMesh WinText;
	public tk2dTextMesh WedgeText;
	public tk2dTextMesh SumOfWedges;
	public tk2dTextMesh TotalAfterWheelMultiplier;
	public tk2dBaseSprite WedgeArt;
	public Transform WedgeContainer;
	public GameObject WheelWedge;
	public Vector3 WedgeSize;
	/// <summary>
	/// One wedge per spin of the round, indexed like WheelResults; both arrays are created together
	/// with length TotalSpins and destroyed in ResetWheel.
	/// </summary>
	WheelWedge[] Wedges;
    public tk2dTextMesh Multiplier;
	public Transform WheelResultContainer;
	public GameObject WheelResult;
	public Vector3 WheelResultSize;
	WheelDisplayObject[] WheelResults;
	public float BonusMusicCrossFadeTime = 3f;

	private Engine.MegaWheelConfig m_config;
	private List<Engine.MegaWheelPayout> m_slicePayoutsData;
	private double m_bet;
	private double[] m_payouts;
	private float m_wheelSliceRads;
	private bool m_isSpinning;
	private float m_speed;
	/// <summary>
	/// Payout index the wheel must stop on, stored by InitView from the latest GetResult.
	/// </summary>
	private int m_stopIndex;
	private Engine.Resource m_reward;
	/// <summary>
	/// Same index as m_stopIndex; Update reads it to pick the bet multiplier it records.
	/// </summary>
	private int LastIndex;
	/// <summary>
	/// Sum of the int-truncated bet multipliers landed this round, e.g. multipliers 2.5 and 3 give
	/// 2 + 3 = 5.
	/// </summary>
	private int RunningWheelTotal;
	/// <summary>
	/// Adds every result's Count whatever the resource name, though only credit results are applied
	/// to the user.
	/// </summary>
	private double TotalReward;
	/// <summary>
	/// Resting position set in Init; ResetWheel snaps the object back here.
	/// </summary>
	private Vector3 m_wheelLocation;
    private Vector3 m_winDialogLocation;
	/// <summary>
	/// Set once a stop has been handled, so Update processes each wheel stop only once.
	/// </summary>
	private bool m_hasFinished;
	private GameObject m_winAnimationToKill;
	public float WheelStartX;
	public float WheelStartY;
	public float WheelStartZ;
	public float WheelEndX;
	public float WheelEndY;
	public float WheelEndZ;
	public bool HasTweened;
	public int TotalSpins;
	private int SpinsLeft;
	int WheelMultiplier;
	
	public event Action OnComplete;

	Engine.MegaWheelBonusMachine MegaWheelMachine { get; set; }

	WaitForSelectionOperation SelectOperation { get; set; }
	
	/// <summary>
	/// Throws unless the machine is a MegaWheelBonusMachine; fields are set before base.Init runs.
	/// </summary>
	public override void Init(Engine.ISlotMachine machine, SimpleMachineRoot root)
	{
		if ((machine is Engine.MegaWheelBonusMachine))
		{
			TotalReward = 0;
			RunningWheelTotal = 0;
			MegaWheelMachine = (Engine.MegaWheelBonusMachine)machine;
			this.OperationQueue.OnQueueEmpty += this.OnQueueEmpty;
			var pos = gameObject.transform.localPosition;
			// Adds the WheelStart offsets to the position the object has at Init time.
			m_wheelLocation = new Vector3(pos.x + WheelStartX, pos.y + WheelStartY, pos.z + WheelStartZ);
			// Dialog base position shifted by -7 in z; GameOver tweens it +4.1 in z from wherever
			// it is, and ResetWheel restores this value.
			m_winDialogLocation = WinDialog.transform.localPosition + new Vector3(0, 0, -7);
			HasTweened = false;
			SpinsLeft = 0;
			base.Init(machine, root);
		}
		else
		{
			throw new InvalidOperationException("SimplePickRandomMachine (View) must have a MegaWheelBonusMachine instance. Is the config correct?");
		}
	}
	
	/// <summary>
	/// Forwards an emptied operation queue to OnIdle subscribers, if any.
	/// </summary>
	protected virtual void OnQueueEmpty()
	{
		if (this.OnIdle != null)
		{
			this.OnIdle();
		}
	}

	/// <summary>
	/// For each secondary machine whose bet resource is not Credits and of which the user holds
	/// more than zero, queues the "Enter" plus resource-name transition and flushes that machine's
	/// background queue.
	/// </summary>
	private void CheckForTransition()
	{
		foreach (SimpleMachineRoot.SecondaryMachine machine in Root.SecondaryMachines)
		{
			if (machine.Config.BetResource != "Credits" && UserManager.Instance.User.GetResource(machine.Config.BetResource).Count > 0) {
				this.OperationQueue.Push(new ShowTransitionOperation(Root.FindTransition("Enter" + machine.Config.BetResource, true), null, false)); 
				machine.View.FlushBackgroundQueue();
			}
		}
	}

	public override void DoSpin(FeatureActionResult spin)
	{
		gameObject.SetActive(true);

		// Round setup runs only while HasTweened is false; InitView sets it true, and GameOver and
		// ResetWheel clear it.
		if(!HasTweened)
		{
			this.OperationQueue.Push(new ChangeMusicOperation(this, spin.CurrentView.GetCurrentMusic(), BonusMusicCrossFadeTime, spin.CurrentView.GetCurrentMusicMixer(), spin.CurrentView.ShouldLoopCurrentMusic()));
			WheelMultiplier = GetWheelMultiplier();
			TotalSpins = GetTotalSpins();
			WheelResults = new WheelDisplayObject[TotalSpins];
			Wedges = new WheelWedge[TotalSpins];
			for(int i = 0; i < TotalSpins; i++)
			{
				if(WheelResult != null)
				{
					WheelResults[i] = Util.InstantiateOnParent(WheelResult, WheelResultContainer).GetComponent<WheelDisplayObject>();
					// Centres the row on the container: with TotalSpins 3 the offsets are 1, 0 and
					// -1 times WheelResultSize, so slot 0 sits at the positive end.
					WheelResults[i].transform.localPosition = ((TotalSpins - 1) / 2f - i) * WheelResultSize;
					WheelResults[i].Activate(i, WheelMultiplier);
				}
				if(WheelWedge != null)
				{
					Wedges[i] = Util.InstantiateOnParent(WheelWedge, WedgeContainer).GetComponent<WheelWedge>();
					Wedges[i].transform.localPosition = ((TotalSpins - 1) / 2f - i) * WedgeSize;
				}
			}
		}

        Engine.User user = UserManager.Instance.User;
        int index;
        string wheel;
		var options = new Engine.SpinOptions();
		SlotLogic.PrespinSetup(this.Root.Logic.Config, options);
		// The result uses the PRNG that PrespinSetup prepared in options; the returned index later
		// drives both the wheel stop and the recorded multiplier.
		m_reward = MegaWheelMachine.GetResult(user.BetAmount, out index, out wheel, user, false, options.PRNG);
		LastIndex = index;
		SlotLogic.PostSpinSetup(this.Root.Logic.Config, options);

		m_config = MegaWheelMachine.Config;

		// One more than the bet resource the user holds now; e.g. TotalSpins 3 and 2 held gives 3,
		// so SpinButton_OnClick uses slot 3 - 3 = 0.
		SpinsLeft = (int)user.GetResource(Machine.GetBetResourceName()).Count + 1;

		if(Multiplier != null)
		{
			Multiplier.text = "x" + WheelMultiplier;
		}

		// Add credits for this spin
		if (m_reward.Name == "Credits")
		{
			// Update the resource state of the player.
			user.UpdateResource(m_reward);
			
			// Log this win as an inflow type.
			StatsManager.Instance.AppendHeartbeatStatsData("Inflow", Root.GetMachineName(), m_reward.Count);
			
			// Track the biggest win multiplier
			var winMultiplier = (double)m_reward.Count / user.BetAmount;
			UserManager.Instance.User.Stats.TrackWinMultiplier(Root.GetMachineName(), winMultiplier);
			// Thresholds are checked from highest to lowest, so each win is logged in at most one
			// category.
			if (winMultiplier >= Root.GetSlotConfig().UltraWinThreshold)
			{
				StatsManager.Instance.AppendHeartbeatStatsData("EpicWin", string.Empty, 1);
			}
			else if (winMultiplier >= Root.GetSlotConfig().MegaWinThreshold)
			{
				StatsManager.Instance.AppendHeartbeatStatsData("MegaWin", string.Empty, 1);
			}
			else if (winMultiplier >= Root.GetSlotConfig().BigWinThreshold)
			{
				StatsManager.Instance.AppendHeartbeatStatsData("BigWin", string.Empty, 1);
			}
			
			// Post the results to the tournament
			if(user.HasTournamentForMachine(TournamentManager.GenerateTournamentName()) && user.HasTournamantStarted(TournamentManager.GenerateTournamentName()) && !user.HasTournamantExpired(TournamentManager.GenerateTournamentName()))
			{
				// The last argument flags a big win when the reward is at least BigWinThreshold
				// times the bet.
				user.RecordSpin(TournamentManager.GenerateTournamentName(), user.BetAmount, m_reward.Count, (m_reward.Count >= Root.GetSlotConfig().BigWinThreshold * user.BetAmount));
			}
		}
		
		// Add to the tally
		TotalReward += m_reward.Count;

		// Save this user.
		UserManager.Instance.Save(true);

		var selectables = new List<tk2dUIItem>() { SpinButton };
		// The spin button is the only selectable item, with a count of 1; selecting it calls
		// SpinButton_OnClick, which starts the wheel.
		SelectOperation = new WaitForSelectionOperation(selectables, 1);
		SelectOperation.OnItemSelected += SpinButton_OnClick;
		OperationQueue.Push(SelectOperation);

		// Needs m_config, set above, to populate the wheel for this result.
		InitView(index, user.BetAmount);

		this.OperationQueue.Push(new WaitOperation(10f, false));
		this.OperationQueue.Push(new SetSpinButtonStateOperation(this, null, string.Empty, true));
		this.OperationQueue.Push(new ShowBetButtonStateOperation(this, true));
		this.OperationQueue.Push(new LambdaOperation(() => this.UpdateWinUi()));
		// With no bet resource left this is the round's last spin, so it queues the music change,
		// exit cleanup, hiding of the main view and then the exit transition.
		if ((int)user.GetResource(Machine.GetBetResourceName()).Count == 0)
		{
			this.OperationQueue.Push(new ChangeMusicOperation(this, null, this.BonusMusicCrossFadeTime, null, true));
			this.OperationQueue.Push(new LambdaOperation(() => this.OnExitMachine()));
			this.OperationQueue.Push(new LambdaOperation(() => Root.MainMachineView.gameObject.SetActive(false)));
			this.OperationQueue.Push(new ShowTransitionOperation(Root.FindTransition("Exit" + Machine.GetBetResourceName(), true), this, true));

			// Add the machine mastery if needed.
			var machineName = Root.Logic.PrimaryMachine.Config.Name;
			bool machineMasteryXpAwarded = false;
			// Mastery XP is considered only when the MachineMastery experiment value is above
			// zero.
			if (UserManager.Instance.GetExperiment("MachineMastery") > 0)
			{
				machineMasteryXpAwarded = UserManager.Instance.WinUpdatesBiggestWinForMachineMastery(machineName, TotalReward);
			}
			
			// Add the machine mastery level window if they won.
			if (machineMasteryXpAwarded)
			{
				Engine.MachineMasteryLevel levelInfo = UserManager.Instance.GetMasteryLevelForMachine(machineName);
				this.OperationQueue.Push(new ShowMasteryOperation(Root.MainMachineView, levelInfo));
			}
			
			CheckForTransition();
		}
		// Runs everything queued above, starting with the wait for the spin button.
		this.OperationQueue.Execute(false);
	}

	/// <summary>
	/// Spin count for the round, read by the bonus machine from the user's resource flags.
	/// </summary>
	int GetTotalSpins()
	{
		return MegaWheelMachine.GetTotalWheelSpinsByResourceFlag(UserManager.Instance.User);
	}

	/// <summary>
	/// Wheel multiplier for the round, read the same way from the user's resource flags.
	/// </summary>
	int GetWheelMultiplier()
	{
		return MegaWheelMachine.GetWheelMultiplierByResourceFlag(UserManager.Instance.User);
	}

	void resetWheelHelperResources()
	{
		UserManager.Instance.ResetWheelHelperResources();
	}

	void InitView(int index, double bet)
	{
		m_stopIndex = index;
		m_bet = bet;
		StartSpinVFX.SetActive(true);

		// Each payout is cast to a wheel slice so the wheel shows the configured payout table.
		var payouts = m_config.Payouts.Select(x => (Engine.SpinningWheelSlice)x).ToList();

		WheelObj.PopulateWheel(payouts);

		// Handle grand jackpot
		Engine.ProgressiveJackpotConfig jackpotConfig = Engine.GameConfig.Instance.GetProgressiveConfigForMachine(m_config.Name);
        // The slice is left as it is when either the sprite or the machine's progressive config is
        // missing; otherwise it is shown only for a jackpot config and a bet of at least MinBet.
        if (GrandJackpotSlice != null && jackpotConfig != null)
        {
            if (m_config.HasJackpot() && m_bet >= jackpotConfig.MinBet)
            {
                GrandJackpotSlice.gameObject.SetActive(true);
            }
            else
            {
                GrandJackpotSlice.gameObject.SetActive(false);
            }
        }

		if(!HasTweened)
		{
			// Once per round: slides the wheel by the WheelEnd offsets over 0.75s, dims the
			// background to 0.8 alpha, and fades the button in over 1s after a 1s delay.
			HOTween.To(this.gameObject.transform, 0.75f, new TweenParms().Prop("localPosition", this.gameObject.transform.localPosition + new Vector3(WheelEndX, WheelEndY, WheelEndZ)));
			HOTween.To(Dimmer, 1f, new TweenParms().Prop("color",new Color(0, 0, 0, 0.8f)));
			HOTween.To(ButtonText, 1f, new TweenParms().Prop("color", new Color(1,1,1,1)).Delay(1f));
			HOTween.To(ButtonColor, 1f, new TweenParms().Prop("color", new Color(1,1,1,1)).Delay(1f));
			View.SetActive(true);
			HasTweened = true;
		}
	}

	/// <summary>
	/// Returns the view to its pre-round state: spawned slots and wedges destroyed, position,
	/// colours and dialog restored, totals and counters zeroed.
	/// </summary>
	private void ResetWheel()
	{
		m_isSpinning = false;
		SpinsLeft = 0;

		WheelObj.ResetWheel();
		if(WheelResults != null)
		{
			for(int i = 0; i < WheelResults.Length; i++)
			{
				if(WheelResults[i] != null)
				{
					Destroy(WheelResults[i].gameObject);
				}
				if(Wedges[i] != null)
				{
					Destroy(Wedges[i].gameObject);
				}
			}
		}
		this.gameObject.transform.localPosition = m_wheelLocation;
		Dimmer.color = new Color(0, 0, 0, 0);
		ButtonText.color = new Color(1,1,1,0);
		ButtonColor.color = new Color(1,1,1,0);
		SpinVFX.SetActive(false);
		WinDialog.SetActive(false);
		WinDialog.transform.localPosition = m_winDialogLocation;
		RunningWheelTotal = 0;
		WheelMultiplier = 0;
		TotalSpins = 0;
		TotalReward = 0;
		HasTweened = false;
		// Zeroes both credit counters; GameOver later fills the second with the amount divided by
		// WheelMultiplier.
		if(WinText.GetComponent<CreditAmountTarget>() != null)
		{
			var amountTarget = WinText.GetComponents<CreditAmountTarget>();
			if (amountTarget.Length > 0)
				amountTarget[0].Increment(0, false, 3);
			if(amountTarget.Length > 1) amountTarget[1].Increment(0, true, 3); 
		}
	}
    
	void SpinButton_OnClick(tk2dUIItem button)
	{
		// Pop one image off the wheel
		int index = TotalSpins - SpinsLeft;
		if(WheelResults != null && WheelResults.Length != 0 && WheelResults.Length >= index && WheelResults[index] != null)
			WheelResults[index].Spin();

		// Decremented before Update runs, so Update uses TotalSpins - SpinsLeft - 1 to reach the
		// same slot.
		SpinsLeft--;

		WheelObj.SpinWheel(m_stopIndex);
		m_isSpinning = true;
		SpinVFX.SetActive(true);
		StartSpinVFX.SetActive(false);
		ButtonText.color = new Color(0.5f, 0.5f, 0.5f, 1);
        SpinSound.gameObject.SetActive(true);
        SlotsAudioManager.Instance.Play(SpinSound, 1f, 0, -1);
		// Cleared so Update will handle the stop this spin produces.
		m_hasFinished = false;
	}

	/// <summary>
	/// Polls every frame but acts only on the first frame after a clicked spin's wheel stops.
	/// </summary>
	void Update()
	{
		if(!m_isSpinning)
		{
			return;
		}

		if(WheelObj.IsWheelSpinning() || m_hasFinished)
		{
			return;
		}

		m_hasFinished = true;

		m_isSpinning = false;

		int index = TotalSpins - SpinsLeft - 1;
		if(WheelResults.Length >= index && WheelResults.Length != 0)
		{
			double betMultiplier = m_config.Payouts[LastIndex].BetMultiplier;
			// Truncated to int for the running sum, while the slot shows the full double.
			RunningWheelTotal += (int)m_config.Payouts[LastIndex].BetMultiplier;
			if(WheelResults[index] != null)
			{
				WheelResults[index].SetValue(betMultiplier.ToString());
				
				if(Wedges != null && Wedges[index] != null)
				{
					Wedges[index].SetText(betMultiplier.ToString(), index);
				}
			}
		}

		// Reaches zero only when DoSpin saw no bet resource left, since SpinsLeft is that count
		// plus one and then decremented once.
		if(SpinsLeft == 0)
		{
			GameOver(TotalReward);
		}
	}

	/// <summary>
	/// Shows the wedge sum and its multiplied total, stops the spin sound and fades the background
	/// audio, then runs: 1s pause, win dialog, 1.5s pause, OnComplete.
	/// </summary>
	public void GameOver(double amount)
	{
		if(SumOfWedges != null)
		{
			SumOfWedges.text = RunningWheelTotal.ToString();
		}
		if(TotalAfterWheelMultiplier != null)
		{
			// e.g. a wedge sum of 5 with a wheel multiplier of 3 shows 15.
			TotalAfterWheelMultiplier.text = (RunningWheelTotal * WheelMultiplier).ToString();
		}
		HasTweened = false;
		SpinSound.Stop();
		GameLogic _logic = (GameLogic)FindObjectOfType(typeof(GameLogic)); 
		if(_logic != null)
		{
			_logic.FadeBGAudioToZero(2.0f); 
		}


		if(WinAnimation != null)
		{
			// Kept so OnExitMachine can destroy the animation later.
			m_winAnimationToKill = (GameObject)(Instantiate(WinAnimation));
		}

		Sequence s = new Sequence();

		s.AppendInterval(1f);

		// Show the Win Dialog and reward amount
		s.AppendCallback(() =>
		                 {
			// Uses the latest spin's stop index for the jackpot check and the wedge colours.
			Engine.MegaWheelPayout payout = m_config.Payouts[m_stopIndex];
			WinDialog.SetActive(true);
			HOTween.To(WinDialog.transform, 1f, new TweenParms().Prop("localPosition", WinDialog.transform.localPosition + new Vector3(0, 0, 4.1f)).Delay(WinDialogDelay));
			
			if(WinText.GetComponent<CreditAmountTarget>() != null)
			{
				var amountTarget = WinText.GetComponents<CreditAmountTarget>();
				if (amountTarget.Length > 0)
					amountTarget[0].Increment(amount, false, 3);
				// The second counter shows the amount before the wheel multiplier, e.g. 300 with
				// multiplier 3 shows 100.
				if(amountTarget.Length > 1) amountTarget[1].Increment(amount/WheelMultiplier, true, 3); 
			}
			else
			{
			WinText.text = Util.CreditFormat(amount, false, false, Util.DecimalFormat.NoDecimals);
			}
			
			// Handle grand jackpot
			Engine.ProgressiveJackpotConfig jackpotConfig = Engine.GameConfig.Instance.GetProgressiveConfigForMachine(m_config.Name);
			// The jackpot layer appears only for a GrandJackpot payout with a progressive config
			// and a bet of at least MinBet.
			if (payout.JackpotType == "GrandJackpot" && jackpotConfig != null && m_bet >= jackpotConfig.MinBet)
			{
				RegularWinLayer.SetActive(false);
				JackpotWinLayer.SetActive(true);
			}
			else
			{
				RegularWinLayer.SetActive(true);
				JackpotWinLayer.SetActive(false);
				WheelMultiplierText.text = (TotalReward/m_bet).ToString();
				BetMultiplierText.text = m_bet.ToString();
				
				// Stacks each character of the reward-to-bet ratio on its own line, e.g. "12.5"
				// becomes 1, 2, ., 5 on four lines.
				string text = (TotalReward/m_bet).ToString();
				string newString = string.Empty;
				newString += text[0];
				
				for(int i = 1; i < text.Length; i++)
				{
					newString += "\n";
					newString += text[i];
				}
				
				if(WedgeText != null)
				{
					WedgeText.text =  newString;
					// Colours are four colon-separated 0-255 values parsed in invariant culture
					// and divided by 255 for Unity's 0-1 range.
					string[] colors = payout.TextColor.Split(':');
					var r = float.Parse(colors[0], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
					var g = float.Parse(colors[1], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
					var b = float.Parse(colors[2], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
					var a = float.Parse(colors[3], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
					WedgeText.color = new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
					
					string[] wedgeColor = payout.WedgeColor.Split(':');
					var red = float.Parse(wedgeColor[0], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
					var green = float.Parse(wedgeColor[1], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
					var blue = float.Parse(wedgeColor[2], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
					var alpha = float.Parse(wedgeColor[3], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
					WedgeArt.color = new Color(red / 255.0f, green / 255.0f, blue / 255.0f, alpha / 255.0f);
					
				}
			}
			// The early return only skips the dialog sound, since everything else in this callback
			// has already run.
			if(DialogSound == null)
			{
				return;
			}

			DialogSound.gameObject.SetActive(true);
			SlotsAudioManager.Instance.Play(DialogSound, 1f, 0, -1);
		});
		
		s.AppendInterval(1.5f);

		// Then fire OnComplete
		s.AppendCallback(() =>
		                 {

			if(OnComplete != null)
			{
				OnComplete();
			}

			// Cleared after OnComplete so the next round reads fresh values.
			WheelMultiplier = 0;
			TotalSpins = 0;
		});

		s.Play();
	}
	
	/// <summary>
	/// Refreshes the credit display, resets the win display to 0, then sets it to the round total.
	/// </summary>
	private void UpdateWinUi()
	{
		Root.UI.CurrentSlotMachineUI.UpdateCredits (UserManager.Instance.User.Credits, false, true);
		Root.UI.CurrentSlotMachineUI.UpdateWin(0, true, false);
		Root.UI.CurrentSlotMachineUI.UpdateWin(TotalReward, false, false);
	}



	/// <summary>
	/// Queued by DoSpin on the last spin; finalizes the bonus with TotalReward and clears the wheel
	/// helper resources before queuing the UI, level-up and bonus-win displays.
	/// </summary>
	private void OnExitMachine()
	{
		this.FinalizeExitBonus(TotalReward, true);
		
		// Remove the wheel helper resources from the user.
		this.resetWheelHelperResources();

		// Destroy the win animation
		if (m_winAnimationToKill != null)
		{
			UnityEngine.Object.Destroy(m_winAnimationToKill);
		}

		// Update the UI with the coin count, and do a level up if needed.
		this.OperationQueue.Push(new LambdaOperation(() => this.UpdateWinUi()));
		this.OperationQueue.Push(new ShowBetButtonStateOperation(this, true));
		this.OperationQueue.Push(new ShowLevelUpOperation(this.Root.MainMachineView));
		this.OperationQueue.Push(new ShowBonusWinOperation(this.Root.MainMachineView, TotalReward));
		this.OperationQueue.Push(new ShowLevelUpOperation(this.Root.MainMachineView));

		// Try to post the score in the background
		this.OperationQueue.Push(new LambdaOperation( () =>
		{
			// Posts the round total to the tournament only when the latest result was credits.
			if (m_reward.Name == "Credits")
			{
				RTTournamentManager.Instance.TryPostResults((int)UserManager.Instance.User.BetAmount, (long)TotalReward);
			}
		}));
		this.OperationQueue.Execute(false);
	}
	
	/// <summary>
	/// Starts each activation from a clean round state.
	/// </summary>
	void OnEnable()
	{
		this.ResetWheel();
		ChangeSnapshot();
	}
}
