public class GenericSymbol : SimpleSymbol
{
}
