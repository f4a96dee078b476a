/// <summary>
/// A TransitionDialog adding nothing; its type alone sets it apart.
/// </summary>
public class TouchToBeginTransitionDialog : TransitionDialog
{
}
