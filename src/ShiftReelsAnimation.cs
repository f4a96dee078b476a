public class ShiftReelsAnimation : SlotAnimation
{
}
