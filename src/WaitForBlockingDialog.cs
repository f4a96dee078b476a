public class WaitForBlockingDialog : SlotAnimation
{
}
