/*
 * Base class for missions read from config dictionaries. ParseMissions picks the subclass from
 * each entry's "Type", and the shared constructor reads the fields every mission has. "Type" and
 * "Machine" are read through the dictionary indexer, so an entry missing either key throws; every
 * other key is optional.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

public abstract class Mission
{
	protected Mission(Dictionary<string, object> data, Stage stage)
	{
		Stage = stage;
		Type = data["Type"] as string;
		// Without a "Key", one is built from the stage ID, type and machine: stage 4, "Spin" and
		// "Reels" give "4_Spin_Reels". A null stage uses 0.
		Key = data.ContainsKey("Key") ? data["Key"] as string : string.Format("{0}_{1}_{2}", stage != null ? stage.ID : 0, Type, data["Machine"]);
		Machine = data["Machine"] as string;
		Goal = data.ContainsKey("Goal") ? Convert.ToDouble(data["Goal"]) : 0;
		SpinLimit = data.ContainsKey("SpinLimit") ? Convert.ToInt32(data["SpinLimit"]) : 0;
		// TimeLimit is given in seconds. When absent, Goal, SpinLimit and TimeLimit are zero, and
		// Bets is null unless "Bets" is a list.
		TimeLimit = data.ContainsKey("TimeLimit") ? TimeSpan.FromSeconds(Convert.ToDouble(data["TimeLimit"])) : TimeSpan.Zero;
		Bets = data.ContainsKey("Bets") && data["Bets"] is List<object> bets ? bets.Select(b => new Bet { BetAmount = Convert.ToDouble(b) }).ToList() : null;
		// Key is set before this line because the conditions are parsed with it.
		Conditions = data.ContainsKey("Conditions") && data["Conditions"] is List<object> conditions ? Condition.ParseConditions(conditions, Key) : new List<Condition>();
	}

	public string Key { get; private set; }
	public string Type { get; private set; }
	public string Machine { get; private set; }
	public double Goal { get; private set; }
	public int SpinLimit { get; private set; }
	public TimeSpan TimeLimit { get; private set; }
	public Stage Stage { get; private set; }
	public List<Bet> Bets { get; private set; }
	public List<Condition> Conditions { get; private set; }

	public static List<Mission> ParseMissions(List<object> config, Stage stage)
	{
		List<Mission> missions = new List<Mission>();
		foreach (object entry in config)
		{
			Dictionary<string, object> data = entry as Dictionary<string, object>;
			switch (data["Type"] as string)
			{
			case "Spin":
				missions.Add(new SpinMission(data, stage));
				break;
			case "WinCredits":
				missions.Add(new WinCreditsMission(data, stage));
				break;
			case "MaxBet":
				missions.Add(new MaxBetMission(data, stage));
				break;
			case "FreeMaxBet":
				missions.Add(new FreeMaxBetMission(data, stage));
				break;
			case "CollectSymbols":
				missions.Add(new CollectSymbolsMission(data, stage));
				break;
			case "BreakChains":
				missions.Add(new BreakChainsMission(data, stage));
				break;
			default:
				// Entries of an unknown type are logged and left out; the others keep their config
				// order.
				UnityEngine.Debug.LogWarning("Unknown mission type: " + data["Type"]);
				break;
			}
		}
		return missions;
	}
}
