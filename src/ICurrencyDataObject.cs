/// <summary>
/// Module data that also carries a currency, a base scale factor and a VIP flag.
/// </summary>
public interface ICurrencyDataObject : IModuleDataObject
{
	string Currency { get; set; }
	float BaseScaleFactor { get; set; }
	bool IncludeVIP { get; set; }
}
