public class SlotAnimation
{
}
