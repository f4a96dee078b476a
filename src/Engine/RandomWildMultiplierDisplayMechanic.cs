namespace Engine
{
	// Whether the random wild multiplier played on this spin.
	public class RandomWildMultiplierDisplayMechanic : DisplayMechanic
	{
		public bool IsActiveInSpin { get; set; }
	}
}
