public class RequestingLeadersDialog : DialogView
{
}
