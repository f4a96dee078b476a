/*
 * Checks the active sale: "None" requires that there is none, "Any" requires that one exists, and
 * any other name must equal the active sale's Key.
 */
using Engine;
public class SaleCondition : Condition
{
	public const string ConfigKey = "Sale";
	
	public SaleCondition(string saleName)
	{
		SaleName = saleName;
	}
	
	public string SaleName {
		get;
		private set;
	}
	
	public override bool IsValid()
	{
		switch (SaleName) {
		case "None":
			return SaleManager.Instance.ActiveSale == null;
		case "Any":
			return SaleManager.Instance.ActiveSale != null;
		default:
			return SaleManager.Instance.ActiveSale != null && SaleManager.Instance.ActiveSale.Key == SaleName;	
		}
	}
}
