namespace Talvirio.Api
{
	public class LocalFileCache
	{
	}
}
