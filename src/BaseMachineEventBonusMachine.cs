using UnityEngine;

public class BaseMachineEventBonusMachine : MonoBehaviour
{
}
