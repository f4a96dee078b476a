/// <summary>
/// Data object to store a fixed currency (credits or cash) amount.
/// </summary>
public class FixedCurrencyDataObject : IModuleDataObject
{
    #region Constants/Fields

    /// <summary>
    /// Type of module data this module contains
    /// </summary>
    public const string Type = "FixedCurrency";

    #endregion

    /// <summary>
    /// Values arrive only through the settable properties, so Currency stays null and Amount zero
    /// until set.
    /// </summary>
    public FixedCurrencyDataObject()
    {
    }

    /// <summary>
    /// The kind of currency
    /// </summary>
    public string Currency { get; set; }

    /// <summary>
    /// The amount of currency
    /// </summary>
    public float Amount { get; set; }

    /// <summary>
    /// If the VIP bonus should be applied.
    /// </summary>
    public bool IncludeVIP { get; set; }
}
