public class PurchaseFailedPayload
{
}
