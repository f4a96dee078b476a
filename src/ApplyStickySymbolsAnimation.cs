public class ApplyStickySymbolsAnimation : SlotAnimation
{
}
