using UnityEngine;

public class MultiScatterJackpotModule : MonoBehaviour
{
}
