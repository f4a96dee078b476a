namespace Talvirio.Api.Responses
{
	public class NetworkConfigResponse : ITalvirioResponse
	{
		public class NetworkExperiment
		{
			public enum ExperimentType
			{
				Fixed
			}
		}
	}
}
