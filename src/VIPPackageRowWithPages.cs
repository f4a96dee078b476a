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
        string text = "Credits";
        if (!isMainPage)
        {
            ResourceConfig config2 = PlatformConstants.GetConfig<ResourceConfig>();
            if (config2 != null)
            {
                text = config2.ResourceName;
            }
        }
        if (ResourceTween != null)
        {
            ResourceTween.Complete();
        }
        double grantValue = package.GetGrantValue(text);
        float num = (float)package.GetGrantValue("Base_" + text);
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
            CreditText.text = string.Format("{0:n0}", num);
            if (saleActive)
            {
                if (UserManager.Instance.GetExperiment("AddsToVIP") > 0)
                {
                    credits = num;
                    ResourceTween = HOTween.To(this, 2f, new TweenParms().Prop("Credits", new PlugDouble(grantValue)).Delay(0.9f));
                }
                else
                {
                    CreditText.text = string.Format("{0:n0}", grantValue);
                }
            }
            else if (grantValue > (double)num)
            {
                credits = num;
                ResourceTween = HOTween.To(this, 2f, new TweenParms().Prop("Credits", new PlugDouble(grantValue)).Delay(0.9f));
            }
        }
        if (BuyButton != null)
        {
            decimal value = (decimal)package.Price / new decimal(100);
            ButtonDollarText.text = "$" + decimal.Truncate(value);
            ButtonCentsText.text = "." + decimal.Truncate((value - decimal.Truncate(value)) * new decimal(100)).ToString("00");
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
        float num2 = num / ((float)package.Price / 100f);
        if (ExtraInfoRoot != null && smallestCreditsPerDollar > 0f && num2 != smallestCreditsPerDollar && SaleManager.Instance.ActiveSale == null)
        {
            float num3 = Estimate(num / smallestCreditsPerDollar);
            float num4 = Estimate(num3 - (float)package.Price / 100f);
            float num5 = UnityEngine.Mathf.Round(num4 / num3 * 100f);
            if (num5 > 0f && num4 > 0f)
            {
                ExtraInfoRoot.SetActive(true);
            }
            ValueText.transform.parent.gameObject.SetActive(true);
            ValueText.text = $"${num3:n0}";
            ValueText.Commit();
        }
    }
}
