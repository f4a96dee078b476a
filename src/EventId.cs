/// <summary>
/// String constants for challenge events; each value equals its own name.
/// </summary>
public static class EventId
{
	public const string challengeActive = "challengeActive";
	public const string challengeCompleted = "challengeCompleted";
	public const string challengeFailed = "challengeFailed";
}
