/// <summary>
/// Sound cues a view plays, such as ReelSpin when the reels start.
/// </summary>
public enum Sound
{
	ReelSpin,
	ReelStop,
	SymbolBonus,
	SymbolHighPay,
	SymbolLowPay,
	CreditsRollup,
	TransitionBonus,
	Jackpot,
	LevelUp,
	HypeBurst,
	HypeTease,
	Features,
	Mission
}
