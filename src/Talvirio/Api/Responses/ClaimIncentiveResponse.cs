/*
 * Answer to an incentive claim in which every field, including the reward amount and experiment
 * names and values, arrives as a string.
 */
namespace Talvirio.Api.Responses
{
	public class ClaimIncentiveResponse : ITalvirioResponse
	{
		public string Response { get; set; }
		public string RewardResource { get; set; }
		public string RewardAmount { get; set; }
		public string Text { get; set; }
		public string ExperimentNames { get; set; }
		public string ExperimentValues { get; set; }
	}
}
