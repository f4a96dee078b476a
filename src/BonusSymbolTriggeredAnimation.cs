public class BonusSymbolTriggeredAnimation : SlotAnimation
{
}
