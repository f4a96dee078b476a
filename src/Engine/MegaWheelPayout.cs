namespace Engine
{
	public class MegaWheelPayout : SpinningWheelSlice
	{
	}
}
