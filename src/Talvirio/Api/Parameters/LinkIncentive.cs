/*
 * Plain fields describing a link incentive and the player it concerns.
 */
namespace Talvirio.Api.Parameters
{
	public class LinkIncentive
	{
		public string LinkId;
		public bool Collected;
		public int DaysSinceLastPlayed;
		public int DaysTenure;
		public bool PayerStatus;
	}
}
