public class ShowAchievementTierCompletedAnimation : SlotAnimation
{
}
