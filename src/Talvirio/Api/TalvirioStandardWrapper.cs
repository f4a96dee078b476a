namespace Talvirio.Api
{
	public class TalvirioStandardWrapper : ITalvirioRequestWrapper
	{
	}
}
