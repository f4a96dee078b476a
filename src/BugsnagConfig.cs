/// <summary>
/// Holds the Bugsnag API key and notify severity, both set once at construction.
/// </summary>
public class BugsnagConfig
{
	public string ApiKey { get; private set; }
	public Bugsnag.LogSeverity NotifyLevel { get; private set; }

	public BugsnagConfig(string apiKey, Bugsnag.LogSeverity notifyLevel)
	{
		ApiKey = apiKey;
		NotifyLevel = notifyLevel;
	}
}
