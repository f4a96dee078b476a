/// <summary>
/// Three focus levels: animation, bright and flash animation.
/// </summary>
public enum FocusLevel
{
	Animation,
	Bright,
	FlashAnimation
}
