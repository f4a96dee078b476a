/// <summary>
/// A slot animation whose duration is zero, so it takes no time.
/// </summary>
public class NoShiftReelsAnimation : SlotAnimation
{
	public NoShiftReelsAnimation()
	{
		Duration = 0f;
	}
}
