namespace Talvirio.Api
{
	public class TalvirioHandler
	{
	}
}
