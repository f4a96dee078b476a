/*
 * Raffle trigger that rolls for prizes as an event's resource count grows. Each newly reached
 * count that appears in the win table gets one roll against its chance. A win then draws a
 * multiplier from the multiplier table. Results accumulate in Data until TriggerStart resets them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class RaffleEventTrigger : MachineEventTrigger {

	public struct RaffleData {
		public int Total;
		public List<double> Winnings;
		public List<double> AllWinnings;

		public RaffleData(int total, List<double> winnings, List<double> allWinnings) {
			Total = total;
			Winnings = winnings;
			AllWinnings = allWinnings;
		}
	}

	public const string TRIGGER_TYPE = "Raffle";

	private System.Random Rand;
	private RaffleData Data;
	private int MaxWins;
	private Dictionary<int, double> WinTable;
	private Dictionary<int, double> MultiplierTable;

	public RaffleEventTrigger(MachineEventTriggerSeverity severity) : base(severity) {
		Reset();
	}

	public RaffleEventTrigger(MachineEventTriggerSeverity severity, Dictionary<string, object> metaConfig) : base(severity) {
		// Table values are fractions scaled by 100 to match rolls of 0 to 99; e.g. 0.25 becomes
		// 25, so a roll below 25 wins 25 times in 100.
		MaxWins = Convert.ToInt32(MachineEventManager.TryToLoadConfig(metaConfig, "MaxWins", null));
		WinTable = new Dictionary<int, double>();
		Dictionary<string, object> winTableConfig = (Dictionary<string, object>)MachineEventManager.TryToLoadConfig(metaConfig, "WinTable", null);
		foreach (var win in winTableConfig) {
			WinTable.Add(Convert.ToInt32(win.Key), Convert.ToDouble(win.Value) * 100);
		}
		MultiplierTable = new Dictionary<int, double>();
		Dictionary<string, object> multiplierTable = (Dictionary<string, object>)MachineEventManager.TryToLoadConfig(metaConfig, "MultiplierTable", null);
		foreach (var win in multiplierTable) {
			MultiplierTable.Add(Convert.ToInt32(win.Key), Convert.ToDouble(win.Value) * 100);
		}
		Reset();
	}

	public override string Identifier() {
		return TRIGGER_TYPE;
	}

	public override bool TriggerStart(DateTime startTime) {
		Reset();
		return true;
	}

	/// <summary>
	/// Each count from the previous Total up to ResourceCount - 1 is rolled once. E.g. going from 3
	/// to 6 rolls indices 3, 4 and 5, then Total becomes 6. No wins are added once Winnings reaches
	/// MaxWins.
	/// </summary>
	public override bool TriggerCheck(MachineEvent machineEvent) {
		if (machineEvent.ResourceCount > Data.Total) {
			for (int i = Data.Total; i < machineEvent.ResourceCount; i++) {
				int win = Rand.Next(0, 100);
				if (WinTable.ContainsKey(i) && win < WinTable[i] && Data.Winnings.Count < MaxWins) {
					foreach (var enumData in MultiplierTable) {
						int multRand = Rand.Next(0, 100);
						// Multipliers are tried in the dictionary's enumeration order, each with
						// its own roll. The first that passes is added; if none passes, the win
						// yields nothing.
						if (multRand <= enumData.Value) {
							double multiplier = Convert.ToDouble(enumData.Key);
							Data.Winnings.Add(multiplier);
							break;
						}
					}
				}
			}

			Data.Total = machineEvent.ResourceCount;
		}
		// Stays true once any multiplier has been won, until the next Reset.
		return Data.Winnings.Count > 0;
	}

	public override string TriggerStatus() {
		return string.Empty;
	}

	public override object TriggerData() {
		return Data;
	}
	
	/// <summary>
	/// The clone shares the same table dictionaries. Its constructor ran Reset before
	/// MultiplierTable was assigned, so its AllWinnings is empty until TriggerStart resets it.
	/// </summary>
	public override MachineEventTrigger Clone() {
		MachineEventTrigger copy = new RaffleEventTrigger(this.Severity) {
			MaxWins = this.MaxWins,
            WinTable = this.WinTable,
            MultiplierTable = this.MultiplierTable
		};
		return copy;
	}

	private void Reset() {
		Rand = new System.Random();
		// AllWinnings lists every possible multiplier, as doubles.
		Data = new RaffleData(0, new List<double>(), MultiplierTable != null ? MultiplierTable.Keys.Select(x => Convert.ToDouble(x)).ToList() : new List<double>());
	}
}
