/*
 * The registered device's id, with its push token, app version and platform.
 */
namespace Talvirio.Api.Responses
{
	public class DeviceRegisterResponse : ITalvirioResponse
	{
		public string Id { get; set; }
		public string PushToken { get; set; }
		public string AppVersion { get; set; }
		public string AppPlatform { get; set; }
	}
}
