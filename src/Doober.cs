using UnityEngine;

public class Doober : MonoBehaviour
{
}
