// Stand-in for HOTween: EaseType, the easing equations a tween can use.
namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInSine,
		EaseOutSine,
		EaseInOutSine,
		EaseInQuad,
		EaseOutQuad,
		EaseInCubic,
		EaseOutCubic,
		EaseInQuint,
		EaseInExpo,
		EaseOutExpo,
		EaseInOutCirc,
		EaseOutElastic,
		EaseInOutElastic,
		EaseInBack,
		EaseOutBack,
		EaseInOutBack,
		EaseOutBounce
	}
}
