namespace Talvirio.Api.Responses
{
	public class ErrorResponse : ITalvirioResponse
	{
	}
}
