public class ShowMachineLevelUpDooberAnimation : SlotAnimation
{
}
