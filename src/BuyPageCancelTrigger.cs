/// <summary>
/// A trigger type with no members beyond its Trigger base.
/// </summary>
public class BuyPageCancelTrigger : Trigger
{
}
