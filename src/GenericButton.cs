using UnityEngine;

public class GenericButton : MonoBehaviour
{
}
