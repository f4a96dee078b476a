public class VIPDeluxePurchaseDialog : VIPPurchaseDialog
{
}
