using Engine;

// A toaster of three seconds names the machine level's new daily bonus for the machine's rarity (1 based).
public class ShowMachineLevelUpDialogAnimation : SlotAnimation
{
	public ShowMachineLevelUpDialogAnimation()
	{
		Duration = 3f;
	}

	public (Level Level, double GrantedCredits) LevelUp { get; set; }
	public int Rarity { get; set; }
}
