/*
 * Builds challenge definitions from parsed config data, which is a list of string-keyed
 * dictionaries. ParseChallenges reads each entry's Type and picks the matching subclass. Each
 * subclass constructor first runs the base constructor here, which fills the shared fields and
 * supplies defaults for optional keys. Subclasses then read their own keys and may overwrite the
 * protected fields. GetNextStartDate derives a start time from the first date-related condition.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;

using System;

using UnityEngine;

namespace Wellezo.Economy
{	
	public class Challenge
	{
		public string Key { get; private set; }
		public string Title { get; private set; }
		public string Target { get; private set; }
		public string Type { get; private set; }
		public string ChallengeName { get; private set; }
		public string Badge { get; private set; }
		public int DifficultyTier { get; private set; }
		public List<Condition> Conditions { get; set; }
		public List<Condition> VisibilityConditions { get; set; }
		public List<SpinResultCondition> SpinResultConditions { get; private set; }
		public List<double> Goals { get; private set; }
		public List<double> StartProgress { get; private set; }
		public List<Resource> Rewards { get; private set; }
		public double MilestoneInterval { get; private set; }
		public double MilestonePercent { get; private set; }
		public string[] TargetMachines { get;  protected set; }
		
		public List<double> MinBets { get; protected set; }
		public bool Repeatable { get; private set; }
		public const string DialogSeenKeyPrefix = "ChallengeDialogSeen_";
		public double CooldownTime { get; set; }
		
		/// <summary>
		/// Name, DisplayTitle, DisplayTarget and Type are required: a missing key throws
		/// KeyNotFoundException, and a present but non-string value becomes null.
		/// </summary>
		public Challenge(Dictionary<string, object> value)
		{
			Key = value["Name"] as string;
			Title = value["DisplayTitle"] as string;
			Target = value["DisplayTarget"] as string;
			Type = value["Type"] as string;
			ChallengeName = value.ContainsKey("ChallengeName") ? value["ChallengeName"] as string : string.Empty;
			Badge = value.ContainsKey("Badge") ? value["Badge"] as string : string.Empty;
			// DifficultyTier defaults to 0, and the optional strings default to empty rather than
			// null.
			DifficultyTier = value.ContainsKey("DifficultyTier") ? Convert.ToInt32(value["DifficultyTier"]) : 0;
			// Both condition lists are tagged with this challenge's Key, so Key must already be
			// set here.
			Conditions = value.ContainsKey("Conditions") ? Condition.ParseConditions(value["Conditions"] as List<object>, Key) : new List<Condition>();
			VisibilityConditions = value.ContainsKey("VisibilityConditions") ? Condition.ParseConditions(value["VisibilityConditions"] as List<object>, Key) : new List<Condition>();
			SpinResultConditions = value.ContainsKey("SpinResultConditions") ? SpinResultCondition.ParseSpinResultConditions(value["SpinResultConditions"] as List<object>) : new List<SpinResultCondition>();
			// Goals, StartProgress and MinBets each default to a single 0 when the key is missing
			// or not a List<object>; every element must convert to double.
			Goals = value.ContainsKey("Goals") && value["Goals"] is List<object> ? (value["Goals"] as List<object>).Select(Convert.ToDouble).ToList() : new List<double>{0};
			StartProgress = value.ContainsKey("StartProgress") && value["StartProgress"] is List<object> ? (value["StartProgress"] as List<object>).Select(Convert.ToDouble).ToList() : new List<double>{0};
			// With no Rewards list, the default reward is 100 Credits; each listed entry must be a
			// dictionary holding Name and Count.
			Rewards = value.ContainsKey("Rewards") && value["Rewards"] is List<object> ? (value["Rewards"] as List<object>).Select(v => {
				var d = v as Dictionary<string, object>;
				return new Resource{ Name = d["Name"] as string, Count = Convert.ToDouble(d["Count"]) };
			}).ToList() : new List<Resource> { new Resource { Name = "Credits", Count = 100 } };
			MilestoneInterval = value.ContainsKey("MilestoneInterval") ? Convert.ToDouble(value["MilestoneInterval"]) : 0;
			MilestonePercent = value.ContainsKey("MilestonePercent") ? Convert.ToDouble(value["MilestonePercent"]) : 0;
			
			// A comma-separated string such as "A, B" becomes {"A", "B"} after trimming; a
			// missing, null or empty value gives an empty array.
			string machines = value.ContainsKey("Machines") ? value["Machines"] as string : null;
			if(!string.IsNullOrEmpty(machines))
			{
				TargetMachines = machines.Split(',');
				for(int i=0; i<TargetMachines.Length; i++)
				{
					TargetMachines[i] = TargetMachines[i].Trim();
				}
			}
			else
			{
				TargetMachines = new string[0];
			}
				
			MinBets = value.ContainsKey("MinBets") && value["MinBets"] is List<object> ? (value["MinBets"] as List<object>).Select(Convert.ToDouble).ToList() : new List<double>{0};
						
			// Repeatable stays false unless given, and a given value must be a boxed bool or the
			// cast throws.
			if(value.ContainsKey("Repeatable"))
			{
				Repeatable = (bool)value["Repeatable"];
			}
		}
		
		/// <summary>
		/// Entries whose Type matches no subclass are logged and skipped, so the result can be
		/// shorter than the input; input order is kept, and a null or non-dictionary entry throws.
		/// </summary>
		public static List<Challenge> ParseChallenges(List<object> config)
		{
			List<Challenge> challenges = new List<Challenge>();
			
			foreach (object value in config)
			{
				var dict = value as Dictionary<string, object>;
				switch(dict["Type"] as string)
				{
				case(WinChallenge.ConfigKey):
					challenges.Add(new WinChallenge(dict));
					break;
				case(SpinChallenge.ConfigKey):
					challenges.Add(new SpinChallenge(dict));
					break;
				case(BigWinChallenge.ConfigKey):
					challenges.Add(new BigWinChallenge(dict));
					break;
				case(WinningsChallenge.ConfigKey):
					challenges.Add(new WinningsChallenge(dict));
					break;
				case(WinStreakChallenge.ConfigKey):
					challenges.Add(new WinStreakChallenge(dict));
					break;
				case(LoseStreakChallenge.ConfigKey):
					challenges.Add(new LoseStreakChallenge(dict));
					break;
				case(BetChallenge.ConfigKey):
					challenges.Add(new BetChallenge(dict));
					break;
				case(CollectSymbolsChallenge.ConfigKey):
					challenges.Add(new CollectSymbolsChallenge(dict));
					break;
				case(CollectHourlyChallenge.ConfigKey):
					challenges.Add(new CollectHourlyChallenge(dict));
					break;
				case (BuyCreditsChallenge.ConfigKey):
					challenges.Add(new BuyCreditsChallenge(dict));
					break;
				default:
					UnityEngine.Debug.LogError("Type not recognized: " + dict["Type"]);
					break;
				}
			}
			
			return challenges;
		}

		/// <summary>
		/// Looks at the first Conditions entry that is a date range or day-of-week condition. It
		/// returns the range's start date, or the next valid day counted from now. With neither
		/// kind of condition, it returns the current time.
		/// </summary>
		public DateTime GetNextStartDate()
		{
			foreach (Condition condition in Conditions)
			{
				if (condition is DateRangeCondition) 
				{
					DateRangeCondition dr = condition as DateRangeCondition;
					return dr.StartDate;
				}
				
				if (condition is DayOfTheWeekCondition) 
				{
					DayOfTheWeekCondition dr = condition as DayOfTheWeekCondition;
					return dr.GetNextValidDate(System.DateTime.Now);
				}
			}
			return System.DateTime.Now;
		}
	}
}
