namespace Talvirio.Api.Requests
{
	public class SubmitEmailAddressRequest : ITalvirioRequest
	{
	}
}
