/// <summary>
/// Carries one Amazon ads key as an AdConfig, fixed at construction.
/// </summary>
public class AmazonAdsConfig : AdConfig
{
    public string Key { get; private set; }

    public AmazonAdsConfig(string key)
    {
        Key = key;
    }
}
