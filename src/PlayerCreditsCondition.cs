/// <summary>
/// Passes when the user's credits, cast to long, lie in MinCredits to MaxCredits inclusive; a max
/// below 1 means no upper bound.
/// </summary>
public class PlayerCreditsCondition : Condition
{
	public const string ConfigKey = "PlayerCredits";

	public PlayerCreditsCondition(long min, long max)
	{
		MinCredits = min;
		MaxCredits = max < 1 ? long.MaxValue : max;
	}

	public long MinCredits { get; private set; }

	public long MaxCredits { get; private set; }

	public override bool IsValid()
	{
		long value = (long)UserManager.Instance.User.Credits;
		return value >= MinCredits && value <= MaxCredits;
	}
}
