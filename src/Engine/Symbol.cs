namespace Engine
{
	public class Symbol
	{
	}
}
