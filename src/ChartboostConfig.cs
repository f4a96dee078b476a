/// <summary>
/// Chartboost ad settings: the app ID and signature, set at construction.
/// </summary>
public class ChartboostConfig : AdConfig
{
	public string AppId { get; private set; }
	public string AppSignature { get; private set; }

	public ChartboostConfig(string appId, string appSignature)
	{
		AppId = appId;
		AppSignature = appSignature;
	}
}
