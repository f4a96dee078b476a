/*
 * Error body carrying a numeric code and message text.
 */
namespace Talvirio.Api.Responses
{
	public class ErrorResponse : ITalvirioResponse
	{
		public int Code { get; set; }
		public string Error { get; set; }
	}
}
