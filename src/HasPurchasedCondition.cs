/// <summary>
/// Holds when whether the package has been bought matches Purchased, so passing false asks for a
/// package not yet bought.
/// </summary>
public class HasPurchasedCondition : Condition
{
	public const string ConfigKey = "HasPurchased";

	public HasPurchasedCondition(string package, bool purchased)
	{
		Package = package;
		Purchased = purchased;
	}

	public string Package { get; private set; }

	public bool Purchased { get; private set; }

	public override bool IsValid()
	{
		return PurchasePackage.HasPurchased(Package) == Purchased;
	}
}
