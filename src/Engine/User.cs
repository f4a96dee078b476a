namespace Engine
{
	public class User
	{
		public class ResetEntry
		{
		}
	}
}
