public class NoShiftReelsAnimation : SlotAnimation
{
}
