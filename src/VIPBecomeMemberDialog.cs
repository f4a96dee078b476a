public class VIPBecomeMemberDialog : DialogView
{
}
