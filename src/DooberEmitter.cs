using UnityEngine;

public class DooberEmitter : MonoBehaviour
{
}
