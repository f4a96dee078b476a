public class BuyPageSuccessTrigger : Trigger
{
}
