/// <summary>
/// String keys for heartbeat data, each one equal to its own name.
/// </summary>
public static class HeartbeatDataKeys
{
	public const string Inflow = "Inflow";
	public const string TimedChallenge = "TimedChallenge";
}
