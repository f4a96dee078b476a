using UnityEngine;

public class Tab : MonoBehaviour
{
}
