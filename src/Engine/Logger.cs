namespace Engine
{
	public static class Logger
	{
		public enum LogLevel
		{
			Debug,
			Warning,
			Error
		}
	}
}
