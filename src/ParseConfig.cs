/// <summary>
/// Holds three key strings given to the constructor; their setters are private, so outside code can
/// only read them.
/// </summary>
public class ParseConfig
{
	public string ApplicationKey { get; private set; }
	public string DotNetKey { get; private set; }
	public string ClientKey { get; private set; }

	public ParseConfig(string applicationKey, string dotNetKey, string clientKey)
	{
		ApplicationKey = applicationKey;
		DotNetKey = dotNetKey;
		ClientKey = clientKey;
	}
}
