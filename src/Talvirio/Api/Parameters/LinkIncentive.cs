namespace Talvirio.Api.Parameters
{
	// A deep-link reward waiting to be claimed from the server, with the player's stats when the link was opened.
	public class LinkIncentive
	{
		public string LinkId { get; set; }
		public bool Collected { get; set; }
		public int DaysSinceLastPlayed { get; set; }
		public int DaysTenure { get; set; }
		public bool PayerStatus { get; set; }
	}
}
