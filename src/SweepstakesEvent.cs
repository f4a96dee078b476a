using System;
using System.Collections.Generic;

public class SweepstakesEvent
{
	public string Key { get; set; }
	public string InfoUrl { get; set; }
	public DateTime StartDate { get; set; }
	public DateTime EndDate { get; set; }
	public double EntriesPerDollar { get; set; }

	public static SweepstakesEvent BuildFromConfig(Dictionary<string, object> config)
	{
		return new SweepstakesEvent
		{
			Key = config["Key"] as string,
			InfoUrl = config.ContainsKey("InfoUrl") ? config["InfoUrl"] as string : null,
			StartDate = Convert.ToDateTime(config["StartDate"]).ToUniversalTime(),
			EndDate = Convert.ToDateTime(config["EndDate"]).ToUniversalTime(),
			EntriesPerDollar = config.ContainsKey("EntriesPerDollar") ? Convert.ToDouble(config["EntriesPerDollar"]) : 1,
		};
	}
}
