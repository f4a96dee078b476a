using UnityEngine;

public class MainMachineEventBonusMachine : MonoBehaviour
{
}
