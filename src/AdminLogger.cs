/*
 * Records each Unity log message received after construction, up to the newest 200, as message and
 * stack pairs. It also maps each message text to its severity, counting exceptions and asserts as
 * errors.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdminLogger
{
	private const int MaxLogs = 200;

	public List<KeyValuePair<string, string>> LogStrings { get; private set; }
	public Dictionary<string, LogType> LogTypes { get; private set; }

	public AdminLogger()
	{
		LogStrings = new List<KeyValuePair<string, string>>();
		LogTypes = new Dictionary<string, LogType>();
		Application.logMessageReceived += OnLog;
	}

	private void OnLog(string condition, string stackTrace, LogType type)
	{
		LogStrings.Add(new KeyValuePair<string, string>(condition, stackTrace));
		// LogTypes is keyed by text, so a repeated message shares one entry, and the latest
		// severity wins.
		LogTypes[condition] = type == LogType.Exception || type == LogType.Assert ? LogType.Error : type;
		if (LogStrings.Count > MaxLogs)
		{
			string dropped = LogStrings[0].Key;
			LogStrings.RemoveAt(0);
			// The dropped message's type is removed only when no kept entry has the same text.
			if (!LogStrings.Exists(l => l.Key == dropped))
			{
				LogTypes.Remove(dropped);
			}
		}
	}
}
