namespace Engine
{
	public class SpinResult
	{
	}
}
