using UnityEngine;

public class Highlight : MonoBehaviour
{
}
