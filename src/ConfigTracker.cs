using UnityEngine;

public class ConfigTracker : MonoBehaviour
{
}
