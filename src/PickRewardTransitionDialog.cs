// The player picks one of the options; the picked option shows the reward's value.
public class PickRewardTransitionDialog : TransitionDialog
{
	public string PickedValue { get; set; }
}
