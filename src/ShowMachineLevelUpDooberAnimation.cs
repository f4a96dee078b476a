using Engine;

// Credit doobers and the granted amount fly up; the credits update a second later.
public class ShowMachineLevelUpDooberAnimation : SlotAnimation
{
	public ShowMachineLevelUpDooberAnimation()
	{
		Duration = 1f;
		UILockTime = 1f;
	}

	public (Level Level, double GrantedCredits) LevelUp { get; set; }
}
