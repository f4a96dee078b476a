/// <summary>
/// Outcomes of checking a purchase: Real is 0, Fake is 1 and Unknown is 2.
/// </summary>
public enum PurchaseVerificationResult
{
	Real,
	Fake,
	Unknown
}
