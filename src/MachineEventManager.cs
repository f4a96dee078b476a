/*
 * A lazily created singleton that maps machine names to machine events read from config. It routes
 * each machine's bets, resource drops, spin wins and bonus rounds to that machine's event, but
 * only while the feature is enabled and the event reports itself active. ParseConfig fills the map
 * and Init hands the events the user and UI. Every lookup re-inits the event with the user before
 * asking whether it is active. A bonus runs from the pre-bonus dialog either into GameLogic's own
 * transition or into a bonus game built here. When that game completes it pays credits, clears the
 * event's resource and shows a win dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using UnityEngine;

public class MachineEventManager
{
	private static MachineEventManager instance;
	/// <summary>
	/// Holds one MachineEvent per machine name; a machine listed by two events keeps the later one.
	/// </summary>
	private readonly Dictionary<string, MachineEvent> Events = new Dictionary<string, MachineEvent>();
	private bool Enabled;
	private User User;
	private UILogic UI;

	public static MachineEventManager Instance
	{
		get { return instance ?? (instance = new MachineEventManager()); }
	}

	/// <summary>
	/// Returns the value when it is present and non-null, and otherwise the default, with an
	/// optional warning. With no default, a missing key throws, so a null default marks a required
	/// key.
	/// </summary>
	public static object TryToLoadConfig(Dictionary<string, object> config, string key, object defaultValue = null, bool warn = true)
	{
		object value;
		if (config != null && config.TryGetValue(key, out value) && value != null)
		{
			return value;
		}
		if (defaultValue == null)
		{
			throw new MachineEventException("Missing machine event config value: " + key);
		}
		if (warn)
		{
			Debug.LogWarning("Machine event config value " + key + " missing, using " + defaultValue);
		}
		return defaultValue;
	}

	public void ParseConfig(Dictionary<string, object> config)
	{
		Events.Clear();
		// Enabled defaults to true and Events to an empty list, neither with a warning.
		Enabled = Convert.ToBoolean(TryToLoadConfig(config, "Enabled", true, false));
		foreach (Dictionary<string, object> eventConfig in ((List<object>)TryToLoadConfig(config, "Events", new List<object>(), false)).Cast<Dictionary<string, object>>())
		{
			// Metadata and Machines are required, and a missing one throws MachineEventException.
			// By then the map has already been cleared.
			MachineEventMetadata metadata = new MachineEventMetadata((Dictionary<string, object>)TryToLoadConfig(eventConfig, "Metadata"));
			foreach (object machine in (List<object>)TryToLoadConfig(eventConfig, "Machines"))
			{
				// Each machine gets its own MachineEvent with cloned metadata, so machines don't
				// share metadata. User is whatever Init last set, and it is null before the first
				// Init.
				Events[(string)machine] = new MachineEvent(User, metadata.Clone(), eventConfig);
			}
		}
	}

	public void Init(User user, UILogic ui)
	{
		User = user;
		UI = ui;
		// Events parsed after this call are not inited here, but each lookup in
		// GetActiveEventForMachine inits its event anyway.
		foreach (MachineEvent machineEvent in Events.Values)
		{
			machineEvent.Init(user);
		}
	}

	public bool IsFeatureEnabled()
	{
		return Enabled && Events.Count > 0;
	}

	public MachineEvent GetActiveEventForMachine(string machineName)
	{
		MachineEvent machineEvent;
		if (!IsFeatureEnabled() || machineName == null || !Events.TryGetValue(machineName, out machineEvent))
		{
			return null;
		}
		// Falls back to UserManager's user when Init hasn't supplied one.
		machineEvent.Init(User ?? UserManager.Instance.User);
		return machineEvent.IsActive() ? machineEvent : null;
	}

	public void LoadMachineEvent(string machineName)
	{
		MachineEvent machineEvent = GetActiveEventForMachine(machineName);
		if (machineEvent != null)
		{
			machineEvent.StartRound();
		}
	}

	public void AttemptBet(string machineName, double bet)
	{
		MachineEvent machineEvent = GetActiveEventForMachine(machineName);
		if (machineEvent != null)
		{
			machineEvent.AttemptBet(bet);
		}
	}

	public Winning GetMachineEventResourceWinning(string machineName, double bet, System.Random rand)
	{
		MachineEvent machineEvent = GetActiveEventForMachine(machineName);
		return machineEvent != null ? machineEvent.GetResourceWinning(bet, rand) : null;
	}

	public void SpinWin(string machineName, SpinResult result, bool resourceDropped)
	{
		// Nothing happens without a classic machine UI or an active event. A dropped resource
		// plays the doober, and otherwise the whole event UI is refreshed.
		ClassicMachineSpecificUI machineUI = UI != null ? UI.CurrentSlotMachineUI as ClassicMachineSpecificUI : null;
		if (machineUI == null || GetActiveEventForMachine(machineName) == null)
		{
			return;
		}
		if (resourceDropped)
		{
			machineUI.TriggerMachineEventResourceDoober();
		}
		else
		{
			machineUI.UpdateMachineEventUIAll();
		}
	}

	public bool TriggerBonusAttempt(string machineName, Action onNoBonus = null)
	{
		MachineEvent machineEvent = GetActiveEventForMachine(machineName);
		// The bonus needs every trigger fired for the round's check and a UI to show the dialog.
		// Otherwise onNoBonus runs and the method returns false.
		if (machineEvent == null || !machineEvent.Metadata.AllTriggersFired(machineEvent.CheckRound()) || UI == null)
		{
			if (onNoBonus != null)
			{
				onNoBonus();
			}
			return false;
		}
		// The dialog is queued rather than shown at once, and its continuation runs when the
		// player goes on to the bonus.
		MachineEventPreBonusDialog dialog = UI.DialogManager.CreateDialog<MachineEventPreBonusDialog>(MachineEventPreBonusDialog.PREFAB_NAME, "DialogPrefabs/");
		dialog.Init(machineEvent, () =>
		{
			// A simple machine has no GameLogic to slide the bonus in: the bonus game plays over the machine and goes when it ends.
			if (UI.Game != null)
			{
				UI.Game.TransitionMachineEvent();
				return;
			}
			// Declared before it is assigned, so the completion lambda can destroy the very bonus
			// game it belongs to.
			MainMachineEventBonusMachine bonus = null;
			bonus = CreateMachineEventBonusGame(machineName, () =>
			{
				UnityEngine.Object.Destroy(bonus.gameObject);
				UI.CurrentSlotMachineUI.UpdateCredits((User ?? UserManager.Instance.User).Credits, true);
			});
		});
		UI.DialogManager.Queue(dialog);
		return true;
	}

	public void ShowInfoDialogForMachine(string machineName)
	{
		MachineEvent machineEvent = GetActiveEventForMachine(machineName);
		if (machineEvent == null || UI == null)
		{
			return;
		}
		MachineEventInfoDialog dialog = UI.DialogManager.CreateDialog<MachineEventInfoDialog>(MachineEventInfoDialog.PREFAB_NAME, "DialogPrefabs/");
		dialog.Init(machineEvent);
		UI.DialogManager.Queue(dialog);
	}

	public List<double> GetPossibleBetsForCurrentMachine()
	{
		// Bets come from GameLogic when there is one, and from the simple machine's logic
		// otherwise.
		List<Bet> bets = UI.Game != null ? UI.Game.GetPossibleBets() : UI.SimpleRoot.Logic.GetValidBets();
		return bets.Select(bet => bet.BetAmount).ToList();
	}

	public void UpdateBetForCurrentMachine(double bet)
	{
		if (UI.Game != null)
		{
			UI.Game.UISetBet(bet);
			return;
		}
		UI.SimpleRoot.Logic.AdjustBet(0, bet, false, true);
	}

	public MainMachineEventBonusMachine CreateMachineEventBonusGame(string machineName, Action onComplete)
	{
		MachineEvent machineEvent = GetActiveEventForMachine(machineName);
		GameObject prefab = machineEvent != null ? machineEvent.GetMainPrefab() : null;
		if (prefab == null)
		{
			return null;
		}
		GameObject main = UnityEngine.Object.Instantiate(prefab);
		MainMachineEventBonusMachine bonus = main.GetComponent<MainMachineEventBonusMachine>() ?? main.AddComponent<MainMachineEventBonusMachine>();
		object raffle;
		// When the round has raffle data, its winnings are copied into a new list for the bonus
		// game.
		if (machineEvent.RoundData().TryGetValue(RaffleEventTrigger.TRIGGER_TYPE, out raffle))
		{
			bonus.Winnings = new List<double>(((RaffleEventTrigger.RaffleData)raffle).Winnings);
		}
		bonus.Sound = machineEvent.PlaySound;
		// The game reports a multiplier, and the win is that multiplier times the event's average
		// bet, rounded down: 1.25 × 333 = 416.25 pays 416.
		bonus.Completed = multiplier => CompleteBonusGame(machineEvent, Math.Floor(multiplier * machineEvent.AverageBet), onComplete);
		machineEvent.PlaySound(MachineEventSound.BONUS_MUSIC);
		GameObject childPrefab = machineEvent.GetChildPrefab();
		// Without a child prefab, an empty object named after the metadata's MachineClass takes
		// its place. If the object lacks a component of that class, a BaseMachineEventBonusMachine
		// is added.
		GameObject child = childPrefab != null ? UnityEngine.Object.Instantiate(childPrefab) : new GameObject(machineEvent.Metadata.MachineClass);
		child.transform.parent = main.transform;
		if (child.GetComponent(machineEvent.Metadata.MachineClass) == null)
		{
			child.AddComponent<BaseMachineEventBonusMachine>();
		}
		machineEvent.GetChildMachine(bonus, child);
		return bonus;
	}

	private void CompleteBonusGame(MachineEvent machineEvent, double win, Action onComplete)
	{
		// The raffle pays once for its tickets: they go with the prize.
		(User ?? UserManager.Instance.User).UpdateResource(new Resource { Name = "Credits", Count = win });
		(User ?? UserManager.Instance.User).SetResource(machineEvent.ResourceName, 0);
		// The event learns that the bonus is complete before the caller's onComplete runs.
		Action finish = () =>
		{
			machineEvent.OnBonusGameComplete();
			if (onComplete != null)
			{
				onComplete();
			}
		};
		// Without a UI, finish runs at once. Otherwise it runs through the win dialog, which shows
		// the same win that was just paid.
		if (UI == null)
		{
			finish();
			return;
		}
		MachineEventWinDialog dialog = UI.DialogManager.CreateDialog<MachineEventWinDialog>(MachineEventWinDialog.PREFAB_NAME, "DialogPrefabs/");
		dialog.Init(machineEvent, win, finish);
		UI.DialogManager.Queue(dialog);
	}
}
