/*
 * For any page but MainPage, fetches up to one package per row and sorts them by price. Each row
 * then gets its package plus smallestPerDollar, the cheapest package's base-resource grant divided
 * by its price over 100.
 */
using System.Collections.Generic;

public class VIPPurchaseDialogWithPages : VIPPurchaseDialog
{
	public override void Populate(int tierIndex, VIPConfig config)
	{
		base.Populate(tierIndex, config);
		if (Page == "MainPage" || config == null)
		{
			return;
		}
		List<PurchasePackage> packages = PlatformConstants.PurchaseManager.GetPackagesForPage(Page, PackageRows.Length);
		packages.Sort((p1, p2) => p2.Price - p1.Price);
		PurchasePackage smallest = packages[packages.Count - 1];
		ResourceConfig resourceConfig = PlatformConstants.GetConfig<ResourceConfig>();
		string resource = resourceConfig != null ? resourceConfig.ResourceName : "Credits";
		// Price counts in hundredths: 5000 granted at price 499 gives 5000 / 4.99, about 1002.
		float smallestPerDollar = (float)smallest.GetGrantValue("Base_" + resource) / ((float)smallest.Price / 100f);
		for (int i = 0; i < PackageRows.Length && i < packages.Count; i++)
		{
			VIPPackageRowWithPages row = PackageRows[i] as VIPPackageRowWithPages;
			if (row != null)
			{
				row.Populate(packages[i], config, smallestPerDollar, false, false);
			}
		}
	}
}
