namespace Talvirio.Api.Requests
{
	public class RocketSaveRequest : ITalvirioRequest
	{
	}
}
