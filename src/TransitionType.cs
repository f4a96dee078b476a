/// <summary>
/// Ways a screen transition can look, numbered 0 to 5 in declared order.
/// </summary>
public enum TransitionType
{
	FadeBlack,
	FlashWhite,
	FlashWhiteFast,
	FlashWhiteSuperFast,
	Flip,
	Slide
}
