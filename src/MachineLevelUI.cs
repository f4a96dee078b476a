using UnityEngine;

public class MachineLevelUI : MonoBehaviour
{
}
