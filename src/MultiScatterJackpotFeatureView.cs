using UnityEngine;

public class MultiScatterJackpotFeatureView : MonoBehaviour
{
}
