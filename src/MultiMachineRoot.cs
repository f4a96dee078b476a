using System.Collections.Generic;
using System.IO;
using System.Linq;
using Engine;
using UnityEngine;

// The root of a multi-game machine: the single-line machines that its MultiMachineConfig names, each shown on its own
// view (MachineViews, the first the main one), played together by MultiGameLogic with the bottom bar's spin and bet buttons.
public class MultiMachineRoot : SimpleMachineRoot
{
	public TextAsset MultiConfigAsset;
	public List<SimpleMachineView> MachineViews;

	public MultiGameLogic MultiLogic { get; private set; }
	public List<Spin> Spins { get; private set; }

	public override void Start()
	{
		UI = FindObjectOfType<UILogic>();
		User = UserManager.Instance.User;
		CFStateContainer = new CrossFeatureStateContainer();

		MultiMachineConfig config;
		using (MemoryStream stream = new MemoryStream(MultiConfigAsset.bytes))
		{
			config = new MultiMachineConfig(stream);
		}
		Sound = new SimpleSound(config.Name);
		List<SingleLineSlotConfig> configs = config.Machines.Select(LoadConfig).ToList();

		// The first machine is the logic's primary one, through which the views' operations read the machine.
		Logic = new SlotLogic(this, configs[0], new List<MachineConfig>());
		List<SingleLineSlotMachine> machines = configs.Select((c, i) => i == 0 ? (SingleLineSlotMachine)Logic.PrimaryMachine : new SingleLineSlotMachine(c, null)).ToList();
		MainMachineView = MachineViews[0];
		for (int i = 0; i < machines.Count; i++)
		{
			MachineViews[i].Init(machines[i], this);
			MachineViews[i].OnIdle = ShowTotalWin;
		}

		UI.InitMachineUI(configs[0]);
		((MultiMachineSpecificUI)UI.CurrentSlotMachineUI).NumberOfMachines = machines.Count;
		MultiLogic = new MultiGameLogic(config, machines, UI);
		MultiLogic.OnBetChange = (previous, bet, canDecrease, canIncrease) => UI.CurrentSlotMachineUI.Bet = bet;

		UI.OnUISpin_Down += SpinAll;
		UI.OnUIAddBet += AddBet;
		UI.OnUISubBet += SubBet;
		UI.OnUIMaxBet += MaxBet;
		UI.OnGotoLobby += UI_OnGotoLobby;
		UI.ActivateUI();
		UI.UIAdjustmentsAllowed = true;
		UI.CurrentSlotMachineUI.UpdateCredits(User.Credits, true);
		UI.CurrentSlotMachineUI.UpdateWin(0, false, true);
		UI.CurrentSlotMachineUI.Bet = User.BetAmount;
	}

	private void OnDisable()
	{
		if (UI != null)
		{
			UI.OnUISpin_Down -= SpinAll;
			UI.OnUIAddBet -= AddBet;
			UI.OnUISubBet -= SubBet;
			UI.OnUIMaxBet -= MaxBet;
			UI.OnGotoLobby -= UI_OnGotoLobby;
		}
	}

	private SingleLineSlotConfig LoadConfig(string name)
	{
		using (MemoryStream stream = new MemoryStream(LoadAsset<TextAsset>(name).bytes))
		{
			return new SingleLineSlotConfig(stream) { AllowDuplicateResultsForLosses = true };
		}
	}

	// Every machine spins at the bet, each on its own reels; while the last spins still show, a press skips them.
	private void SpinAll()
	{
		if (MachineViews.Any(v => !v.CanSpin()))
		{
			MachineViews.ForEach(v => v.TrySkip());
			return;
		}
		if (!MultiLogic.CanSpin())
		{
			UI.DisplayOutOfCreditsDialog();
			return;
		}
		double credits = User.Credits;
		MachineViews.ForEach(v => v.PrepForSpin());
		Spins = MultiLogic.Spin();
		UI.CurrentSlotMachineUI.UpdateCredits(credits + Spins.Sum(s => s.Result.SpinCost.Count), true);
		for (int i = 0; i < Spins.Count; i++)
		{
			ISlotMachine machine = MultiLogic.Machines[i];
			LastSpinResult = new FeatureActionResult { Spin = Spins[i], PrimaryMachine = machine, PreviousMachine = machine, IsPrimaryMachine = true, CurrentView = MachineViews[i] };
			MachineViews[i].DoSpin(LastSpinResult);
		}
	}

	// Each view shows its own machine's win; once all have shown theirs, the win meter shows what the spin won in all, and
	// the credit counter the player's credits (each view's count-up stops where its own operations end).
	private void ShowTotalWin()
	{
		if (Spins != null && MachineViews.All(v => v.CanSpin()))
		{
			UI.CurrentSlotMachineUI.UpdateWin(Spins.Sum(s => s.GetCreditsAwarded()), false, true);
			UI.CurrentSlotMachineUI.UpdateCredits(User.Credits, true);
		}
	}

	private void AddBet()
	{
		MultiLogic.AdjustBet(1);
	}

	private void SubBet()
	{
		MultiLogic.AdjustBet(-1);
	}

	private void MaxBet()
	{
		MultiLogic.AdjustBet(1, 0, true);
	}
}
