namespace Talvirio.Api.Responses
{
	public class RocketUserSaveResponse : ITalvirioResponse
	{
	}
}
