public class BonusFragmentGrantedAnimation : SlotAnimation
{
}
