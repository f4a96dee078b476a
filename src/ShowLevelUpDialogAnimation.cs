public class ShowLevelUpDialogAnimation : SlotAnimation
{
}
