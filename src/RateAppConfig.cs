/// <summary>
/// The rating URL, fixed at construction, plus settable credit amounts for rating and for
/// reviewing.
/// </summary>
public class RateAppConfig
{
	public RateAppConfig(string url)
	{
		Url = url;
	}

	public string Url { get; private set; }

	public long CreditIncentive { get; set; }

	public long CreditReviewIncentive { get; set; }
}
