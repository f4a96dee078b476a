/*
 * Init itself grants the configured protection credits, logs them as inflow and saves the user
 * before showing the amount. The collect button only closes the dialog.
 */
using Engine;

public class PurchaseProtectionDialog : DialogView
{
	public tk2dTextMesh AmountText;
	public tk2dUIItem CollectButton;

	public double Amount { get; private set; }

	public void Init()
	{
		Amount = PlatformConstants.PurchaseManager.PurchaseProtection.PurchaseProtectionAmount;
		User user = UserManager.Instance.User;
		user.Credits += Amount;
		user.Stats.TrackGenericInflow("Credits", "PurchaseProtection", Amount);
		UserManager.Instance.Save();
		if (AmountText != null)
		{
			AmountText.text = string.Format("{0:n0}", Amount);
		}
		if (CollectButton != null)
		{
			CollectButton.OnClick += Close;
		}
	}
}
