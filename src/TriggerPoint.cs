/// <summary>
/// Seven named moments: mode entrances and exits, and achievement completion.
/// </summary>
public enum TriggerPoint
{
	StartBonusEntrance,
	StartBonusExit,
	StartFreeSpinEntrance,
	StartFreeSpinExit,
	StartProgressiveEntrance,
	StartProgressiveExit,
	AchievementComplete
}
