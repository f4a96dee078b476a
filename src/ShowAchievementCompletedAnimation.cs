public class ShowAchievementCompletedAnimation : SlotAnimation
{
}
