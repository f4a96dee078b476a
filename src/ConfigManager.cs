using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.Config;
using Newtonsoft.Json.Linq;

// The parts of the remote config that the lobby and machines look up: machine bundles, the lobby layout, bets by level,
// mastery settings, cohorts and the CRM interventions offered to them.
public class ConfigManager
{
	private static ConfigManager instance;

	private readonly Dictionary<string, List<Condition>> cohorts = new Dictionary<string, List<Condition>>();
	private readonly Dictionary<Bet, int> betLevels = new Dictionary<Bet, int>();
	private List<Intervention> interventions = new List<Intervention>();
	private List<MachineMastery> masterySettings = new List<MachineMastery>();

	public static ConfigManager Instance
	{
		get { return instance ?? (instance = new ConfigManager()); }
	}

	public List<BundleDescription> Bundles { get; private set; } = new List<BundleDescription>();
	public List<LobbyItem> LobbyLayout { get; private set; } = new List<LobbyItem>();
	public List<MachineBet> MachineBets { get; private set; }
	public List<LobbyCard> RemoteLobbyCards { get; private set; } = new List<LobbyCard>();
	public string MasterEconomyExperiment { get; set; }
	public List<double> StartingCreditsVariant { get; set; }
	public BonusXPModifier InterventionXP { get; set; }

	// "Bundles": { NAME: { "Version", "LoadType", "Lobby", "ViewType", "Description" } }
	public void ParseBundles(Dictionary<string, object> bundles)
	{
		Bundles = bundles.Select(pair =>
		{
			BundleDescription bundle = JToken.FromObject(pair.Value).ToObject<BundleDescription>();
			bundle.Name = pair.Key;
			return bundle;
		}).ToList();
	}

	// "LobbyLayouts": [ LobbyItem ], in lobby order.
	public void ParseLobbyLayouts(List<object> layout)
	{
		LobbyLayout = JToken.FromObject(layout).ToObject<List<LobbyItem>>();
	}

	// "MachineBets": [ { "Names": [ machine or "Default" ], "Bets": [ { "BetAmount", "Level" } ] } ]; a bet is offered from its level on.
	public void ParseMachineBets(List<object> machineBets)
	{
		MachineBets = new List<MachineBet>();
		betLevels.Clear();
		foreach (JToken entry in JToken.FromObject(machineBets))
		{
			MachineBet machineBet = entry.ToObject<MachineBet>();
			JArray bets = entry["Bets"] as JArray;
			for (int i = 0; bets != null && i < machineBet.Bets.Count; i++)
			{
				betLevels[machineBet.Bets[i]] = bets[i].Value<int?>("Level") ?? 1;
			}
			MachineBets.Add(machineBet);
		}
	}

	// "Mastery": [ { "Name", "MasterySettings": [ { "LevelName", "Thresholds" } ] } ]
	public void ParseMachineMasteryLevels(List<object> mastery)
	{
		masterySettings = JToken.FromObject(mastery).ToObject<List<MachineMastery>>();
	}

	public List<MachineMastery> GetMachineMasterySettings()
	{
		return masterySettings;
	}

	// "Cohorts": [ { "Name", "Conditions": [ condition ] } ]
	public void ParseCohorts(List<object> cohortConfigs)
	{
		cohorts.Clear();
		foreach (Dictionary<string, object> cohort in cohortConfigs.OfType<Dictionary<string, object>>())
		{
			cohorts[cohort["Name"] as string] = cohort.ContainsKey("Conditions") ? Condition.ParseConditions(cohort["Conditions"] as List<object>, string.Empty) : new List<Condition>();
		}
	}

	// No cohort named means everyone; an unknown cohort no one.
	public bool IsValidCohort(string cohort)
	{
		List<Condition> conditions;
		return string.IsNullOrEmpty(cohort) || (cohorts.TryGetValue(cohort, out conditions) && Condition.AreConditionsValid(conditions));
	}

	// "CRM": { "Interventions": [ { "Name", "Type", "Cohort", "Priority", "DialogCooldown" (days), "XP", "Duration" (hours), "RTP", "Credits", "Sale" } ] }
	public void ParseCRM(Dictionary<string, object> crm)
	{
		interventions = new List<Intervention>();
		List<object> list = crm.ContainsKey("Interventions") ? crm["Interventions"] as List<object> : null;
		foreach (Dictionary<string, object> data in (list ?? new List<object>()).OfType<Dictionary<string, object>>())
		{
			Func<string, double> number = key => data.ContainsKey(key) ? Convert.ToDouble(data[key]) : 0;
			interventions.Add(new Intervention(data["Name"] as string, data["Type"] as string, data.ContainsKey("Cohort") ? data["Cohort"] as string : null,
				(int)number("Priority"), (int)number("DialogCooldown"), number("XP"), (int)number("Duration"), number("RTP"), number("Credits"), number("Sale")));
		}
	}

	// The valid intervention of highest priority.
	public Intervention GetActiveIntervention()
	{
		return interventions.Where(i => i.IsValid()).OrderByDescending(i => i.Priority).FirstOrDefault();
	}

	// At session start: an intervention that has run its time (or left the config) ends, and so does its bonus XP.
	public void CheckInterventionStatus()
	{
		User user = UserManager.Instance.User;
		string name;
		if (user.Strings.TryGetValue("Intervention", out name))
		{
			Intervention current = interventions.FirstOrDefault(i => i.Name == name);
			DateTime start;
			if (current == null || (user.Dates.TryGetValue("InterventionStart", out start) && DateTime.UtcNow > start + current.Duration))
			{
				user.Strings.Remove("Intervention");
				user.Dates["InterventionEnd"] = DateTime.UtcNow;
			}
			else if (current.Type == InterventionType.XP)
			{
				InterventionXP = current.XP;
			}
		}
		DateTime xpEnd;
		if (user.Dates.TryGetValue("InterventionXPEnd", out xpEnd) && DateTime.UtcNow > xpEnd)
		{
			user.Dates.Remove("InterventionXPEnd");
			InterventionXP = null;
		}
	}

	// The bets of the machine's entry (null: the "Default" entry) offered at the level.
	public List<Bet> GetBetsForLevel(int level, string machineName = null)
	{
		MachineBet machineBet = MachineBets == null ? null : MachineBets.FirstOrDefault(m => m.Names.Contains(machineName ?? "Default"));
		return machineBet == null ? new List<Bet>() : machineBet.Bets.Where(b => BetLevel(b) <= level).ToList();
	}

	// The next level above this one at which a default bet is added; 0 if none.
	public int GetLevelForNextBetIncrease(int level)
	{
		MachineBet machineBet = MachineBets == null ? null : MachineBets.FirstOrDefault(m => m.Names.Contains("Default"));
		return machineBet == null ? 0 : machineBet.Bets.Select(BetLevel).Where(l => l > level).DefaultIfEmpty(0).Min();
	}

	// Lobby cards waiting for their remote image take it once it has been downloaded.
	public void UpdateRemoteLobbyCards()
	{
		foreach (LobbyCard card in RemoteLobbyCards.Where(c => c != null && c.Bundle != null && Util.RemoteLobbyCardMap.ContainsKey(c.Bundle.Name)).ToList())
		{
			card.UpdateSprite();
			RemoteLobbyCards.Remove(card);
		}
		RemoteLobbyCards.RemoveAll(c => c == null);
	}

	// The level from which the bet is offered (1 for a bet that no config entry gives a level).
	public int BetLevel(Bet bet)
	{
		int level;
		return betLevels.TryGetValue(bet, out level) ? level : 1;
	}
}
