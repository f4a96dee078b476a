public class PickRewardTransitionDialog : TransitionDialog
{
}
