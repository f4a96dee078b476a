public class RateAppDialog : DialogView
{
}
