/// <summary>
/// Payment settings that hold only a store key, set once when constructed.
/// </summary>
public class GooglePaymentConfig : PaymentConfig
{
	public string StoreKey { get; private set; }

	public GooglePaymentConfig(string storeKey)
	{
		StoreKey = storeKey;
	}
}
