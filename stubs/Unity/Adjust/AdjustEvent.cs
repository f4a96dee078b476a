// Stand-in for the Adjust SDK: an event to track, with its token and revenue.
namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		private readonly string eventToken;
		private double? revenue;
		private string currency;

		public AdjustEvent(string eventToken)
		{
			this.eventToken = eventToken;
		}

		public void setRevenue(double amount, string currency)
		{
			revenue = amount;
			this.currency = currency;
		}

		public override string ToString()
		{
			return eventToken + (revenue.HasValue ? " revenue " + revenue.Value + " " + currency : string.Empty);
		}
	}
}
