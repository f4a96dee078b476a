/*
 * One purchase row of the VIP store: credits, the price split into dollars and cents, VIP points,
 * a sale badge with the original price, and a value hint. Populate fills the row from a package,
 * first wiring the buy button once through SafeStart. A click raises OnBuyClick with the current
 * package. The value hint appears only when the package's base credits, priced at the given
 * smallest credits-per-dollar rate and rounded, are worth more than its price.
 */
using System;
using UnityEngine;

public class VIPPackageRow : MonoBehaviour
{
	public tk2dSprite IconSprite;
	public tk2dTextMesh CreditText;
	public tk2dUIItem BuyButton;
	public tk2dTextMesh ButtonDollarText;
	public tk2dTextMesh ButtonCentsText;
	public tk2dTextMesh VIPPointText;
	public bool ShowVIPText;
	public tk2dSprite SaleSprite;
	public tk2dTextMesh CrossedOffText;
	public GameObject ExtraInfoRoot;
	public tk2dTextMesh ValueText;

	public event Action<PurchasePackage> OnBuyClick;

	protected PurchasePackage Package;
	protected double credits;
	private bool m_started;

	public double Credits
	{
		get { return credits; }
		set
		{
			credits = value;
			if (CreditText != null)
			{
				// Credits are floored for display: 1500.7 shows as 1,500.
				CreditText.text = string.Format("{0:n0}", Math.Floor(value));
			}
		}
	}

	protected void SafeStart()
	{
		// Keeps the button from being wired twice when Populate runs again.
		if (m_started)
		{
			return;
		}
		m_started = true;
		if (BuyButton != null)
		{
			BuyButton.OnClick += () =>
			{
				if (OnBuyClick != null && Package != null)
				{
					OnBuyClick(Package);
				}
			};
		}
		if (ExtraInfoRoot != null)
		{
			ExtraInfoRoot.SetActive(false);
		}
	}

	/// <summary>
	/// Rounds to two significant digits, or to a whole number below 10. For example, 1234 gives a
	/// magnitude of 100 and 1200, 45.6 gives 46, and 7.6 gives 8.
	/// </summary>
	protected float Estimate(float value)
	{
		if (value < 10f)
		{
			return Mathf.Round(value);
		}
		float magnitude = Mathf.Pow(10f, Mathf.Floor(Mathf.Log10(value)) - 1f);
		return Mathf.Round(value / magnitude) * magnitude;
	}

	public virtual void Populate(PurchasePackage package, VIPConfig config, float smallestCreditsPerDollar, bool saleActive)
	{
		SafeStart();
		Package = package;
		double grantValue = package.GetGrantValue("Credits");
		Credits = grantValue;
		if (ButtonDollarText != null && ButtonCentsText != null)
		{
			decimal value = package.PriceInDollars;
			ButtonDollarText.text = "$" + decimal.Truncate(value);
			// For example, a price of 4.99 shows as $4 and .99.
			ButtonCentsText.text = "." + decimal.Truncate((value - decimal.Truncate(value)) * 100m).ToString("00");
		}
		if (VIPPointText != null)
		{
			VIPPointText.text = string.Format("+{0:n0}", package.GetGrantValue("VIPPoints")) + (ShowVIPText ? " VIP" : string.Empty);
		}
		if (SaleSprite != null && CrossedOffText != null)
		{
			// The badge shows only while a sale is active and the package's original price differs
			// from its price.
			bool onSale = saleActive && package.OriginalPrice != package.Price;
			SaleSprite.gameObject.SetActive(onSale);
			if (onSale)
			{
				CrossedOffText.text = PurchaseUtils.SimplePriceFormat(package.OriginalPrice, true);
			}
		}
		float baseCredits = (float)package.GetGrantValue("Base_Credits");
		if (ExtraInfoRoot != null && ValueText != null && smallestCreditsPerDollar > 0f)
		{
			// For example, 50,000 base credits at 10,000 credits per dollar are worth $5, so a
			// $4.99 package shows the hint.
			float worth = Estimate(baseCredits / smallestCreditsPerDollar);
			ExtraInfoRoot.SetActive(worth > (float)package.PriceInDollars);
			ValueText.text = string.Format("${0:n0}", worth);
		}
	}
}
