/*
 * Turns a config list into NotificationConfig objects, one for each entry that is a string-keyed
 * dictionary; other entries, and a null list, are skipped. Name, ForcedID and Trigger are read
 * with the indexer, so a missing key throws, while the other fields fall back to empty text, zero
 * hours or no reward.
 */
using System;
using System.Collections.Generic;
using Engine;

public class NotificationConfig
{
	public string Name;
	public int ForcedID;
	public Trigger Trigger;
	public List<Condition> Conditions;
	public string Title;
	public string Subtitle;
	public TimeSpan Delay;
	public TimeSpan Expiration;
	public List<Resource> Reward;

	public static List<NotificationConfig> ParseNotificationConfigs(List<object> configs)
	{
		List<NotificationConfig> result = new List<NotificationConfig>();
		foreach (object o in configs ?? new List<object>())
		{
			Dictionary<string, object> data = o as Dictionary<string, object>;
			if (data == null)
			{
				continue;
			}
			// Hours become TimeSpans, so DelayHours 1.5 gives a 90-minute Delay, and a missing
			// ExpireHours gives a zero Expiration.
			NotificationConfig config = new NotificationConfig
			{
				Name = data["Name"] as string,
				ForcedID = Convert.ToInt32(data["ForcedID"]),
				Trigger = Trigger.ParseTrigger(data["Trigger"]),
				Conditions = data.ContainsKey("Conditions") ? Condition.ParseConditions(data["Conditions"] as List<object>, string.Empty) : new List<Condition>(),
				Title = data.ContainsKey("Title") ? data["Title"] as string : string.Empty,
				Subtitle = data.ContainsKey("Subtitle") ? data["Subtitle"] as string : string.Empty,
				Delay = TimeSpan.FromHours(data.ContainsKey("DelayHours") ? Convert.ToDouble(data["DelayHours"]) : 0),
				Expiration = TimeSpan.FromHours(data.ContainsKey("ExpireHours") ? Convert.ToDouble(data["ExpireHours"]) : 0),
				Reward = new List<Resource>()
			};
			foreach (object r in (data.ContainsKey("Reward") ? data["Reward"] as List<object> : null) ?? new List<object>())
			{
				// Each reward entry must be a dictionary holding Name and Count, or the cast or
				// the lookup throws.
				Dictionary<string, object> resource = (Dictionary<string, object>)r;
				config.Reward.Add(new Resource() { Name = resource["Name"] as string, Count = Convert.ToDouble(resource["Count"]) });
			}
			result.Add(config);
		}
		return result;
	}
}
