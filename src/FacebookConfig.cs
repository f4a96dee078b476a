/// <summary>
/// Whether the integration is enabled, and the credits granted at signup.
/// </summary>
public class FacebookConfig
{
	public bool Enabled { get; set; }
	public double CreditGrantOnSignup { get; set; }
}
