using UnityEngine;

/// <summary>
/// An empty MonoBehaviour with no fields or behaviour of its own.
/// </summary>
public class CrossPromoMachineLogic : MonoBehaviour
{
}
