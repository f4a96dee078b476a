/// <summary>
/// Holds a VIP point amount read from config; the factory truncates it to an int.
/// </summary>
public class VIPPointDataObject : IModuleDataObject
{
    public const string Type = "VIPPoints";

    public float Amount { get; set; }
}
