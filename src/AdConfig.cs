/// <summary>
/// Empty base type that AdMobConfig, AmazonAdsConfig and ApplovinConfig derive from.
/// </summary>
public class AdConfig
{
    public AdConfig()
    {
    }
}
