public class ExpGrantAnimation : SlotAnimation
{
}
