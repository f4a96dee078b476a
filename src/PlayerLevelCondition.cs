/// <summary>
/// Passes when the user's level number lies in MinLevel to MaxLevel inclusive; a max below 1, such
/// as 0, removes the upper bound.
/// </summary>
public class PlayerLevelCondition : Condition
{
	public const string ConfigKey = "PlayerLevel";

	public PlayerLevelCondition(int min, int max)
	{
		MinLevel = min;
		MaxLevel = max < 1 ? int.MaxValue : max;
	}

	public int MinLevel { get; private set; }

	public int MaxLevel { get; private set; }

	public override bool IsValid()
	{
		int value = UserManager.Instance.User.Level.LevelNum;
		return value >= MinLevel && value <= MaxLevel;
	}
}
