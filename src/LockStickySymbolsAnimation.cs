public class LockStickySymbolsAnimation : SlotAnimation
{
}
