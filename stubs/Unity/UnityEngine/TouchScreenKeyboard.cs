// Stand-in for UnityEngine: TouchScreenKeyboard; a desktop player has none, so it is never visible.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		public static bool visible
		{
			get { return false; }
		}
	}
}
