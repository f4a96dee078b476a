public class BonusFragmentResetAnimation : SlotAnimation
{
}
