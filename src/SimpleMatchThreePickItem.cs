using UnityEngine;

public class SimpleMatchThreePickItem : MonoBehaviour
{
}
