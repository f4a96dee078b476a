using UnityEngine;

public class WinAmountSymbol : MonoBehaviour
{
}
