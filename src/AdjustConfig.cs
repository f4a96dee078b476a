/// <summary>
/// Adjust tokens and an optional short link, extending MetricConfig, all fixed at construction and
/// read-only afterwards.
/// </summary>
public class AdjustConfig : MetricConfig
{
    public string Token { get; private set; }
    public string PurchaseToken { get; private set; }
    public string FirstPurchaseToken { get; private set; }
    public string SessionStartToken { get; private set; }
    public string UniversalShortLink { get; private set; }

    /// <summary>
    /// Argument order differs from property order: the session start token comes second and the
    /// purchase token third.
    /// </summary>
    public AdjustConfig(string token, string sessionStartToken, string purchaseToken, string firstPurchaseToken, string universalShortLink = null)
    {
        Token = token;
        PurchaseToken = purchaseToken;
        SessionStartToken = sessionStartToken;
        FirstPurchaseToken = firstPurchaseToken;
        UniversalShortLink = universalShortLink;
    }
}
