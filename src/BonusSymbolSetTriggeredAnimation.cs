public class BonusSymbolSetTriggeredAnimation : SlotAnimation
{
}
