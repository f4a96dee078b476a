/*
 * Builds condition objects from configuration and checks lists of them. ParseConditions turns each
 * config dictionary into one concrete Condition, chosen by its "Type" string, and fills in
 * defaults for keys that are left out. AreConditionsValid then ANDs the IsValid results of such a
 * list. Each condition reads live game or user state when it is checked, not when it is parsed, so
 * a parsed list can be stored and checked again later with different results.
 */
using System.Collections.Generic;
using System;
using Engine;
using UnityEngine;
using System.Linq;

public abstract class Condition
{
	public abstract bool IsValid();
	
	/// <summary>
	/// Stops at the first condition that fails, so later conditions are not evaluated. An empty
	/// list passes.
	/// </summary>
	public static bool AreConditionsValid(List<Condition> conditions)
	{
		foreach (Condition condition in conditions)
		{
			if(!condition.IsValid())
			{
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Each config entry must be a Dictionary&lt;string, object&gt; holding a "Type" key. The key
	/// argument is used only by the two cooldown-style conditions, which look up a challenge by it.
	/// An unrecognised type is logged and skipped, so the result can be shorter than the config
	/// list.
	/// </summary>
	public static List<Condition> ParseConditions(List<object> config, string key = "")
	{
		List<Condition> conditions = new List<Condition>();
		
		foreach (var d in config)
		{
			// If an entry is not a dictionary, data is null and the next indexer throws.
			var data = d as Dictionary<string, object>;
			switch (data["Type"] as string)
			{
			case SaleCondition.ConfigKey:
				conditions.Add(new SaleCondition(data["Name"] as string));
				break;
			case HasPurchasedCondition.ConfigKey:
				// "Purchased" defaults to true when absent, but a present value that is not a bool
				// becomes false. IsPayer uses the same rule for "Value".
				conditions.Add(new HasPurchasedCondition(data["Package"] as string, (data.ContainsKey("Purchased") ? (data["Purchased"] as bool?) ?? false : true)));
				break;
			case ExperimentCondition.ConfigKey:
				HashSet<int> variants = new HashSet<int>(); 
				// A "MultiVariant" list takes precedence over a single "Variant". The set drops
				// duplicates, so [1, 1, 2] becomes {1, 2}.
				if (data.ContainsKey("MultiVariant"))
				{
					var mvList = data["MultiVariant"] as List<object>;
					foreach (var mvConfig in mvList)
					{
						variants.Add(Convert.ToInt32(mvConfig));
					}
				}
				else
				{
					variants.Add(Convert.ToInt32(data["Variant"]));
				}

				bool isNetwork = data.ContainsKey("IsNetwork") && Convert.ToBoolean(data["IsNetwork"]);
				conditions.Add(new ExperimentCondition(data["Name"] as string, variants, isNetwork));
				break;
			case IsPayerCondition.ConfigKey:
				conditions.Add(new IsPayerCondition((data.ContainsKey("Value") ? (data["Value"] as bool?) ?? false : true)));
				break;
			case TotalSpend.ConfigKey:
				// Missing Min and Max become 0. The TotalSpend constructor turns any Max below 1
				// into int.MaxValue, so a missing Max means no upper bound there.
				conditions.Add(new TotalSpend(data.ContainsKey("Min") ? Convert.ToInt32(data["Min"]) : 0, data.ContainsKey("Max") ? Convert.ToInt32(data["Max"]) : 0));
				break;
			case TenureCondition.ConfigKey:
				conditions.Add(new TenureCondition(data.ContainsKey("MinDays") ? Convert.ToInt32(data["MinDays"]) : 0, data.ContainsKey("MaxDays") ? Convert.ToInt32(data["MaxDays"]) : 0));
				break;
			case LastPurchaseCondition.ConfigKey:
				conditions.Add(new LastPurchaseCondition(data.ContainsKey("MinDays") ? Convert.ToInt32(data["MinDays"]) : 0, data.ContainsKey("MaxDays") ? Convert.ToInt32(data["MaxDays"]) : 0));
				break;	
			case PlayerLevelCondition.ConfigKey:
				conditions.Add(new PlayerLevelCondition(data.ContainsKey("MinLevel") ? Convert.ToInt32(data["MinLevel"]) : 0, data.ContainsKey("MaxLevel") ? Convert.ToInt32(data["MaxLevel"]) : 0));
				break;
			case PlayerStageCondition.ConfigKey:
				conditions.Add(new PlayerStageCondition(data.ContainsKey("MinStage") ? Convert.ToInt32(data["MinStage"]) : 0, data.ContainsKey("MaxStage") ? Convert.ToInt32(data["MaxStage"]) : 0));
				break;
			case PlayerCreditsCondition.ConfigKey:
				conditions.Add(new PlayerCreditsCondition(data.ContainsKey("MinCredits") ? Convert.ToInt64(data["MinCredits"]) : 0, data.ContainsKey("MaxCredits") ? Convert.ToInt64(data["MaxCredits"]) : 0));
				break;
			case PlayerSessionStartCreditsCondition.ConfigKey:
				conditions.Add(new PlayerSessionStartCreditsCondition(data.ContainsKey("MinCredits") ? Convert.ToInt64(data["MinCredits"]) : 0, data.ContainsKey("MaxCredits") ? Convert.ToInt64(data["MaxCredits"]) : 0));
				break;
			case DayOfTheWeekCondition.ConfigKey:
				// The "Days" key itself must exist. A null or non-list value becomes an empty
				// list, and a condition with no days never passes.
				conditions.Add(new DayOfTheWeekCondition((data["Days"] as List<object>?? new List<object>()).Cast<string>()));
				break;
			case DateRangeCondition.ConfigKey:
				string startDateString = data["Start"] as string;
				string endDateString = data["End"] as string;

				// A missing or unparseable Start becomes DateTime.MaxValue, and a missing or
				// unparseable End becomes DateTime.MinValue. Either one makes the range impossible
				// to satisfy, so a bad date disables the condition instead of widening it.
				DateTime startDate; 
				if(string.IsNullOrEmpty(startDateString)) {
					startDate = DateTime.MaxValue;
				} else if(!DateTime.TryParse(startDateString, out startDate)) {
					startDate = DateTime.MaxValue;
				}

				DateTime endDate;
				if (string.IsNullOrEmpty(endDateString)) {
					endDate = DateTime.MinValue;
				} else if(!DateTime.TryParse(endDateString, out endDate)) {
					endDate = DateTime.MinValue;
				}

				conditions.Add(new DateRangeCondition (startDate, endDate));
				break;
			case MinGameVersionCondition.ConfigKey:
				conditions.Add(new MinGameVersionCondition(data["Version"] as string));
				break;
			// The "TimeLimit" type builds a CooldownCondition from "TimeLimitType". UseLocalTime
			// defaults to false here, even though the constructor's own default is true. Any other
			// type name throws and aborts the whole parse.
			case CooldownCondition.ConfigKey:
			{
				var hours = Convert.ToSingle(data["Hours"]);
					var effectCooldownString = data["TimeLimitType"] as string;
				switch (effectCooldownString)
				{
				case "Challenge":
					conditions.Add(new CooldownCondition(hours, key, data.ContainsKey("UseLocalTime") && ((data["UseLocalTime"] as bool?) ?? false), CooldownCondition.CooldownType.Challenge));
					break;
				case "Event":
					conditions.Add(new CooldownCondition(hours, key, data.ContainsKey("UseLocalTime") && ((data["UseLocalTime"] as bool?) ?? false), CooldownCondition.CooldownType.Event));
					break;
				default:
					throw new NotImplementedException("Cooldown of type: " + effectCooldownString + " is not supported.");
				}
			}
				break;
			// The literal "Cooldown" type builds a DownTimeCondition, not a CooldownCondition, and
			// reads its kind from "CooldownType".
			case "Cooldown":
			{
				var hours = Convert.ToSingle(data["Hours"]);
					var cooldownString = data["CooldownType"] as string;
				switch (cooldownString)
				{
				case "Challenge":
					conditions.Add(new DownTimeCondition(hours, key, data.ContainsKey("UseLocalTime") && ((data["UseLocalTime"] as bool?) ?? false), DownTimeCondition.DownTimeType.Challenge));
					break;
				case "Event":
					conditions.Add(new DownTimeCondition(hours, key, data.ContainsKey("UseLocalTime") && ((data["UseLocalTime"] as bool?) ?? false), DownTimeCondition.DownTimeType.Event));
					break;
				default:
					throw new NotImplementedException("Down Time of type: " + cooldownString + " is not supported.");
				}
			}
			break;
			case PurchaseCooldownCondition.ConfigKey:
				// Days, Hours and Purchases default to 0, but "Package" must be present.
				var days = data.ContainsKey("Days") ? Convert.ToSingle(data["Days"]) : 0;
				var hour = data.ContainsKey("Hours") ? Convert.ToSingle(data["Hours"]) : 0;
				var relevantPurchases = data.ContainsKey("Purchases") ? Convert.ToInt32(data["Purchases"]) : 0;
				var packageName = data["Package"] as string;
				conditions.Add(new PurchaseCooldownCondition(days, hour, relevantPurchases, packageName));
				break;
			case MinLapsedPeriodCondition.ConfigKey:
				int lapsedDays = Convert.ToInt32(data["Days"]);
				conditions.Add(new MinLapsedPeriodCondition(lapsedDays));
				break;
			case PlatformCondition.ConfigKey:
				var platformString = data.ContainsKey("Value") ? data["Value"] as string : string.Empty;
				conditions.Add(new PlatformCondition (platformString));
				break;
			case VIPTierCondition.ConfigKey:
				string tier = data["Tier"] as string;
				// "Tier" is read with as string. A numeric config value therefore becomes null,
				// and int.Parse throws. VIPRange follows the same rule for Lower and Upper.
				conditions.Add(new VIPTierCondition(int.Parse(tier)));
				break;
			case VIPRangeCondition.ConfigKey:
				string lower = data["Lower"] as string;
				string upper = data["Upper"] as string;
				conditions.Add(new VIPRangeCondition(int.Parse(lower), int.Parse(upper)));
				break;
			case NetworkStatsCondition.ConfigKey:
			{
				// The game name is lowercased. When it is missing or empty it becomes "network",
				// which NetworkStatsCondition treats as the network-wide totals.
				var gameName = data.ContainsKey("Name") ? data["Name"] as string : string.Empty;		
				gameName = !string.IsNullOrEmpty(gameName) ? gameName.ToLower() : "network";												
				var property = data["Property"] as string;
				// A Max of 0 (the default) is turned into int.MaxValue by the
				// NetworkStatsCondition constructor, so it means no upper bound.
				var min = data.ContainsKey("Min") ? Convert.ToSingle(data["Min"]) : 0;
				var max = data.ContainsKey("Max") ? Convert.ToSingle(data["Max"]) : 0;
				conditions.Add(new NetworkStatsCondition(gameName, property, min, max));
				break;
			}
			case PlaysGameCondition.ConfigKey:
			{
				var gameName = data.ContainsKey("Name") ? data["Name"] as string : string.Empty;		
				gameName = !string.IsNullOrEmpty(gameName) ? gameName.ToLower() : "network";										
				// "Played" defaults to true, so a bare entry requires that the game has been
				// played.
				var played = data.ContainsKey("Played") ? (data["Played"] as bool?) ?? false : true;				
				conditions.Add(new PlaysGameCondition(gameName, played));
				break;
			}
			case GameCondition.ConfigKey:
			{
				// Unlike the two cases above, an empty name stays empty instead of becoming
				// "network".
				var gameName = data.ContainsKey("Name") ? data["Name"] as string : string.Empty;		
				if(!string.IsNullOrEmpty(gameName)){
					gameName = gameName.ToLower();		
				}
				conditions.Add(new GameCondition(gameName));
				break;
			}
			case GenderCondition.ConfigKey:
			{
				var gender = data.ContainsKey("Gender") ? data["Gender"] as string : string.Empty;		
				var includeUnknown = data.ContainsKey("IncludeUnknown") && Convert.ToBoolean(data["IncludeUnknown"]);			
				conditions.Add(new GenderCondition(gender, includeUnknown));
				break;
			}
			case FeatureEventActiveCondition.ConfigKey:
			{
				var featureName = data.ContainsKey("FeatureName") ? data["FeatureName"] as string : string.Empty;		
				// "Value" defaults to true, meaning the feature event must be active.
				var value = data.ContainsKey("Value") ? Convert.ToBoolean(data["Value"]) : true;
				conditions.Add(new FeatureEventActiveCondition(featureName, value));
				break;
			}
			case HasSeenPromotionEventsCondition.ConfigKey:
			{
				// "PromoEventNames" must be present and must be a list. Items that are not strings
				// are added as null.
				var promoEventNames = data["PromoEventNames"] as List<object>;
				List<string> convertedPromoEventKeys = new List<string>(); 
				var value = data.ContainsKey("Value") ? Convert.ToBoolean(data["Value"]) : true;
				foreach (var promoEventName in promoEventNames)
				{
					string convertedPromoEventKey = promoEventName as string;
					convertedPromoEventKeys.Add(convertedPromoEventKey);
				}
			
				conditions.Add(new HasSeenPromotionEventsCondition(convertedPromoEventKeys, value));
				break;
			}
			case ChurnCondition.ConfigKey:
                // Defaults of 0 and 1 cover the full probability range.
                double minChurn = data.ContainsKey("MinChurn") ? Convert.ToDouble(data["MinChurn"]) : 0;
                double maxChurn = data.ContainsKey("MaxChurn") ? Convert.ToDouble(data["MaxChurn"]) : 1;
                conditions.Add(new ChurnCondition(minChurn, maxChurn));
                break;
            case WalletThresholdCondition.ConfigKey:
                double minRelativeWallet = data.ContainsKey("MinWallet") ? Convert.ToDouble(data["MinWallet"]) : 0;
                // A missing MaxWallet becomes Double.MaxValue, so the ratio then has no upper
                // bound.
                double maxRelativeWallet = data.ContainsKey("MaxWallet") ? Convert.ToDouble(data["MaxWallet"]) : Double.MaxValue;
                conditions.Add(new WalletThresholdCondition(minRelativeWallet, maxRelativeWallet));
                break;
			default:
				Debug.LogError("Type not recognized: " + data["Type"]);
				break;
			}
		}
		
		return conditions;
	}
}
