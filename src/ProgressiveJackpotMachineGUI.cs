using UnityEngine;

public class ProgressiveJackpotMachineGUI : MonoBehaviour
{
}
