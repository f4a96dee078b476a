/// <summary>
/// A slot animation whose constructor calls WaitForCompletion on itself.
/// </summary>
public class ShowSaleDialogAnimation : SlotAnimation
{
	public ShowSaleDialogAnimation()
	{
		WaitForCompletion();
	}
}
