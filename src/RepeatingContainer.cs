using UnityEngine;

public class RepeatingContainer : MonoBehaviour
{
}
