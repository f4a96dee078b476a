public class PurchaseSweetenerManager
{
}
