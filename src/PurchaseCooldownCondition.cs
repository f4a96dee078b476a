/// <summary>
/// Passes only when both PurchasePackage checks on Package pass. The time check gets Days times 24
/// plus Hours, so 1.5 days and 6 hours give 42 hours, and the count check gets Purchases.
/// </summary>
public class PurchaseCooldownCondition : Condition
{
	public const string ConfigKey = "PurchaseCooldown";

	public PurchaseCooldownCondition(float days, float hours, int purchases, string package)
	{
		Days = days;
		Hours = hours;
		Purchases = purchases;
		Package = package;
	}

	public float Days { get; private set; }

	public float Hours { get; private set; }

	public int Purchases { get; private set; }

	public string Package { get; private set; }

	public override bool IsValid()
	{
		return PurchasePackage.TimeSincePurchase(Package, Days * 24f + Hours) && PurchasePackage.PurchasesSincePurchase(Package, Purchases);
	}
}
