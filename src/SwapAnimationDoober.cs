using UnityEngine;

public class SwapAnimationDoober : MonoBehaviour
{
}
