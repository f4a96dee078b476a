public class ShowFreeSpinSummaryDialogAnimation : SlotAnimation
{
}
