/// <summary>
/// Config holding the reward given for email collection.
/// </summary>
public class SweepstakesConfig
{
	public int EmailCollectionReward { get; set; }
}
