namespace Talvirio.Api.Requests
{
	public class DeviceRegisterRequest : ITalvirioRequest
	{
	}
}
