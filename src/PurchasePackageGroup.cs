/// <summary>
/// Purchase package groups as an enum; Featured is its only member, valued 0.
/// </summary>
public enum PurchasePackageGroup
{
	Featured
}
