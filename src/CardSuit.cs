/// <summary>
/// The four card suits, Club through Spade, in declaration order.
/// </summary>
public enum CardSuit
{
	Club,
	Diamond,
	Heart,
	Spade
}
