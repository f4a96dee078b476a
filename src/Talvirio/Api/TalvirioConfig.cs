namespace Talvirio.Api
{
	public class TalvirioConfig
	{
	}
}
