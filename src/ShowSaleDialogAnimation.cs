public class ShowSaleDialogAnimation : SlotAnimation
{
}
