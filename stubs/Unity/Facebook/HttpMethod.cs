// Stand-in for the Facebook SDK: the HTTP method of a graph call.
namespace Facebook.Unity
{
	public enum HttpMethod
	{
		GET,
		POST,
		DELETE,
	}
}
