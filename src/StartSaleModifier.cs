/// <summary>
/// Modifier describing a sale to start: its name, lobby card, sale page promo, whether to use the
/// default dialog, and the promo key that ParseModifiers fills from the parent config's Name.
/// </summary>
public class StartSaleModifier : Modifier
{
	public StartSaleModifier(string saleName, string lobbyCard, string salePagePromo, bool useDefaultDialog, string promoKey)
	{
		this.SaleName = saleName;
		this.LobbyCard = lobbyCard;
		this.SalePagePromo = salePagePromo;
		this.UseDefaultDialog = useDefaultDialog;
		this.PromoKey = promoKey;
	}

	public string SaleName;

	public string LobbyCard;

	public string SalePagePromo;

	public string PromoKey;

	public bool UseDefaultDialog;

	public const string ConfigKey = "StartSale";
}
