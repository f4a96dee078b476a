// Stand-in for HOTween: IHOTweenComponent, what tweeners and sequences share.
namespace Holoville.HOTween
{
	public interface IHOTweenComponent
	{
		void Kill();
		void Pause();
	}
}
