/*
 * One sweepstakes read from a config dictionary, active from its start date inclusive to its end
 * date exclusive.
 */
using System;
using System.Collections.Generic;

public class SweepstakesEvent
{
	public string Key { get; private set; }
	public string InfoUrl { get; private set; }
	public DateTime StartDate { get; private set; }
	public DateTime EndDate { get; private set; }
	public double EntriesPerDollar { get; private set; }
	public string NotifTitle { get; private set; }
	public string NotifSubtitle { get; private set; }

	/// <summary>
	/// Key, Start and End must be present, because a missing key throws, and Start and End must
	/// parse as dates; other keys default to empty text or to 1 entry per dollar.
	/// </summary>
	public static SweepstakesEvent BuildFromConfig(Dictionary<string, object> config)
	{
		return new SweepstakesEvent
		{
			Key = config["Key"] as string,
			InfoUrl = config.ContainsKey("InfoUrl") ? config["InfoUrl"] as string : string.Empty,
			StartDate = DateTime.Parse(config["Start"] as string),
			EndDate = DateTime.Parse(config["End"] as string),
			EntriesPerDollar = config.ContainsKey("EntriesPerDollar") ? Convert.ToDouble(config["EntriesPerDollar"]) : 1d,
			NotifTitle = config.ContainsKey("NotifTitle") ? config["NotifTitle"] as string : string.Empty,
			NotifSubtitle = config.ContainsKey("NotifSubtitle") ? config["NotifSubtitle"] as string : string.Empty
		};
	}

	/// <summary>
	/// For example, an event ending at midnight is no longer active at midnight.
	/// </summary>
	public bool IsActive(DateTime now)
	{
		return StartDate <= now && now < EndDate;
	}
}
