/// <summary>
/// A trigger type for special deals, whose offers default to the SpecialDealDialog prefab.
/// </summary>
public class SpecialDealTrigger : Trigger
{
}
