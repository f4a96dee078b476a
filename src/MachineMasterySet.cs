using UnityEngine;

public class MachineMasterySet : MonoBehaviour
{
}
