/// <summary>
/// The kinds of intervention; None is first, so it is the enum's default value.
/// </summary>
public enum InterventionType
{
	None,
	Sale,
	XP,
	RTP,
	BonusCredits,
	Lobby
}
