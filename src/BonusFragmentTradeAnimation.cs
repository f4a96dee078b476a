public class BonusFragmentTradeAnimation : SlotAnimation
{
}
