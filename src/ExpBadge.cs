using UnityEngine;

public class ExpBadge : MonoBehaviour
{
}
