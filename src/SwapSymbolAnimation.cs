public class SwapSymbolAnimation : SlotAnimation
{
}
