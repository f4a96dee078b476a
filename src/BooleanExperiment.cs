/// <summary>
/// An experiment flag with a single value, Enabled, equal to 1.
/// </summary>
public enum BooleanExperiment
{
	Enabled = 1
}
