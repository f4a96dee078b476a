/// <summary>
/// Metric settings that hold an API key, set once by the constructor.
/// </summary>
public class SingularConfig : MetricConfig
{
	public string ApiKey { get; private set; }

	public SingularConfig(string apiKey)
	{
		ApiKey = apiKey;
	}
}
