// Stand-in for Prime31 IAP Combo: a product the store knows.
public class IAPProduct
{
	public string productId;
}
