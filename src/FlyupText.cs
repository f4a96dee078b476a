using UnityEngine;

public class FlyupText : MonoBehaviour
{
}
