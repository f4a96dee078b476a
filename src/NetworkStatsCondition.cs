using System;
using Talvirio.Api;

/// <summary>
/// Reads one statistic for one game, or for the whole network, from RocketNetwork and checks it
/// against Min and Max inclusive.
/// </summary>
public class NetworkStatsCondition : Condition
{
	public const string ConfigKey = "NetworkStats";
	public NetworkStatsCondition(string gameName, string property, float min, float max)
	{
		GameName = gameName;
		Property = property;
		Min = min;
		Max = max;
		// A Max below 1 means no upper bound. For example, Min 100 with Max 0 accepts 100 through
		// int.MaxValue.
		if (Max < 1)
		{
			Max = int.MaxValue;
		}
	}

	public string GameName {
		get;
		private set;
	}

	public string Property {
		get;
		private set;
	}
	
	public float Min {
		get;
		private set;
	}
	
	public float Max {
		get;
		private set;
	}
	
	public override bool IsValid()
	{
		// The name "network" selects the aggregate data. Any other name is looked up per game, and
		// a null result fails the condition.
		NetworkGameData gameData = GameName == "network" ? Talvirio.RocketNetwork.NetworkData : Talvirio.RocketNetwork.GetGameData (GameName);
		
		if(gameData == null || string.IsNullOrEmpty(Property)) {
			return false;
		}

		float value;
		// Property names are case-insensitive. An unknown property fails rather than throwing.
		switch (Property.ToLower()) {
		case "totalspend":
			value = gameData.TotalSpend;
			break;
		case "viptier":
			value = gameData.VipTier;
			break;
		case "level":
			value = gameData.Level;
			break;
		default:
			return false;
		}
		
		return value >= Min && value <= Max;
	}
}
