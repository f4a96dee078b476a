namespace Engine
{
	public class PachinkoConfig
	{
	}
}
