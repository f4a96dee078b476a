/// <summary>
/// Holds AdMob placement identifiers, all set once in the constructor; the variant placement stays
/// null when it is not passed.
/// </summary>
public class AdMobConfig : AdConfig
{
    public string PlacementId { get; private set; }
    public string PlacementIdVariant { get; private set; }
    public string RewardPlacementId { get; private set; }

    public AdMobConfig(string placement, string rewardPlacementId, string placementVariant = null)
    {
        PlacementId = placement;
        RewardPlacementId = rewardPlacementId;
        PlacementIdVariant = placementVariant;
    }
}
