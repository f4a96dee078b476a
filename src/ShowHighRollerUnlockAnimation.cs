public class ShowHighRollerUnlockAnimation : SlotAnimation
{
}
