/*
 * A session identifier and the loaded user.
 */
namespace Talvirio.Api.Responses
{
	public class RocketUserLoadResponse : ITalvirioResponse
	{
		public string SessionIdentifier { get; set; }
		public RocketUser User { get; set; }
	}
}
