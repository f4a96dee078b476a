using UnityEngine;

/// <summary>
/// A component with no members, so attaching it adds no behavior.
/// </summary>
public class PiggyBankTooltip : MonoBehaviour
{
}
