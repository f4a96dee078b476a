public class RateAppFeedback : DialogView
{
}
