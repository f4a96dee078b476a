namespace Talvirio.Api.Responses
{
	public class RocketUserLoadResponse : ITalvirioResponse
	{
	}
}
