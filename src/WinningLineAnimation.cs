public class WinningLineAnimation : SlotAnimation
{
}
