/// <summary>
/// Pairs a resource's name with the name of its purchase page.
/// </summary>
public class ResourceConfig
{
	public string ResourceName { get; set; }
	public string PurchasePageName { get; set; }
}
