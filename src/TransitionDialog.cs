public class TransitionDialog
{
}
