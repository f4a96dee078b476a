/// <summary>
/// A slot animation that lasts two seconds and has no other settings.
/// </summary>
public class DoubleExpBannerAnimation : SlotAnimation
{
	public DoubleExpBannerAnimation()
	{
		Duration = 2f;
	}
}
