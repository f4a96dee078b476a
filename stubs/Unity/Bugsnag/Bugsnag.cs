// Stand-in for the Bugsnag SDK: error reports are accepted and logged.
using System;

public static class Bugsnag
{
	public enum LogSeverity
	{
		Info,
		Warning,
		Error,
	}

	public static void Notify(Exception exception, string context)
	{
		UnityEngine.Debug.Log("[Bugsnag] " + context + ": " + exception);
	}
}
