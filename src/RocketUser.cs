public class RocketUser
{
	public enum AuthenticationType
	{
		Facebook
	}
}
