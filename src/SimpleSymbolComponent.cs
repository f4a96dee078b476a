/// <summary>
/// Empty base type for extra data attached to a SimpleSymbol, which finds entries by their runtime
/// type.
/// </summary>
public class SimpleSymbolComponent
{

}
