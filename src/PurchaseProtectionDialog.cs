public class PurchaseProtectionDialog : DialogView
{
}
