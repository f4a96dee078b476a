/*
 * Carries one player's tournament run outcome back as an ITalvirioResponse: their tournament
 * result, level, final totals, run data and VIP points.
 */
namespace Talvirio.Api.Responses
{
	public class TournamentRunResult : ITalvirioResponse
	{
		public TournamentPlayerResult TournamentPlayerResult { get; set; }
		public int Level { get; set; }
		public double FinalScore { get; set; }
		public double FinalSpend { get; set; }
		public int FinalSpins { get; set; }
		public string RunData { get; set; }
		public double VipPoints { get; set; }
	}
}
