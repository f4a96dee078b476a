/// <summary>
/// A SlotAnimation that calls WaitForCompletion from its own constructor.
/// </summary>
public class WaitForBlockingDialog : SlotAnimation
{
	public WaitForBlockingDialog()
	{
		WaitForCompletion();
	}
}
