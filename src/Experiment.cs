/// <summary>
/// A named experiment paired with an integer value.
/// </summary>
public class Experiment
{
	public string Name { get; set; }
	public int Value { get; set; }
}
