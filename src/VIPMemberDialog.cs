public class VIPMemberDialog : DialogView
{
	public enum AnimationType
	{
		Default,
		CardSlot
	}
}
