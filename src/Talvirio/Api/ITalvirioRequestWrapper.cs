namespace Talvirio.Api
{
	public interface ITalvirioRequestWrapper
	{
	}
}
