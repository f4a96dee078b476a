namespace Engine
{
	public class WinMessageConfig
	{
	}
}
