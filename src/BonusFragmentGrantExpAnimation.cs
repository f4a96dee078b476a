public class BonusFragmentGrantExpAnimation : SlotAnimation
{
}
