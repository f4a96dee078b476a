/// <summary>
/// An empty class: it holds no data and has no behavior.
/// </summary>
public class PurchaseSweetenerReward
{
}
