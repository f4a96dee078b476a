/*
 * Fills the celebration texts from a package: the credits and VIP point grants with digit
 * grouping, and the price with two decimals, so 4.5 shows as $4.50. Texts left unassigned are
 * skipped.
 */
using UnityEngine;

public class PurchaseCelebrationDialog : MonoBehaviour
{
	public tk2dTextMesh CreditsText;
	public tk2dTextMesh VIPPointsText;
	public tk2dTextMesh PriceText;
	public tk2dUIItem CloseButton;

	public void SetData(PurchasePackage package)
	{
		if (CreditsText != null)
		{
			CreditsText.text = string.Format("{0:n0}", package.GetGrantValue("Credits"));
		}
		if (VIPPointsText != null)
		{
			VIPPointsText.text = string.Format("+{0:n0} VIP", package.GetGrantValue("VIPPoints"));
		}
		if (PriceText != null)
		{
			PriceText.text = string.Format("${0:0.00}", package.PriceInDollars);
		}
	}
}
