using UnityEngine;

public class MusicIdleFade : MonoBehaviour
{
}
