/// <summary>
/// Holds one group constant, A, whose value is 0.
/// </summary>
public static class ExperimentTestGroup
{
	public const int A = 0;
}
