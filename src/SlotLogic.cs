/*
 * Builds and holds a slot's machines, with the primary from the slot config and the secondaries
 * from their own configs, and tracks which one is current. Spin plays the current machine, with a
 * remote seed when one is configured, records the spin, may add a bonus feature drop, charges
 * free-spin costs, then makes current the first secondary that can spin on a non-credit resource,
 * or else the primary. AdjustBet moves the user's bet along the bets open at their level and
 * reports the change through one of two events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

public class SlotLogic
{
	public SlotLogic(SimpleMachineRoot root, SlotConfig config, List<MachineConfig> secondaryConfigs)
	{
		Root = root;
		Config = config;
		PrimaryMachine = CreateMachine(config);
		// A config that CreateMachine cannot resolve gives a null entry, which GetValidMachine
		// skips.
		SecondaryMachines = secondaryConfigs.ConvertAll(CreateMachine);
		CurrentMachine = PrimaryMachine;
	}

	/// <summary>
	/// The arguments are the previous bet, the new bet, whether a lower bet exists and whether a
	/// higher one exists.
	/// </summary>
	public event Action<double, double, bool, bool> OnBetChange;
	public event Action<double, double, bool, bool> OnBetChangedAutomatically;

	public SimpleMachineRoot Root { get; private set; }
	public SlotConfig Config { get; private set; }
	public ISlotMachine PrimaryMachine { get; private set; }
	public List<ISlotMachine> SecondaryMachines { get; private set; }
	public ISlotMachine CurrentMachine { get; set; }
	public bool FreeSpin { get; set; }

	private static User User
	{
		get { return UserManager.Instance.User; }
	}

	public static void PrespinSetup(SlotConfig config, SpinOptions options)
	{
		MachineSeedVariant variant = RemoteSeedConfig.GetSeedVariant(UserManager.Instance);
		uint[] seeds = variant != null && config != null ? variant.GetFeatureSeeds(config.Name, "Spin") : null;
		if (seeds != null && seeds.Length > 0)
		{
			// One of the variant's seeds is picked at random to seed this spin's PRNG.
			options.PRNG = new Random((int)seeds[UnityEngine.Random.Range(0, seeds.Length)]);
		}
	}

	public static void PostSpinSetup(SlotConfig config, SpinOptions options)
	{
		if (options.PRNG != null)
		{
			// A seed use is counted only when PrespinSetup actually applied a seed.
			RemoteSeedConfig.IncrementSeedUse();
		}
	}

	// Whether the spins are the free spins of a secondary machine (the FreeSpin flag makes the primary machine's spins free instead).
	public bool IsInFreeSpin()
	{
		return (CurrentMachine != PrimaryMachine && CurrentMachine.GetMachineIdentifier() == MachineConfig.MACHINE_TYPE_FREE_SPIN);
	}

	public bool CanSpin()
	{
		// In free spin mode the machine's own check against the bet and the user is skipped.
		return FreeSpin || CurrentMachine.CanSpin(User.BetAmount, User);
	}

	public ISlotMachine GetValidMachine(double betAmount)
	{
		foreach (ISlotMachine machine in SecondaryMachines)
		{
			// Machines that spend credits are passed over; the first, in list order, that can spin
			// on its own resource takes play over from the primary.
			if (machine != null && machine.GetBetResourceName() != "Credits" && machine.CanSpin(betAmount, User))
			{
				return machine;
			}
		}
		return PrimaryMachine;
	}

	public ISlotMachine DecideCurrentMachine(double betAmount)
	{
		return GetValidMachine(betAmount);
	}

	public List<Bet> GetValidBets()
	{
		if (Config.Bets != null && Config.Bets.Count > 0)
		{
			// The slot's own bet list wins over the level bets, minus the bets whose level is
			// above the user's.
			return Config.Bets.Where(b => ConfigManager.Instance.BetLevel(b) <= User.Level.LevelNum).ToList();
		}
		return ConfigManager.Instance.GetBetsForLevel(User.Level.LevelNum, Config.Name);
	}

	public void AdjustBet(int direction, double target, bool maxBet, bool userInitiated)
	{
		List<Bet> bets = GetValidBets();
		if (bets == null || bets.Count == 0)
		{
			return;
		}
		double previous = User.BetAmount;
		double current = target > 0 ? target : previous;
		int index = 0;
		// The index ends on the highest bet not above current: with bets 1, 5 and 10 and a current
		// of 7 it is 1, so +1 gives 10 and -1 gives 1; a current below every bet leaves index 0.
		for (int i = 0; i < bets.Count && bets[i].BetAmount <= current; i++)
		{
			index = i;
		}
		if (maxBet)
		{
			// Max bet jumps to the end that direction points to, with zero counting as up.
			index = direction >= 0 ? bets.Count - 1 : 0;
		}
		else
		{
			index = Math.Max(0, Math.Min(bets.Count - 1, index + direction));
		}
		User.BetAmount = bets[index].BetAmount;
		// User changes and automatic changes reach different listeners.
		Action<double, double, bool, bool> handler = userInitiated ? OnBetChange : OnBetChangedAutomatically;
		if (handler != null)
		{
			handler(previous, User.BetAmount, index > 0, index < bets.Count - 1);
		}
	}

	public FeatureActionResult Spin()
	{
		ISlotMachine machine = CurrentMachine;
		// Under the experiment the mastery level is read before and after the spin, so
		// UpdatedMastery marks a change in level.
		bool mastery = UserManager.Instance.GetExperiment("MachineMastery") != 0;
		int masteryBefore = mastery ? UserManager.Instance.GetMasteryLevelForMachine(Config.Name).Level : 0;
		SpinOptions options = new SpinOptions();
		PrespinSetup(Config, options);
		Spin spin = machine.Spin(User.BetAmount, User, options);
		// The spin counts in the running tournament of its bet's bracket.
		User.RecordSpin(TournamentManager.GenerateTournamentName(), spin.BetAmount, spin.GetCreditsAwarded(), spin.GetCreditsAwarded() >= Config.BigWinThreshold * spin.BetAmount);
		PostSpinSetup(Config, options);
		// The machine's bonus feature event (a promotion's modifier): it drops on a spin at its drop rate, and a drop is won at its hit rate.
		BaseBonusFeatureModifier bonus = GameEventManager.Instance.GetActiveBonusMachineEvent(Config.Name, machine == PrimaryMachine);
		// With DropRate 0.1 and HitRate 0.5, about one spin in ten gets the feature, and half of
		// those win it while the rest only drop it.
		if (bonus != null && UnityEngine.Random.value < bonus.DropRate)
		{
			(UnityEngine.Random.value < bonus.HitRate ? spin.Result.ActiveFeaturesWon : spin.Result.ActiveFeaturesDropped).Add(new BasicDropBonusFeature { Key = bonus.FeatureName });
		}
		// In free spin mode the spin's cost resource is taken here by adding its negated count.
		if (FreeSpin && spin.Result.SpinCost != null)
		{
			User.UpdateResource(new Resource { Name = spin.Result.SpinCost.Name, Count = -spin.Result.SpinCost.Count });
		}
		FeatureActionResult result = new FeatureActionResult
		{
			Spin = spin,
			PrimaryMachine = PrimaryMachine,
			PreviousMachine = machine,
			IsPrimaryMachine = machine == PrimaryMachine
		};
		if (mastery)
		{
			result.NewMasteryLevel = UserManager.Instance.GetMasteryLevelForMachine(Config.Name);
			result.UpdatedMastery = result.NewMasteryLevel.Level != masteryBefore;
		}
		// The next machine is chosen after the spin, so a spin that makes a secondary playable
		// moves the next spin to it; ChangedMachine stays null when nothing changes.
		ISlotMachine next = DecideCurrentMachine(User.BetAmount);
		if (next != machine)
		{
			result.ChangedMachine = next;
			CurrentMachine = next;
		}
		return result;
	}

	private static ISlotMachine CreateMachine(MachineConfig config)
	{
		if (config == null)
		{
			return null;
		}
		if (config is SingleLineSlotConfig)
		{
			return new SingleLineSlotMachine((SingleLineSlotConfig)config, null);
		}
		if (config is SlotConfig)
		{
			return new SlotMachine((SlotConfig)config, null, null);
		}
		// Other configs map to a type by name: "PickBonusConfig" gives "PickBonus", tried as
		// "PickBonusBonusMachine" and then "PickBonusMachine", whose constructor takes the config;
		// no match returns null.
		string name = config.GetType().FullName;
		name = name.EndsWith("Config") ? name.Substring(0, name.Length - "Config".Length) : name;
		Type type = Type.GetType(name + "BonusMachine") ?? Type.GetType(name + "Machine");
		return type != null ? (ISlotMachine)Activator.CreateInstance(type, config) : null;
	}
}
