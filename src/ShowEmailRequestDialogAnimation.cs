/// <summary>
/// A slot animation that only waits for completion and carries no data.
/// </summary>
public class ShowEmailRequestDialogAnimation : SlotAnimation
{
	public ShowEmailRequestDialogAnimation()
	{
		WaitForCompletion();
	}
}
