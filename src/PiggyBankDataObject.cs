/// <summary>
/// Data object to store/hold locked piggy bank info. Used in package building / deserializing.
/// </summary>
public class PiggyBankDataObject : IModuleDataObject
{
    #region Constants / Fields

    /// <summary>
    /// Only a type tag; the object holds no other data.
    /// </summary>
    public const string Type = "PiggyBank";

    #endregion

    public PiggyBankDataObject()
    {
    }
}
