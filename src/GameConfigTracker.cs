using UnityEngine;

public class GameConfigTracker : MonoBehaviour
{
}
