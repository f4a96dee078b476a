using UnityEngine;

public class ScrollingBackgroundView : MonoBehaviour
{
}
