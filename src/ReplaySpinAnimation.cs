public class ReplaySpinAnimation : AllWinningLinesAnimations
{
}
