public class SlotLogic
{
}
