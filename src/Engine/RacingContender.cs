namespace Engine
{
	public class RacingContender
	{
		public string Symbol { get; set; }
		public float CurrentDistance { get; set; }
		// How far the last spin moved it.
		public float CurrentMoveAmount { get; set; }
		// How far it is ahead of the last contender.
		public float DistanceAdvantage { get; set; }
	}
}
