namespace Talvirio.Api.Requests
{
	public class RocketUserSaveRequest : ITalvirioRequest
	{
	}
}
