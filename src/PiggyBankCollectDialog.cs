public class PiggyBankCollectDialog : DialogView
{
}
