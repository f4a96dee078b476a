public class SymbolInfoDialog : DialogView
{
}
