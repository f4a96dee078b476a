public class ShowMachineLevelUpDialogAnimation : SlotAnimation
{
}
