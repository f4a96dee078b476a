/*
 * A session identifier and the user after saving.
 */
namespace Talvirio.Api.Responses
{
	public class RocketUserSaveResponse : ITalvirioResponse
	{
		public string SessionIdentifier { get; set; }
		public RocketUser User { get; set; }
	}
}
