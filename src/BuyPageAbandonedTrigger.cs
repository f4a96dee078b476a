/// <summary>
/// A trigger type that adds no members to Trigger.
/// </summary>
public class BuyPageAbandonedTrigger : Trigger
{
}
