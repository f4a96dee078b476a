// Stand-in for UnityEngine: AudioListener, whose master volume and pause are kept and heard by nobody.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
