/*
 * Fills one purchase row on a paged buy screen from a PurchasePackage. Populate picks the resource
 * to show: credits on the main page, or the name from ResourceConfig on other pages. It then
 * writes the base amount, possibly counting up to the full grant, and the price split into dollars
 * and cents. It also sets the VIP points, the sale strike-through and a value estimate. The caller
 * passes smallestCreditsPerDollar, the rate of its cheapest package, which this row's rate is
 * compared against.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;

public class VIPPackageRowWithPages : VIPPackageRow
{
    public tk2dSprite ResourceSprite;

    public tk2dSlicedSprite Border;

    private Tweener ResourceTween;

    public void Populate(PurchasePackage package, VIPConfig config, float smallestCreditsPerDollar, bool saleActive, bool isMainPage)
    {
        SafeStart();
        Package = package;
        string resourceName = "Credits";
        if (!isMainPage)
        {
            ResourceConfig resourceConfig = PlatformConstants.GetConfig<ResourceConfig>();
            if (resourceConfig != null)
            {
                resourceName = resourceConfig.ResourceName;
            }
        }
        // A count-up left running from an earlier Populate is finished first, so it cannot keep
        // writing into the row after the new values are set.
        if (ResourceTween != null)
        {
            ResourceTween.Complete();
        }
        // Grants are looked up by key: the plain resource name gives the full amount, and the
        // "Base_" prefixed name gives the amount before bonuses.
        double grantValue = package.GetGrantValue(resourceName);
        float baseAmount = (float)package.GetGrantValue("Base_" + resourceName);
        if (IconSprite != null)
        {
            IconSprite.gameObject.SetActive(isMainPage);
        }
        if (ResourceSprite != null)
        {
            ResourceSprite.gameObject.SetActive(!isMainPage);
        }
        if (CreditText != null)
        {
            CreditText.text = string.Format("{0:n0}", baseAmount);
            if (saleActive)
            {
                if (UserManager.Instance.GetExperiment("AddsToVIP") > 0)
                {
                    // The count-up starts from the base amount and drives the Credits property up
                    // to the full grant over two seconds, after a 0.9 second delay.
                    credits = baseAmount;
                    ResourceTween = HOTween.To(this, 2f, new TweenParms().Prop("Credits", new PlugDouble(grantValue)).Delay(0.9f));
                }
                else
                {
                    CreditText.text = string.Format("{0:n0}", grantValue);
                }
            }
            else if (grantValue > baseAmount)
            {
                credits = baseAmount;
                ResourceTween = HOTween.To(this, 2f, new TweenParms().Prop("Credits", new PlugDouble(grantValue)).Delay(0.9f));
            }
        }
        if (BuyButton != null)
        {
            // Price is held in cents, so 499 becomes 4.99 and shows as "$4" and ".99"; the "00"
            // format keeps 5 cents as ".05".
            decimal price = (decimal)package.Price / new decimal(100);
            ButtonDollarText.text = "$" + decimal.Truncate(price);
            ButtonCentsText.text = "." + decimal.Truncate((price - decimal.Truncate(price)) * new decimal(100)).ToString("00");
        }
        if (VIPPointText != null)
        {
            VIPPointText.text = string.Format("+{0:n0}", package.GetGrantValue("VIPPoints"));
            if (ShowVIPText)
            {
                VIPPointText.text += " VIP";
            }
        }
        if (SaleSprite != null && CrossedOffText != null)
        {
            if (package.OriginalPrice != package.Price && saleActive)
            {
                CrossedOffText.text = PurchaseUtils.SimplePriceFormat(package.OriginalPrice, true);
                SaleSprite.gameObject.SetActive(true);
            }
            else
            {
                SaleSprite.gameObject.SetActive(false);
            }
        }
        // This row's amount per dollar, e.g. 1000 base for 499 cents is about 200 per dollar; the
        // value box is only filled when this rate differs from the cheapest one and no sale is
        // running.
        float amountPerDollar = baseAmount / ((float)package.Price / 100f);
        if (ExtraInfoRoot != null && smallestCreditsPerDollar > 0f && amountPerDollar != smallestCreditsPerDollar && SaleManager.Instance.ActiveSale == null)
        {
            float worth = Estimate(baseAmount / smallestCreditsPerDollar);
            float saving = Estimate(worth - (float)package.Price / 100f);
            float savingPercent = UnityEngine.Mathf.Round(saving / worth * 100f);
            if (savingPercent > 0f && saving > 0f)
            {
                ExtraInfoRoot.SetActive(true);
            }
            ValueText.transform.parent.gameObject.SetActive(true);
            ValueText.text = $"${worth:n0}";
            ValueText.Commit();
        }
    }
}
