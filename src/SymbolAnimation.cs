using UnityEngine;

public class SymbolAnimation : MonoBehaviour
{
}
