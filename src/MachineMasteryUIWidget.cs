using UnityEngine;

public class MachineMasteryUIWidget : MonoBehaviour
{
}
