public class ResouceGrantAnimation : SlotAnimation
{
}
