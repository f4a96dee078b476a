using UnityEngine;

public class WheelDisplayObject : MonoBehaviour
{
}
