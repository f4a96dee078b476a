public class ShowEmailRequestDialogAnimation : SlotAnimation
{
}
