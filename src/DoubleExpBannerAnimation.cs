public class DoubleExpBannerAnimation : SlotAnimation
{
}
