/// <summary>
/// Holds the state and limits that PurchaseManager uses to decide purchase protection eligibility.
/// </summary>
public class PurchaseProtectionData
{
    public double PurchaseProtectionAmount;
    public bool PurchaseProtectionActive;
    public int PurchaseProtectedSpins;

    public int PurchaseProtectionMaxGrants;
    public int PurchaseProtectionMinSpins;
    public int PurchaseProtectionMaxSpins;
    public double PurchaseProtectionMaxBank;
}
