using UnityEngine;

public class SymbolView : MonoBehaviour
{
}
