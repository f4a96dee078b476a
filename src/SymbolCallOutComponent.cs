using UnityEngine;

public class SymbolCallOutComponent : MonoBehaviour
{
}
