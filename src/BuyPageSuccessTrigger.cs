/// <summary>
/// A trigger type declaring nothing of its own over Trigger.
/// </summary>
public class BuyPageSuccessTrigger : Trigger
{
}
