public class BuyPageCancelTrigger : Trigger
{
}
