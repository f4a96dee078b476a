public class TermsOfServiceDialog : DialogView
{
}
