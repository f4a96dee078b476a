using UnityEngine;

public class CountdownTimer : MonoBehaviour
{
}
