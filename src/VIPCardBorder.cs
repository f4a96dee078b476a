using UnityEngine;

public class VIPCardBorder : MonoBehaviour
{
}
