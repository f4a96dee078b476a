public class UpdateStickySymbolsAnimation : SlotAnimation
{
}
