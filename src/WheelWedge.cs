using UnityEngine;

public class WheelWedge : MonoBehaviour
{
}
