// Stand-in for the Facebook SDK: the action type of an app request.
namespace Facebook.Unity
{
	public enum OGActionType
	{
		SEND,
		ASKFOR,
		TURN,
	}
}
