public class LeftOverPurchase
{
}
