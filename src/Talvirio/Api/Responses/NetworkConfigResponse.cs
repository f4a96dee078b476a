/*
 * A deserialized config holding a file version and two lists of named experiments.
 */
using System.Collections.Generic;

namespace Talvirio.Api.Responses
{
	// The network's cross-game config (CrossGameConfig.txt): experiments for every game and for this platform.
	public class NetworkConfigResponse : ITalvirioResponse
	{
		/// <summary>
		/// Each experiment is Split or Fixed and has an integer value, a salt string, and string
		/// white and black lists.
		/// </summary>
		public class NetworkExperiment
		{
			public enum ExperimentType
			{
				Split,
				Fixed
			}

			public string Name { get; set; }
			public ExperimentType Type { get; set; }
			public int Value { get; set; }
			public string Salt { get; set; }
			public string[] WhiteList { get; set; }
			public string[] BlackList { get; set; }
		}

		public int FileVersion { get; set; }
		public List<NetworkExperiment> Experiments { get; set; }
		public List<NetworkExperiment> PlatformExperiments { get; set; }
	}
}
