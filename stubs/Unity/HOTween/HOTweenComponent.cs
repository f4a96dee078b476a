// Stand-in for HOTween: HOTweenComponent, the visual editor's component (holds no tweens here).
using UnityEngine;

namespace Holoville.HOTween
{
	public class HOTweenComponent : MonoBehaviour
	{
	}
}
