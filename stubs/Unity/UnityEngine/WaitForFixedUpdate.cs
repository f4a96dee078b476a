// Stand-in for UnityEngine: WaitForFixedUpdate, resumes a coroutine after the next fixed update.
namespace UnityEngine
{
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}
}
