namespace Talvirio.Api.Responses
{
	public class DeviceRegisterResponse : ITalvirioResponse
	{
	}
}
