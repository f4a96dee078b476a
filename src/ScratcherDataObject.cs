/// <summary>
/// Holds how many scratchers a package grants of the selected scratcher.
/// </summary>
public class ScratcherDataObject : IModuleDataObject
{
    public const string Type = "Scratcher";

    public int Quantity { get; set; }
}
