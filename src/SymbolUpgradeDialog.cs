public class SymbolUpgradeDialog : DialogView
{
}
