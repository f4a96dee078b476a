using UnityEngine;

public class CameraTransitionType : MonoBehaviour
{
}
