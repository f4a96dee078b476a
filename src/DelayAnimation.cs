public class DelayAnimation : SlotAnimation
{
}
