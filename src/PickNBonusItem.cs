using UnityEngine;

public class PickNBonusItem : MonoBehaviour
{
}
