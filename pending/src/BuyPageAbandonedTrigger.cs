public class BuyPageAbandonedTrigger : Trigger
{
}
