public class AllWinningLinesAnimations : SlotAnimation
{
}
