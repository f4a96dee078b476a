using UnityEngine;

public class UIBadge : MonoBehaviour
{
}
