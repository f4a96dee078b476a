public class WinningScatterAnimation : SlotAnimation
{
}
