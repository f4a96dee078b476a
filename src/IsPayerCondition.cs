/*
 * Holds when the current user's payer status equals IsPayer.
 */
using Engine;

public class IsPayerCondition : Condition
{
	public const string ConfigKey = "IsPayer";

	public IsPayerCondition(bool isPayer)
	{
		IsPayer = isPayer;
	}

	public bool IsPayer { get; private set; }

	public override bool IsValid()
	{
		User user = UserManager.Instance.User;
		// A user without stats counts as a non-payer.
		bool payer = user.Stats != null && user.Stats.PayerStatus;
		return payer == IsPayer;
	}
}
