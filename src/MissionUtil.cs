/// <summary>
/// A process-wide energy cost that starts at 1, rises by 1 on each increment (1, 2, 3) and returns
/// to 1 on reset.
/// </summary>
public static class MissionUtil
{
	private const double BaseEnergyCost = 1;

	public static double CurrentEnergyCost { get; private set; } = BaseEnergyCost;

	public static void IncrementCurrentEnergyCost()
	{
		CurrentEnergyCost += BaseEnergyCost;
	}

	public static void ResetCurrentEnergyCost()
	{
		CurrentEnergyCost = BaseEnergyCost;
	}
}
