using UnityEngine;

public class SlotsAudioManager : MonoBehaviour
{
}
