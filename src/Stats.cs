/*
 * Keeps per-user play and spending stats, plus running totals keyed by source. Each Track call
 * adds its count to the total for its key, and a key that is new starts from zero. Credit flows
 * also keep, per source, whether the latest tracked entry came from a featured machine. Generic
 * flows keep a separate table of totals for each resource name, which is created the first time
 * that name is used.
 */
using System;
using System.Collections.Generic;

public class Stats
{
	/// <summary>
	/// Stored per source; each track call replaces it, so it reflects only the latest call for that
	/// source.
	/// </summary>
	public class FlowStatParams
	{
		public bool IsFeaturedMachine { get; set; }
	}

	public DateTime? InstallDate { get; set; }
	public DateTime? LastPlayed { get; set; }
	public DateTime? LastPlayedDay { get; set; }
	public DateTime? LastPossibleSessionEnd { get; set; }
	public DateTime? LastPurchase { get; set; }
	public bool SessionDataFlushed { get; set; }
	public bool HasSpunOnceThisSession { get; set; }
	public bool PayerStatus { get; set; }
	public bool PayerStatusVerified { get; set; }
	public int PayerVerifiedCount { get; set; }
	public bool IsHighRoller { get; set; }
	public string RegisteredEmail { get; set; }
	public double FirstPurchasePrice { get; set; }
	public int? FirstPurchaseLevel { get; set; }
	public int? FirstPurchaseTenure { get; set; }
	public int TotalTransactions { get; set; }
	public double TotalSpend { get; set; }
	public double SumPurchases { get; set; }
	public int ChallengesCompleted { get; set; }
	public int SpinCount { get; set; }
	public int BetCount { get; set; }
	public double SumBets { get; set; }
	public Dictionary<string, double> CreditInflow { get; set; } = new Dictionary<string, double>();
	public Dictionary<string, double> CreditOutflow { get; set; } = new Dictionary<string, double>();
	public Dictionary<string, FlowStatParams> CreditInflowStatParams { get; set; } = new Dictionary<string, FlowStatParams>();
	public Dictionary<string, FlowStatParams> CreditOutflowStatParams { get; set; } = new Dictionary<string, FlowStatParams>();
	public Dictionary<string, double> SumWinMultipliers { get; set; } = new Dictionary<string, double>();
	public Dictionary<string, double> VIPPointInflow { get; set; } = new Dictionary<string, double>();
	/// <summary>
	/// The outer key is the resource name and the inner key is the source; Flow creates each inner
	/// table on first use.
	/// </summary>
	public Dictionary<string, Dictionary<string, double>> GenericInflow { get; set; } = new Dictionary<string, Dictionary<string, double>>();
	public Dictionary<string, Dictionary<string, double>> GenericOutflow { get; set; } = new Dictionary<string, Dictionary<string, double>>();

	public void TrackInflow(string source, double count, bool isFeaturedMachine)
	{
		Add(CreditInflow, source, count);
		// The flag is overwritten, not merged: a source tracked as featured and then as not
		// featured ends up false.
		CreditInflowStatParams[source] = new FlowStatParams { IsFeaturedMachine = isFeaturedMachine };
	}

	public void TrackOutflow(string source, double count, bool isFeaturedMachine)
	{
		Add(CreditOutflow, source, count);
		CreditOutflowStatParams[source] = new FlowStatParams { IsFeaturedMachine = isFeaturedMachine };
	}

	public void TrackGenericInflow(string resourceName, string source, double count)
	{
		Add(Flow(GenericInflow, resourceName), source, count);
	}

	public void TrackGenericOutflow(string resourceName, string source, double count)
	{
		Add(Flow(GenericOutflow, resourceName), source, count);
	}

	public void TrackWinMultiplier(string machineName, double multiplier)
	{
		Add(SumWinMultipliers, machineName, multiplier);
	}

	/// <summary>
	/// Returns the inner table for resourceName, adding an empty one first if none exists, so
	/// callers can add to it directly.
	/// </summary>
	private static Dictionary<string, double> Flow(Dictionary<string, Dictionary<string, double>> flows, string resourceName)
	{
		Dictionary<string, double> flow;
		if (!flows.TryGetValue(resourceName, out flow))
		{
			flow = new Dictionary<string, double>();
			flows[resourceName] = flow;
		}
		return flow;
	}

	/// <summary>
	/// TryGetValue leaves total at 0 for a missing key, so a new key starts at count; adding 5 and
	/// then 3 to the same key gives 8, and a negative count lowers the total.
	/// </summary>
	private static void Add(Dictionary<string, double> totals, string key, double count)
	{
		double total;
		totals.TryGetValue(key, out total);
		totals[key] = total + count;
	}
}
