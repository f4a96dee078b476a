using UnityEngine;

public class GenericSymbolVFX : MonoBehaviour
{
}
