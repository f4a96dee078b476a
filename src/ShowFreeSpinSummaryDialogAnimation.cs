// The summary slides in for half a second and stays two and a half.
public class ShowFreeSpinSummaryDialogAnimation : SlotAnimation
{
	public ShowFreeSpinSummaryDialogAnimation()
	{
		Duration = 3f;
		UILockTime = 3f;
		BlockSecondaryUI = true;
		Mandatory = true;
	}

	public double TotalWinnings { get; set; }
}
