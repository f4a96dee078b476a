namespace Engine
{
	public class SpinOptions
	{
	}
}
