public class VIPPurchaseDialogWithPages : VIPPurchaseDialog
{
}
