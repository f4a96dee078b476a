using UnityEngine;

public class UnityRunner : MonoBehaviour
{
}
