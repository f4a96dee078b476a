public class RateAppDialogV2 : DialogView
{
}
